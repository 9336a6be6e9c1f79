/*
 * Buy-in filter buckets, where each Range attribute gives the bounds a bucket covers and some
 * buckets also carry a string-table key.
 */
#pragma warning disable
namespace Weltador.Common
{

    public enum TourneyBuyInKind
    {
        /// <summary>
        /// GGP and Freeroll both use Range(0, 0), so the ranges alone do not tell them apart.
        /// </summary>
        [global::Weltador.Common.Utilities.Range(0, 0)]
        [global::Weltador.Common.Utilities.StringTableKeyName("MenuGgp")]
        GGP = 0,
        [global::Weltador.Common.Utilities.Range(0, 0)]
        Freeroll = 1,
        /// <summary>
        /// The bounded ranges run 100–990, 1000–9990, 10000–49990 and 50000–199990, each starting
        /// ten above where the previous one ends.
        /// </summary>
        [global::Weltador.Common.Utilities.Range(100, 990)]
        BuyInRangeOne = 2,
        [global::Weltador.Common.Utilities.Range(        1000,         9990)]
        BuyInRangeTwo = 3,
        [global::Weltador.Common.Utilities.Range(      10000,        49990)]
        BuyInRangeThree = 4,
        [global::Weltador.Common.Utilities.Range(      50000,       199990)]
        BuyInRangeFour = 5,
        /// <summary>
        /// The upper bound of this bucket is given as 0, below its lower bound of 200000.
        /// </summary>
        [global::Weltador.Common.Utilities.StringTableKeyName("FilterTypeTourneyBuyInFilterOverRange")]
        [global::Weltador.Common.Utilities.Range(        200000, 0)]
        BuyInRangeFive = 6,
    }

}
