using System;
using System.Collections.Generic;
using System.Linq;
using Norsatix.Services.Protocol;
using Weltador.Common;

namespace Assets.Scripts.Util
{
    /// <summary>
    /// Texts from the string table and amounts, times and places written for the UI.
    /// </summary>
    public static class StringTableHelper
    {
        public static string FromStringTable(this string key, params object[] args)
        {
            return StringTable.Format(key, args);
        }

        /// <summary>
        /// "1 Hour 30 Min"; onlyLargestUnit keeps the largest unit alone ("1 Hour").
        /// </summary>
        public static string FromStringTable(this TimeSpan time, bool onlyLargestUnit = false)
        {
            var parts = new List<string>();
            if (time.Days > 0) parts.Add(FromStringTable("TimeDay", time.Days));
            if (time.Hours > 0) parts.Add(FromStringTable("TimeHour", time.Hours));
            if (time.Minutes > 0) parts.Add(FromStringTable("TimeMinute", time.Minutes));
            if (parts.Count == 0) parts.Add(FromStringTable("TimeSecond", Math.Max(time.Seconds, 0)));

            return onlyLargestUnit ? parts[0] : string.Join(" ", parts.ToArray());
        }

        public static string FromStringTableKey(this UnityClientError error)
        {
            return error.ToString();
        }

        /// <summary>
        /// The amount in full with separators: in the chosen language's number format, or with
        /// isCurrency false (prices in money) invariantly.
        /// </summary>
        public static string CurrencyCommaString(this long value, bool isCurrency = true)
        {
            return value.ToString("N0", isCurrency ? CurrencyConverter.Culture : System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// A price: separators and up to two decimals.
        /// </summary>
        public static string CurrencyCommaString(this decimal value, bool isCurrency = true)
        {
            return value.ToString("#,0.##", isCurrency ? CurrencyConverter.Culture : System.Globalization.CultureInfo.InvariantCulture);
        }

        public static string CurrencyFormatString(this long value, CurrencyFormat format = CurrencyFormat.All)
        {
            switch (format)
            {
                case CurrencyFormat.Contraction:
                    return CurrencyConverter.Contract(value);
                default:
                    return CurrencyConverter.Comma(value);
            }
        }

        /// <summary>
        /// Chips that exist only at a private table are written like real ones.
        /// </summary>
        public static string VirtualCurrencyFormatString(this long value, CurrencyFormat format)
        {
            return CurrencyFormatString(value, format);
        }

        public static string GameTypeString(GameType gameType)
        {
            return FromStringTable(gameType.ToString());
        }

        /// <summary>
        /// 1st, 2nd, 3rd, 4th … 11th, 12th, 13th, 21st.
        /// </summary>
        public static string PlaceString(int place)
        {
            var suffix = "th";
            if (place % 100 < 11 || place % 100 > 13)
            {
                switch (place % 10)
                {
                    case 1: suffix = "st"; break;
                    case 2: suffix = "nd"; break;
                    case 3: suffix = "rd"; break;
                }
            }
            return place + suffix;
        }

        /// <summary>
        /// The name for the current language: the entry whose code contains it ("ko-KR" for "ko").
        /// </summary>
        public static string GetValueByLanguageCode(List<LocaleNameInfo> localeNameInfos)
        {
            if (localeNameInfos == null)
                return null;

            var found = localeNameInfos.FirstOrDefault(info => info != null && info.CountryCode != null && info.Name != null &&
                                                               info.CountryCode.ToLower().Contains(StringTable.Language));
            return found == null ? null : found.Name;
        }

        public static string GetValueByLanguageCode(this Dictionary<string, string> names, string languageCode)
        {
            if (names == null || languageCode == null)
                return null;

            return names.Where(pair => string.Equals(pair.Key, languageCode, StringComparison.OrdinalIgnoreCase))
                .Select(pair => pair.Value).FirstOrDefault();
        }
    }
}
