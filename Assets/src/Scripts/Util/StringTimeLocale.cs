/*
 * Extension methods that format DateTime values for display. The fixed patterns use the thread's
 * current culture, while the "t" time part uses the culture of StringTable.Language, which is
 * looked up anew on every call.
 */
using System;
using System.Globalization;
using Assets.Scripts.ManageObject;

namespace Assets.Scripts.Util
{
    /// <summary>
    /// Dates and times written for the UI in the culture of the chosen language.
    /// </summary>
    public static class StringTimeLocale
    {
        /// <summary>
        /// Expiry dates this far ahead mean "never expires".
        /// </summary>
        private const int UnlimitedYears = 50;

        private static CultureInfo Culture
        {
            get
            {
                try
                {
                    // Because it is resolved on each call, a language change shows up immediately.
                    // It uses the same "vn" mapping and invariant fallback as CurrencyConverter.
                    return CultureInfo.GetCultureInfo(StringTable.Language == "vn" ? "vi-VN" : StringTable.Language);
                }
                catch (CultureNotFoundException)
                {
                    return CultureInfo.InvariantCulture;
                }
            }
        }

        public static string GetDateString(this DateTime dateTime)
        {
            // With no provider given, the calendar and the ':' time separator in these patterns
            // come from the thread's current culture, not from Culture.
            return dateTime.ToString("yyyy-MM-dd");
        }

        public static string GetDateTimeString(this DateTime dateTime)
        {
            return dateTime.ToString("yyyy-MM-dd HH:mm");
        }

        public static string GetMonthDayDateTimeString(this DateTime dateTime)
        {
            return dateTime.ToString("MM-dd HH:mm");
        }

        public static string GetCultureTimeString(this DateTime dateTime)
        {
            // "t" is the culture's short time pattern, such as h:mm tt for en-US.
            return dateTime.ToString("t", Culture);
        }

        public static string GetMonthDayDateCultureTimeString(this DateTime dateTime)
        {
            return string.Format("{0} {1}", dateTime.ToString("MM-dd"), GetCultureTimeString(dateTime));
        }

        public static string GetDateCultureTimeString(this DateTime dateTime)
        {
            return string.Format("{0} {1}", GetDateString(dateTime), GetCultureTimeString(dateTime));
        }

        public static bool IsUnlimitedTicketOrItem(this DateTime expiration)
        {
            // Only year numbers are compared, against UtcNow whatever the Kind of expiration is.
            // With the current year N, any expiry in year N+50 counts as unlimited.
            return expiration.Year - DateTime.UtcNow.Year >= UnlimitedYears;
        }

        /// <summary>
        /// A server time in the chosen time zone (TimeZoneService.GetServerToLocaleTime).
        /// </summary>
        public static DateTime ToServerToLocaleTime(this DateTime serverTime)
        {
            return ManageObjectFacade.TimeZoneService.GetServerToLocaleTime(serverTime);
        }
    }
}
