// Stand-in for I2 Localization's LocalizationManager: the language source is not here, so a term
// translates to itself; the languages on offer come from languages.txt beside this file, the chosen one is
// kept in PlayerPrefs.
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        // The chosen language is kept in PlayerPrefs, so it is the same at the next start.
        private const string LanguageKey = "Language";
        private static List<KeyValuePair<string, string>> languages;

        public static string CurrentLanguage
        {
            get { return PlayerPrefs.GetString(LanguageKey, "English"); }
            set { PlayerPrefs.SetString(LanguageKey, value); }
        }

        public static string CurrentLanguageCode
        {
            get
            {
                foreach (var l in Languages())
                    if (l.Key == CurrentLanguage) return l.Value;
                return "en";
            }
            set
            {
                foreach (var l in Languages())
                    if (l.Value == value) CurrentLanguage = l.Key;
            }
        }

        public static string GetTranslation(string term, bool fixRightToLeft = true, int maxLineLength = 0, bool ignoreNumbers = true,
            bool applyParameters = false, GameObject parametersRoot = null, string language = null, bool localizeParameters = true)
        {
            return term;
        }

        // Lines of "Name,code", embedded from languages.txt.
        static List<KeyValuePair<string, string>> Languages()
        {
            if (languages != null) return languages;
            languages = new List<KeyValuePair<string, string>>();
            using (Stream s = typeof(LocalizationManager).Assembly.GetManifestResourceStream("I2.Loc.languages.txt"))
            using (StreamReader reader = new StreamReader(s))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    int comma = line.LastIndexOf(',');
                    if (comma > 0) languages.Add(new KeyValuePair<string, string>(line.Substring(0, comma).Trim(), line.Substring(comma + 1).Trim()));
                }
            }
            return languages;
        }
    }
}
