namespace Assets.Scripts.Util
{
    /// <summary>
    /// The selectable countries; the value is saved in PlayerPrefs (0 = none chosen yet).
    /// </summary>
    public enum CountryCode
    {
        None = 0,
        KR,
        EN,
        CN,
        TW,
        VN,
    }

    /// <summary>
    /// Country code to language code (the string table's and the config's) and to the locale code
    /// the platform API takes. No country, or an unknown one, counts as English.
    /// </summary>
    public static class LocaleInfo
    {
        private static readonly string[] LanguageCodes = { "en", "ko", "en", "zh-cn", "zh-tw", "vn" };
        private static readonly string[] LocaleCodes = { "en_US", "ko_KR", "en_US", "zh_CN", "zh_TW", "vi_VN" };

        public static string LanguageCodeByCountryCode(CountryCode countryCode)
        {
            return LanguageCodes[Index(countryCode)];
        }

        public static string LocaleCodeByCountryCode(CountryCode countryCode)
        {
            return LocaleCodes[Index(countryCode)];
        }

        /// <summary>
        /// Case-insensitive; a code that names no country gives None.
        /// </summary>
        public static CountryCode CountryCodeByLanguageCode(string languageCode)
        {
            for (var i = (int)CountryCode.KR; i < LanguageCodes.Length; i++)
            {
                if (string.Equals(LanguageCodes[i], languageCode, System.StringComparison.OrdinalIgnoreCase))
                    return (CountryCode)i;
            }
            return CountryCode.None;
        }

        private static int Index(CountryCode countryCode)
        {
            var index = (int)countryCode;
            return index > 0 && index < LanguageCodes.Length ? index : 0;
        }
    }
}
