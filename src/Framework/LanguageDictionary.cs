using System;
using System.Collections.Generic;
using System.Globalization;

namespace Assets.Scripts.Framework
{
    public static class LanguageDictionary
    {
        public static IEnumerable<CultureInfo> GetQuickAccessOrderLanguages()
        {
            throw new NotImplementedException();
        }
    }
}
