/*
 * Builds its own UI in Awake and fills the texts later in Init, so Init must be called after
 * Awake. Start hooks the view's cancel into the same Cancel as the button, so both back and the
 * button raise OnCancel, and neither closes the popup by itself.
 */
using System;
using Assets.Scripts.Components.NavigationHelpers;
using Assets.Scripts.Helpers;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Components.PinCode
{
    /// <summary>
    /// Asks for a code: title, disclaimer, the code field, OK (hands the code to the okAction) and
    /// Cancel (raises OnCancel, as the back key does). The listeners close it with DestroyThis.
    /// </summary>
    public class SimpleFlexiblePinCodeComponent : MonoBehaviour
    {
        private Text _title;
        private Text _disclaimer;
        private InputField _code;
        private Text _cancelText;
        private Action<string> _okAction;

        public event Action OnCancel;

        void Awake()
        {
            _title = GUIHelper.AddText(transform, "Title", string.Empty);
            _disclaimer = GUIHelper.AddText(transform, "Disclaimer", string.Empty);
            GameObject code = new GameObject("Code");
            code.transform.SetParent(transform, false);
            _code = code.AddComponent<InputField>();
            // Pin content accepts digits only and masks them.
            _code.contentType = InputField.ContentType.Pin;
            // OK reads the field's text at click time; with no okAction set, the click does
            // nothing.
            GUIHelper.AddButton(transform, LocalizationComponent.TranslateText("Button.Ok"), () => _okAction?.Invoke(_code.text));
            // The cancel button's label starts empty, and its Text is kept so that Init can set
            // it.
            _cancelText = GUIHelper.AddButton(transform, string.Empty, Cancel).GetComponentInChildren<Text>();
        }

        void Start()
        {
            ViewComponent view = GetComponent<ViewComponent>();
            // The view is optional; without one, only the button cancels.
            if (view != null && view.OnCancel != null)
            {
                view.OnCancel.AddListener(Cancel);
            }
        }

        public void Init(string titleKey, string disclaimerKey, string cancelTextKey, Action<string> okAction)
        {
            _title.text = LocalizationComponent.TranslateText(titleKey);
            _disclaimer.text = LocalizationComponent.TranslateText(disclaimerKey);
            _cancelText.text = LocalizationComponent.TranslateText(cancelTextKey);
            _okAction = okAction;
        }

        public void DestroyThis()
        {
            Destroy(gameObject);
        }

        private void Cancel()
        {
            OnCancel?.Invoke();
        }
    }
}
