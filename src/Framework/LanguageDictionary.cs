using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Assets.Scripts.Framework
{
    /// <summary>
    /// The languages the application ships, and their translations once loaded.
    /// </summary>
    public static class LanguageDictionary
    {
        public const string DefaultCultureName = "en-US";

        /// <summary>
        /// The shipped languages, in the order the language picker lists them.
        /// </summary>
        private static readonly string[] CultureNames = { "en-US", "fr-FR" };

        private static readonly Dictionary<string, Dictionary<string, string>> Translations =
            new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);

        public static IEnumerable<CultureInfo> GetQuickAccessOrderLanguages()
        {
            return CultureNames.Select(CultureInfo.CreateSpecificCulture);
        }

        /// <summary>
        /// The translations of a culture (empty when none was loaded).
        /// </summary>
        public static Dictionary<string, string> Get(CultureInfo culture)
        {
            Dictionary<string, string> values;
            if (culture != null && Translations.TryGetValue(culture.Name, out values))
            {
                return values;
            }
            return new Dictionary<string, string>();
        }

        internal static void Set(string cultureName, Dictionary<string, string> values)
        {
            Translations[cultureName] = values;
        }
    }
}
