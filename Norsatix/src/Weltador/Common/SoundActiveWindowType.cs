/*
 * Two-way sound setting that chooses between Always and OnlyActivated.
 */
#pragma warning disable
namespace Weltador.Common
{
	
    public enum SoundActiveWindowType
    {
        Always = 0,
        OnlyActivated = 1,
    }

}
