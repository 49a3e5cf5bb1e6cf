/*
 * Builds a token-entry popup under this object in Awake: a title and an e-mail line that stay
 * empty until SetTitle and SetMailTarget fill them, an input field that callers read through
 * TokenInput, and two buttons. Either button raises its event, if it has subscribers, and then
 * destroys the popup. Unity defers Destroy to the end of the frame, so handlers can still read
 * TokenInput.
 */
using System;
using Assets.Scripts.Helpers;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Components.PopupWindows
{
    /// <summary>
    /// Asks for a licence token for the account's e-mail. Submit and "change account" raise their
    /// event and close the popup.
    /// </summary>
    public class AddTokenComponent : MonoBehaviour
    {
        private Text _title;
        private Text _mailTarget;

        public InputField TokenInput { get; private set; }

        public event Action OnChangeAccountEvent;

        public event Action OnSubmitEvent;

        void Awake()
        {
            _title = GUIHelper.AddText(transform, "Title", string.Empty);
            _mailTarget = GUIHelper.AddText(transform, "MailTarget", string.Empty);
            GameObject token = new GameObject("Token");
            token.transform.SetParent(transform, false);
            TokenInput = token.AddComponent<InputField>();
            GUIHelper.AddButton(transform, LocalizationComponent.TranslateText("AddToken.Submit"), () => Close(OnSubmitEvent));
            GUIHelper.AddButton(transform, LocalizationComponent.TranslateText("AddToken.ChangeAccount"), () => Close(OnChangeAccountEvent));
        }

        public void SetMailTarget(string email)
        {
            // A null address reaches the translation as an empty string.
            _mailTarget.text = LocalizationComponent.TranslateText("AddToken.MailTarget", email ?? string.Empty);
        }

        public void SetTitle(string titleKey)
        {
            _title.text = LocalizationComponent.TranslateText(titleKey);
        }

        /// <summary>
        /// The lambdas in Awake read the event when the button is clicked, so handlers subscribed
        /// after Awake still run. With no subscribers, the popup just closes.
        /// </summary>
        private void Close(Action action)
        {
            action?.Invoke();
            Destroy(gameObject);
        }
    }
}
