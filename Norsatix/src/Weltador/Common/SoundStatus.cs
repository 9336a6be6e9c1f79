/*
 * Playback states for a sound, with None as the zero default.
 */
#pragma warning disable
namespace Weltador.Common
{


    public enum SoundStatus
    {
        None = 0,
        Playing = 1,
        Stop = 2,
        Pause = 3,
    }

}
