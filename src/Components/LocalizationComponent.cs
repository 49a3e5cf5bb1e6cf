using System.Globalization;
using Assets.Scripts.Framework;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Components
{
    /// <summary>
    /// Translates the Text of its object: the text it holds at first is the key.
    /// </summary>
    public class LocalizationComponent : MonoBehaviour
    {
        [SerializeField]
        private string _key;

        void Start()
        {
            Translate();
        }

        /// <summary>
        /// The translation of the key in the interface's culture, or the key itself when there is none.
        /// </summary>
        public static string TranslateText(string key)
        {
            return TranslateText(key, LanguageContext.Instance.Culture);
        }

        public static string TranslateText(string key, CultureInfo culture)
        {
            if (key == null)
            {
                return null;
            }
            string value;
            return LanguageDictionary.Get(culture).TryGetValue(key, out value) ? value : key;
        }

        /// <summary>
        /// The translation, with the arguments put in its {0}, {1}... places.
        /// </summary>
        public static string TranslateText(string key, params object[] args)
        {
            string text = TranslateText(key);
            return args == null || args.Length == 0 ? text : string.Format(text, args);
        }

        public void Translate()
        {
            Text text = GetComponent<Text>();
            if (text == null)
            {
                return;
            }
            if (_key == null)
            {
                _key = text.text;
            }
            text.text = TranslateText(_key);
        }
    }
}
