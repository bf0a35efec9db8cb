using UnityEngine;
using UnityEngine.UI;

namespace ZalneLia.Localization
{
    /// <summary>
    /// Shows the string of LocalizationKey in the Text on the same game object.
    /// </summary>
    [RequireComponent(typeof(Text))]
    public class LocalizationText : MonoBehaviour
    {
        public string LocalizationKey;

        // Labels whose key was set in the scene show their string from the first frame.
        void Start()
        {
            if (!string.IsNullOrEmpty(LocalizationKey))
            {
                UpdateText();
            }
        }

        public void UpdateText()
        {
            GetComponent<Text>().text = LanguageTable.Localize(LocalizationKey);
        }
    }
}
