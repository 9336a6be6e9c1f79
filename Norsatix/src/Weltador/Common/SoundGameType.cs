/*
 * Game kinds a sound setting can apply to, numbered 0 to 8 with None as zero.
 */
#pragma warning disable
namespace Weltador.Common
{

    public enum SoundGameType
    {
        None = 0,
        HoldemNormal = 1,
        HoldemAof = 2,
        HoldemJump = 3,
        OmahaNormal = 4,
        OmahaAof = 5,
        TournamentHoldem = 6,
        SitNGoHoldem = 7,
        Ofc = 8,
    }

}
