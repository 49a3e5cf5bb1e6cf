using System;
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
            _title = AddChild<Text>("Title");
            _mailTarget = AddChild<Text>("MailTarget");
            TokenInput = AddChild<InputField>("Token");

            Button submit = AddChild<Button>("Submit");
            AddChild<Text>("Text", submit.transform).text = LocalizationComponent.TranslateText("AddToken.Submit");
            submit.onClick.AddListener(() => Close(OnSubmitEvent));
            Button changeAccount = AddChild<Button>("ChangeAccount");
            AddChild<Text>("Text", changeAccount.transform).text = LocalizationComponent.TranslateText("AddToken.ChangeAccount");
            changeAccount.onClick.AddListener(() => Close(OnChangeAccountEvent));
        }

        public void SetMailTarget(string email)
        {
            _mailTarget.text = LocalizationComponent.TranslateText("AddToken.MailTarget", email ?? string.Empty);
        }

        public void SetTitle(string titleKey)
        {
            _title.text = LocalizationComponent.TranslateText(titleKey);
        }

        private void Close(Action action)
        {
            action?.Invoke();
            Destroy(gameObject);
        }

        private T AddChild<T>(string name, Transform parent = null) where T : Component
        {
            GameObject child = new GameObject(name);
            child.transform.SetParent(parent ?? transform, false);
            return child.AddComponent<T>();
        }
    }
}
