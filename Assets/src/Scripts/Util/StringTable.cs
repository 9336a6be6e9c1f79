using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Util
{
    /// <summary>
    /// The UI texts. The table is a tab-separated text asset: a header "key" followed by language
    /// codes (ko, en, zh-cn, zh-tw, vn), then one row per key. "\n" in a text is a line break. A key
    /// with no text in the current language falls back to English, then to the key itself.
    /// </summary>
    public static class StringTable
    {
        private const string FallbackLanguage = "en";

        private static readonly Dictionary<string, Dictionary<string, string>> Texts = new Dictionary<string, Dictionary<string, string>>();

        public static string Language { get; private set; } = FallbackLanguage;

        public static void Init(string path)
        {
            var textAsset = Resources.Load<TextAsset>(path);
            if (textAsset == null)
            {
                Debug.LogError("StringTable not found: " + path);
                return;
            }

            Texts.Clear();
            var lines = textAsset.text.Split('\n');
            if (lines.Length == 0)
                return;

            var languages = lines[0].TrimEnd('\r').Split('\t');
            for (var i = 1; i < lines.Length; i++)
            {
                var columns = lines[i].TrimEnd('\r').Split('\t');
                if (columns.Length < 2 || string.IsNullOrEmpty(columns[0]))
                    continue;

                var texts = new Dictionary<string, string>();
                for (var column = 1; column < columns.Length && column < languages.Length; column++)
                {
                    if (columns[column].Length > 0)
                        texts[languages[column]] = columns[column].Replace("\\n", "\n");
                }
                Texts[columns[0]] = texts;
            }
        }

        public static void SetLanguage(string languageCode)
        {
            Language = string.IsNullOrEmpty(languageCode) ? FallbackLanguage : languageCode.ToLower();
        }

        public static bool Contains(string key)
        {
            return key != null && Texts.ContainsKey(key);
        }

        public static string Get(string key)
        {
            if (key == null)
                return string.Empty;

            Dictionary<string, string> texts;
            string text;
            if (!Texts.TryGetValue(key, out texts))
                return key;

            if (texts.TryGetValue(Language, out text) || texts.TryGetValue(FallbackLanguage, out text))
                return text;

            return key;
        }

        /// <summary>
        /// A text whose placeholders do not fit the arguments is shown unformatted.
        /// </summary>
        public static string Format(string key, params object[] args)
        {
            var text = Get(key);
            if (args == null || args.Length == 0)
                return text;

            try
            {
                return string.Format(text, args);
            }
            catch (FormatException)
            {
                return text;
            }
        }
    }
}
