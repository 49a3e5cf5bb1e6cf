using System;
using Assets.Scripts.Components.NavigationHelpers;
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
        private Button _ok;
        private Text _cancelText;

        public event Action OnCancel;

        void Awake()
        {
            _title = AddChild<Text>("Title");
            _disclaimer = AddChild<Text>("Disclaimer");
            _code = AddChild<InputField>("Code");
            _code.contentType = InputField.ContentType.Pin;

            _ok = AddChild<Button>("Ok");
            AddChild<Text>("Text", _ok.transform).text = LocalizationComponent.TranslateText("Button.Ok");
            Button cancel = AddChild<Button>("Cancel");
            _cancelText = AddChild<Text>("Text", cancel.transform);
            cancel.onClick.AddListener(Cancel);
        }

        void Start()
        {
            ViewComponent view = GetComponent<ViewComponent>();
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
            _ok.onClick.RemoveAllListeners();
            _ok.onClick.AddListener(() => okAction?.Invoke(_code.text));
        }

        public void DestroyThis()
        {
            Destroy(gameObject);
        }

        private void Cancel()
        {
            OnCancel?.Invoke();
        }

        private T AddChild<T>(string name, Transform parent = null) where T : Component
        {
            GameObject child = new GameObject(name);
            child.transform.SetParent(parent ?? transform, false);
            return child.AddComponent<T>();
        }
    }
}
