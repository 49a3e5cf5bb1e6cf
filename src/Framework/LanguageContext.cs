using System.Globalization;

namespace Assets.Scripts.Framework
{
    /// <summary>
    /// The culture that the interface is shown in.
    /// </summary>
    public class LanguageContext
    {
        private static readonly LanguageContext _instance = new LanguageContext();

        public static LanguageContext Instance
        {
            get { return _instance; }
        }

        public CultureInfo Culture { get; set; } = CultureInfo.CreateSpecificCulture(LanguageDictionary.DefaultCultureName);
    }
}
