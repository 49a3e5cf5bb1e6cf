using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using Assets.Scripts.Helpers;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Components.EditMedia
{
    /// <summary>
    /// Popup listing the languages of its asset, one button each (named by the code); a click
    /// sends the code to OnLanguageSelected and closes the popup.
    /// </summary>
    public class LanguageSelectComponent : MonoBehaviour
    {
        private LanguageSelectAsset _asset;
        private Text _title;

        public event Action<string> OnLanguageSelected;

        public void SetLanguageAsset(LanguageSelectAsset asset)
        {
            _asset = asset;
        }

        public void SetTitle(string title)
        {
            if (_title == null)
            {
                _title = GUIHelper.AddText(transform, "Title", title);
            }
            _title.text = title;
        }

        /// <summary>
        /// Lists the asset's languages but those given, which are compared without case.
        /// </summary>
        public void Prepare(string[] languagesToHide)
        {
            var hidden = languagesToHide ?? new string[0];
            foreach (var code in (_asset ?? new LanguageSelectAsset()).Languages)
            {
                if (hidden.Any(k => string.Equals(k?.Trim(), code, StringComparison.OrdinalIgnoreCase)))
                {
                    continue;
                }
                GUIHelper.AddButton(transform, code, CultureInfo.GetCultureInfo(code.ToLowerInvariant()).NativeName, () =>
                {
                    OnLanguageSelected?.Invoke(code);
                    Destroy(gameObject);
                });
            }
            GUIHelper.AddButton(transform, "Cancel", LocalizationComponent.TranslateText("EditableChoices.Cancel"), () => Destroy(gameObject));
        }

        public IEnumerator WaitForClose()
        {
            while (this != null)
            {
                yield return null;
            }
        }
    }
}
