// Stand-in for the I2 Localization plug-in: languages and terms read from the terms file Resources/I2Languages.
using System.Collections.Generic;
using UnityEngine;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        // Header "Key,<language>,<language>...", then one row per term.
        private const string S_TERMS_FILE = "I2Languages";
        private static List<string> languages;
        private static Dictionary<string, string[]> terms;
        private static string currentLanguage;

        public static string CurrentLanguage
        {
            get
            {
                load();
                return currentLanguage;
            }
            set
            {
                load();
                currentLanguage = value;
            }
        }

        public static List<string> GetAllLanguages()
        {
            load();
            return new List<string>(languages);
        }

        // A term without a translation in the current language reads as itself.
        public static string GetTermTranslation(string term)
        {
            load();
            string[] row;
            int index = languages.IndexOf(currentLanguage);
            if (terms.TryGetValue(term, out row) && index >= 0 && index < row.Length && row[index] != string.Empty)
            {
                return row[index];
            }
            return term;
        }

        private static void load()
        {
            if (languages != null)
            {
                return;
            }
            TextAsset file = Resources.Load(S_TERMS_FILE) as TextAsset;
            string[] lines = file.text.Replace("\r", string.Empty).Split('\n');
            string[] header = lines[0].Split(',');
            languages = new List<string>();
            for (int i = 1; i < header.Length; i++)
            {
                languages.Add(header[i]);
            }
            terms = new Dictionary<string, string[]>();
            for (int i = 1; i < lines.Length; i++)
            {
                if (lines[i] == string.Empty)
                {
                    continue;
                }
                string[] cells = lines[i].Split(',');
                string[] row = new string[cells.Length - 1];
                System.Array.Copy(cells, 1, row, 0, row.Length);
                terms[cells[0]] = row;
            }
            // Starts in the file's first language; the I2 plug-in instead picks the device's
            // language at startup when its source has it.
            currentLanguage = languages[0];
        }
    }

    public static class ScriptLocalization
    {
        public static string Get(string term)
        {
            return LocalizationManager.GetTermTranslation(term);
        }
    }
}
