/*
 * Two-way sound setting that chooses between Always and OnlyIntheHand.
 */
#pragma warning disable
namespace Weltador.Common
{

    public enum SoundInTheHandType
    {
        Always = 0,
        OnlyIntheHand = 1,
    }

}
