using System;
using System.Globalization;

namespace Assets.Scripts.Framework
{
    public static class LanguageLoader
    {
        public static void LoadRessource()
        {
            throw new NotImplementedException();
        }

        public static void SetCultureInfo(CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
