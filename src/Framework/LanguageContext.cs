using System.Globalization;

namespace Assets.Scripts.Framework
{
    public class LanguageContext
    {
        public static LanguageContext Instance { get; private set; }

        public CultureInfo Culture { get; set; }
    }
}
