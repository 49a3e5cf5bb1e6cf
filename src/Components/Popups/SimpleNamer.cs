/*
 * Builds a one-line text prompt when Init runs: a title, an optional subtitle, an input preset to
 * the default value, and OK and Cancel buttons, with the input focused. OK runs onValidate, which
 * reads Input, and then closes. Cancel closes without running it. WaitForClose yields each frame
 * until the popup is closed or destroyed.
 */
using System.Collections;
using Assets.Scripts.Helpers;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Assets.Scripts.Components.Popups
{
    /// <summary>
    /// Asks for one text: OK runs onValidate (which reads Input) and closes, Cancel closes.
    /// </summary>
    public class SimpleNamer : MonoBehaviour
    {
        private bool _closed;

        public InputField Input { get; set; }

        public void Init(string titleKey, string subtitle, string defaultValue, UnityAction onValidate)
        {
            GUIHelper.AddText(transform, "Title", LocalizationComponent.TranslateText(titleKey));
            if (!string.IsNullOrEmpty(subtitle))
            {
                GUIHelper.AddText(transform, "Subtitle", LocalizationComponent.TranslateText(subtitle));
            }
            var field = new GameObject("Input");
            field.transform.SetParent(transform, false);
            Input = field.AddComponent<InputField>();
            // A null default gives an empty field.
            Input.text = defaultValue ?? string.Empty;
            GUIHelper.AddButton(transform, LocalizationComponent.TranslateText("Button.Ok"), () =>
            {
                // A second OK in the same frame, before Destroy takes effect, would otherwise
                // validate twice.
                if (!_closed)
                {
                    onValidate?.Invoke();
                    Close();
                }
            });
            GUIHelper.AddButton(transform, LocalizationComponent.TranslateText("Button.Cancel"), Close);
            Input.Select();
        }

        private void Close()
        {
            _closed = true;
            Destroy(gameObject);
        }

        public IEnumerator WaitForClose()
        {
            while (!_closed && this != null)
            {
                yield return null;
            }
        }
    }
}
