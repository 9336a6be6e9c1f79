/*
 * Brand filter choices for a tourney list, each carrying a StringTableKeyName attribute that names
 * the string-table key for its label.
 */
#pragma warning disable
namespace Weltador.Common
{

    public enum TourneyBrandFilter
    {
        [global::Weltador.Common.Utilities.StringTableKeyName("AllTourneyBrands")]
        All = 0,
        [global::Weltador.Common.Utilities.StringTableKeyName("SuperSunday")]
        SuperSunday = 1,
        [global::Weltador.Common.Utilities.StringTableKeyName("WuXing")]
        WuXing = 2,
        [global::Weltador.Common.Utilities.StringTableKeyName("ChineseZodiacFreeroll")]
        ChineseZodiacFreeroll = 3,
        /// <summary>
        /// PrivateTournaments passes two keys rather than one.
        /// </summary>
        [global::Weltador.Common.Utilities.StringTableKeyName("PrivateTourney", "PrivateTourneyAbbreviated")]
        PrivateTournaments = 4,
        [global::Weltador.Common.Utilities.StringTableKeyName("TourneyShowCompleted")]
        Completed = 5,
    }
}
