/*
 * Two-way sound setting that chooses between EveryOne and OnlyMe.
 */
#pragma warning disable
namespace Weltador.Common
{


    public enum SoundOnlyForMyActionType
    {
        EveryOne = 0,
        OnlyMe = 1,
    }

}
