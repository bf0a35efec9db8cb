using UnityEngine;

namespace ZalneLia.Localization
{
    /// <summary>
    /// The current language: key=value lines of a TextAsset, loaded in Awake.
    /// </summary>
    public class LanguageTable : MonoBehaviour
    {
        public static LanguageTable Shared;

        public TextAsset table;

        readonly StringDictionary _strings = new StringDictionary();

        void Awake()
        {
            Shared = this;
            Load();
        }

        /// <summary>
        /// Splits each line at its first '='; blank lines, lines without '=' and empty keys are
        /// skipped.
        /// </summary>
        void Load()
        {
            _strings.Clear();
            if (table == null || table.text == null)
            {
                return;
            }

            foreach (string line in table.text.Split('\n'))
            {
                int separator = line.IndexOf('=');
                string key = separator < 0 ? "" : line.Substring(0, separator).Trim();
                if (key.Length > 0)
                {
                    _strings[key] = line.Substring(separator + 1).Trim();
                }
            }
        }

        /// <summary>
        /// The key's string in the current table, or the key itself where there is none.
        /// </summary>
        public static string Localize(string key)
        {
            string value;
            if (key != null && Shared != null && Shared._strings.TryGetValue(key, out value))
            {
                return value;
            }
            return key;
        }
    }
}
