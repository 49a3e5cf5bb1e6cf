using System;
using Assets.Scripts.Business.Authentication;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using ErrorCode = Valvatro.Api.Common.ErrorCode;

namespace Assets.Scripts.Components.PopupWindows
{
    /// <summary>
    /// Sign-in form of the cloud account: e-mail, password and an error line. The log-in button
    /// raises OnLogin and closes the form; whoever listens opens a new one if needed.
    /// </summary>
    public class LogInComponent : MonoBehaviour
    {
        /// <summary>
        /// Error codes with a message of their own; the others show the generic one.
        /// </summary>
        private static readonly ErrorCode[] KnownErrors = { ErrorCode.NoNullValues, ErrorCode.BadCredentials, ErrorCode.NotFound, ErrorCode.DeviceAlreadyUsed };

        private Text _errorText;

        public InputField Email { get; private set; }

        public UnityEvent OnLogin { get; } = new UnityEvent();

        public InputField Password { get; private set; }

        void Awake()
        {
            AddChild<Text>("Title").text = LocalizationComponent.TranslateText("LogIn.Title");
            Email = AddChild<InputField>("Email");
            Email.contentType = InputField.ContentType.EmailAddress;
            Password = AddChild<InputField>("Password");
            Password.contentType = InputField.ContentType.Password;
            _errorText = AddChild<Text>("Error");

            Button logIn = AddChild<Button>("LogIn");
            AddChild<Text>("Text", logIn.transform).text = LocalizationComponent.TranslateText("LogIn.Submit");
            logIn.onClick.AddListener(() =>
            {
                OnLogin.Invoke();
                Destroy(gameObject);
            });
        }

        public void SetErrorMessage(ErrorCode errorCode)
        {
            string key = Array.IndexOf(KnownErrors, errorCode) >= 0 ? errorCode.ToString() : ErrorCode.GenericError.ToString();
            _errorText.text = LocalizationComponent.TranslateText("LogIn.Error." + key);
        }

        public void SetErrorMessage(TimeoutTypes timeoutType)
        {
            _errorText.text = LocalizationComponent.TranslateText(timeoutType == TimeoutTypes.NoInternet ? "Messages.TimeoutNoInternet" : "Messages.TimeoutCloud");
        }

        private T AddChild<T>(string name, Transform parent = null) where T : Component
        {
            GameObject child = new GameObject(name);
            child.transform.SetParent(parent ?? transform, false);
            return child.AddComponent<T>();
        }
    }
}
