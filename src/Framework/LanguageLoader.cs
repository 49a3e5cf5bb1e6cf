using System;
using System.Collections.Generic;
using System.Globalization;
using Assets.Scripts.Components;
using UnityEngine;

namespace Assets.Scripts.Framework
{
    /// <summary>
    /// Reads the translations shipped under Resources/Languages/&lt;culture&gt;/: every file of a
    /// culture holds lines "Key=Value"; "\n" in a value stands for a line break.
    /// </summary>
    public static class LanguageLoader
    {
        public static void LoadRessource()
        {
            foreach (CultureInfo culture in LanguageDictionary.GetQuickAccessOrderLanguages())
            {
                var values = new Dictionary<string, string>();
                foreach (TextAsset file in Resources.LoadAll<TextAsset>("Languages/" + culture.Name))
                {
                    foreach (string line in file.text.Split('\n'))
                    {
                        int separator = line.IndexOf('=');
                        if (separator <= 0 || line.StartsWith("#", StringComparison.Ordinal))
                        {
                            continue;
                        }
                        values[line.Substring(0, separator).Trim()] = line.Substring(separator + 1).TrimEnd('\r').Replace("\\n", "\n");
                    }
                }
                LanguageDictionary.Set(culture.Name, values);
            }
        }

        /// <summary>
        /// Makes the culture the interface's and translates the texts on screen again.
        /// </summary>
        public static void SetCultureInfo(CultureInfo culture)
        {
            LanguageContext.Instance.Culture = culture;
            foreach (LocalizationComponent component in UnityEngine.Object.FindObjectsOfType<LocalizationComponent>())
            {
                component.Translate();
            }
        }
    }
}
