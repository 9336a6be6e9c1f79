/*
 * Player-count filter buckets, where Range gives each bucket's bounds and StringTableKeyName its
 * label key.
 */
#pragma warning disable
namespace Weltador.Common
{

    public enum TourneyPlayersType
    {
        [global::Weltador.Common.Utilities.StringTableKeyName("FilterTypeTourneyOneOrMorePlayersUnit")]
        [global::Weltador.Common.Utilities.Range(0, 19)]
        PlayerRangeOne = 0,
        [global::Weltador.Common.Utilities.Range(20, 99)]
        [global::Weltador.Common.Utilities.StringTableKeyName("FilterTypeTourneyPlayersUnit")]
        PlayerRangeTwo = 1,
        /// <summary>
        /// Ranges 0–19 and 20–99 meet without a gap, and this bucket starts at 100 with its upper
        /// bound given as 0.
        /// </summary>
        [global::Weltador.Common.Utilities.Range(100, 0)]
        [global::Weltador.Common.Utilities.StringTableKeyName("FilterTypeTourneyPlayersFilterOverRange")]
        PlayerRangeThree = 2,
    }


}
