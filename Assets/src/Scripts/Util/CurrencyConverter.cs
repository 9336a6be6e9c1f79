/*
 * Holds the formatting state that SetCurrency sets and that Comma and Contract read. Until
 * SetCurrency runs, the state is the invariant culture with 1000-based K/M/B/T units.
 */
using System.Globalization;

namespace Assets.Scripts.Util
{
    /// <summary>
    /// Writes amounts for the chosen language: the number culture, and the units a contracted
    /// amount uses (K/M/B/T, or the 10,000-based units of Korean and Chinese).
    /// </summary>
    public static class CurrencyConverter
    {
        public static CultureInfo Culture { get; private set; } = CultureInfo.InvariantCulture;
        private static long _unitBase = 1000;
        private static string[] _units = { "K", "M", "B", "T" };

        public static void SetCurrency(string languageCode)
        {
            try
            {
                // The code "vn" is mapped to vi-VN. An unknown name falls back to the invariant
                // culture, but a null code throws ArgumentNullException, which is not caught.
                Culture = CultureInfo.GetCultureInfo(languageCode == "vn" ? "vi-VN" : languageCode);
            }
            catch (CultureNotFoundException)
            {
                Culture = CultureInfo.InvariantCulture;
            }

            // This switch matches the raw code and is case-sensitive, so "zh-CN" can find a
            // culture yet still get the 1000-based units.
            switch (languageCode)
            {
                case "ko":
                    _unitBase = 10000;
                    _units = new[] { "만", "억", "조" };
                    break;
                case "zh-cn":
                    _unitBase = 10000;
                    _units = new[] { "万", "亿", "兆" };
                    break;
                case "zh-tw":
                    _unitBase = 10000;
                    _units = new[] { "萬", "億", "兆" };
                    break;
                default:
                    _unitBase = 1000;
                    _units = new[] { "K", "M", "B", "T" };
                    break;
            }
        }

        public static string Comma(long value)
        {
            // Group separators come from Culture: 1234567 gives 1,234,567 under the invariant
            // culture.
            return value.ToString("N0", Culture);
        }

        /// <summary>
        /// At most two decimals, trailing zeros dropped: 1500 gives "1.5K", 999 stays "999".
        /// </summary>
        public static string Contract(long value)
        {
            // Negating in decimal avoids the overflow that -long.MinValue would cause as a long.
            decimal amount = value < 0 ? -(decimal)value : value;
            var unit = -1;
            // Division stops at the last unit, so with "ko" the value 10^16 becomes 10000 followed
            // by the last unit.
            while (unit + 1 < _units.Length && amount >= _unitBase)
            {
                amount /= _unitBase;
                unit++;
            }

            // The amount is floored, not rounded: 1999 gives 1.999, which floors to 1.99K. The
            // decimal separator follows Culture.
            var text = unit < 0 ? amount.ToString("0", Culture) : (decimal.Floor(amount * 100) / 100).ToString("0.##", Culture) + _units[unit];
            return value < 0 ? "-" + text : text;
        }
    }
}
