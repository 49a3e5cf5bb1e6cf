using System;
using Assets.Scripts.Business.Authentication;
using Assets.Scripts.Helpers;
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
            GUIHelper.AddText(transform, "Title", LocalizationComponent.TranslateText("LogIn.Title"));
            Email = AddInput("Email", InputField.ContentType.EmailAddress);
            Password = AddInput("Password", InputField.ContentType.Password);
            _errorText = GUIHelper.AddText(transform, "Error", string.Empty);
            GUIHelper.AddButton(transform, LocalizationComponent.TranslateText("LogIn.Submit"), () =>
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

        private InputField AddInput(string name, InputField.ContentType contentType)
        {
            GameObject child = new GameObject(name);
            child.transform.SetParent(transform, false);
            InputField input = child.AddComponent<InputField>();
            input.contentType = contentType;
            return input;
        }
    }
}
