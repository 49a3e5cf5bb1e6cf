using System;
using System.Globalization;
using UnityEngine;

namespace Assets.Scripts.Components
{
    public class LocalizationComponent : MonoBehaviour
    {
        public static string TranslateText(string key)
        {
            throw new NotImplementedException();
        }

        public static string TranslateText(string key, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        public static string TranslateText(string key, params object[] args)
        {
            throw new NotImplementedException();
        }

        public void Translate()
        {
            throw new NotImplementedException();
        }
    }
}
