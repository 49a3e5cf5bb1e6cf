/*
 * Gates the app on a device licence. On start it pings the cloud. When offline it falls back to
 * the saved licence file. When online it gathers credentials from the saved file, a stored key or
 * the Android account email, then fetches a licence for this device. The steps are coroutines that
 * hand off through popups: login, validation code, token entry, and error popups whose buttons
 * restart a step. Email, Password, AuthKey and Token are shared by every step and overwritten as
 * the user goes. On an accepted licence, OnValidLicence fires and the component destroys its own
 * GameObject.
 */
namespace Assets.Scripts.Components.Security
{
    using Assets.Scripts.Business;
    using Assets.Scripts.Business.Authentication;
    using Assets.Scripts.Components.NavigationHelpers;
    using Assets.Scripts.Components.PinCode;
    using Assets.Scripts.Components.Popups;
    using Assets.Scripts.Components.PopupWindows;
    using Assets.Scripts.Components.Settings;
    using Assets.Scripts.Helpers;
    using Assets.Scripts.Models.Popups;
    using Valvatro.Api.Common;
    using Valvatro.Api.Common.Results;
    using Valvatro.Api.Common.Viewing;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Security.Authentication;
    using UnityEngine;

    public class CheckSecurityComponent : MonoBehaviour
    {
        /// <summary>
        /// Set only after the first-start popup has been closed, so ShowInformationPopup shows that
        /// popup at most once per component.
        /// </summary>
        bool _showInformationPopupDone = false;
        /// <summary>
        /// Time of the last cancel on the login popup. MinValue makes the first cancel only warn.
        /// </summary>
        DateTime _lastTimeCancelCalled = DateTime.MinValue;

        /// <summary>
        /// Maps activation error codes to localization keys for the token feedback popup. Codes not
        /// listed fall back to the GenericError key, and TokenAlreadyUsed and TokenCloned share one
        /// key.
        /// </summary>
        readonly Dictionary<ErrorCode, string> _activateTokenMsgDictionary = new Dictionary<ErrorCode, string>
        {
            { ErrorCode.None, "ActivateToken.None" },
            { ErrorCode.BadCredentials, "ActivateToken.BadCredentials" },
            { ErrorCode.TokenAlreadyUsed, "ActivateToken.AlreadyInUse" },
            { ErrorCode.TokenUsedTooMuch, "ActivateToken.TooMuchTry" },
            { ErrorCode.NotFound, "ActivateToken.NotFound" },
            { ErrorCode.DeviceAlreadyUsed, "ActivateToken.AlreadyLinkedToAnotherDevice" },
            { ErrorCode.GenericError, "ActivateToken.Failed" },
            { ErrorCode.TokenCloned, "ActivateToken.AlreadyInUse" }
        };

        /// <summary>
        /// Credentials shared by all the coroutines. The login popup, the validation-code request
        /// and the licence and activation requests each read whatever these hold at that moment.
        /// </summary>
        string Email { get; set; }
        string Password { get; set; }
        Guid AuthKey { get; set; }
        string Token { get; set; }
        /// <summary>
        /// Invoked right before this object destroys itself, once a licence is accepted or at once
        /// in the editor. It must be assigned before Start runs, or the editor path misses it.
        /// </summary>
        public Action OnValidLicence { get; set; }

        /// <summary>
        /// In the editor the check is skipped entirely: the callback fires and the object removes
        /// itself, so no popup is shown and no network call is made.
        /// </summary>
        void Start()
        {
            if (ApplicationHelper.IsRunningInEditor)
            {
                OnValidLicence?.Invoke();
                Destroy(gameObject);
                return;
            }

            StartCheckSecurityFile();
        }

        private void StartCheckSecurityFile()
        {
            StartCoroutine(StartCheckSecurityFileCoroutine());
        }

        /// <summary>
        /// Entry point of the check, also rerun by the Retry buttons of the no-internet and
        /// no-cloud popups. A null IsAlive result, or one with an error code, counts as offline.
        /// Offline with no saved licence file shows the no-internet popup; offline with a file
        /// checks that file locally.
        /// </summary>
        IEnumerator StartCheckSecurityFileCoroutine()
        {
            IsAliveResult isAliveResult = null;
            yield return ValvatroCloudClient.IsAlive(result => { isAliveResult = result; });

            if (isAliveResult == null || isAliveResult.ErrorCode != ErrorCode.None)
            {
                if (ValvatroBusiness.Instance.DeviceLicenceFile == null)
                {
                    ShowNoInternetFeedback();
                }
                else
                {
                    CheckSecurityFile();
                }
            }
            else
            {
                // Credentials are gathered only while AuthKey is Guid.Empty. A rerun after a key
                // was obtained therefore keeps the current values.
                if (AuthKey == Guid.Empty)
                {
                    // The saved file wins over the key held in ValvatroBusiness. In both cases the
                    // password is the key's text, and it is empty if the key is zero.
                    if (ValvatroBusiness.Instance.DeviceLicenceFile != null)
                    {
                        AuthKey = ValvatroBusiness.Instance.DeviceLicenceFile.UserId;
                        Email = ValvatroBusiness.Instance.DeviceLicenceFile.Email;
                        Password = AuthKey != Guid.Empty ? AuthKey.ToString() : string.Empty;
                        Token = ValvatroBusiness.Instance.DeviceLicenceFile.Token;
                    }
                    else if (ValvatroBusiness.Instance.AuthKey != Guid.Empty)
                    {
                        AuthKey = ValvatroBusiness.Instance.AuthKey;
                        Email = null;
                        Password = AuthKey != Guid.Empty ? AuthKey.ToString() : string.Empty;
                        Token = null;
                    }

                    // Récupération mail pour l'activation
                    if (string.IsNullOrEmpty(Email))
                    {
                        // With no email from either source, the Android account email is used and
                        // the password is cleared, so a later login popup starts with that email
                        // and an empty password.
                        AndroidBridge androidBridge = new AndroidBridge();
                        Email = androidBridge.GetCurrentAndroidDeviceUserEmail();
                        Password = string.Empty;
                    }
                }

                // A key or a token is enough to ask the cloud for a licence. With neither, the
                // first-start popup is shown (once) and the login popup follows.
                if (AuthKey != Guid.Empty || !string.IsNullOrEmpty(Token))
                {
                    yield return GetLicenceFromCloudCoroutine();
                }
                else
                {
                    yield return ShowInformationPopup();
                    ShowLogInPopup();
                }
            }
        }

        /// <summary>
        /// Decides on the locally held licence. A valid licence ends the check. A saved file with
        /// an empty token leads to token entry. Anything else, including no file at all, shows the
        /// invalid-licence popup.
        /// </summary>
        private void CheckSecurityFile()
        {
            if (ValvatroBusiness.Instance.IsLicenceValid)
            {
                OnValidLicence?.Invoke();
                Destroy(gameObject);
            }
            else
            {
                // Cas ou le token est expiré mais peut encore etre réactivé
                if (ValvatroBusiness.Instance.DeviceLicenceFile != null && string.IsNullOrEmpty(ValvatroBusiness.Instance.DeviceLicenceFile.Token))
                {
                    AskTokenView();
                }
                else
                {
                    ShowInvalidSecurityFileFeedback();
                }
            }
        }

        /// <summary>
        /// Bound to cancel on the login popup. A second cancel within 4 seconds quits; otherwise it
        /// records the time and shows an exit hint. For example, cancels at 10.0s and 12.5s quit
        /// the app, while cancels at 10.0s and 15.0s only warn twice.
        /// </summary>
        void CheckExit()
        {
            if (DateTime.UtcNow < _lastTimeCancelCalled.AddSeconds(4))
            {
                Application.Quit();
            }
            else
            {
                _lastTimeCancelCalled = DateTime.UtcNow;
                NotificatorComponent.Instance.Show("Messages.ExitAppli", NotificationType.Information);
            }
        }

        private void ShowLogInPopup()
        {
            StartCoroutine(ShowLogInPopupCoroutine(null));
        }

        /// <summary>
        /// Opens a new login popup prefilled with the current Email and Password. Cancel leaves the
        /// popup in place and routes to CheckExit. Login copies the fields back into the shared
        /// properties and starts TestAuth. onResult receives the popup so callers can set an error
        /// message on it; if the prefab fails to load, the coroutine ends without calling onResult.
        /// </summary>
        IEnumerator ShowLogInPopupCoroutine(Action<LogInComponent> onResult)
        {
            LogInComponent popupWindow = null;
            yield return Prefabs.Instance.InstanciatePopupComponentWithGrid<LogInComponent>("ContextualViews/Account/LogInPopup", result => { popupWindow = result; });
            if (popupWindow == null)
            {
                yield break;
            }

            ViewComponent viewComponent = popupWindow.gameObject.GetComponent<ViewComponent>();
            viewComponent.DestroyOnCancel = false;
            // A fresh event replaces whatever OnCancel held, so CheckExit is the only cancel
            // listener this popup has.
            viewComponent.OnCancel = new UnityEngine.Events.UnityEvent();
            viewComponent.OnCancel.AddListener(CheckExit);

            // Gestion saisie
            if (Email != null)
            {
                popupWindow.Email.text = Email;
            }
            if (Password != null)
            {
                popupWindow.Password.text = Password;
            }

            popupWindow.OnLogin.AddListener(() =>
            {
                Email = popupWindow.Email.text;
                Password = popupWindow.Password.text;
                StartCoroutine(TestAuth());
            });

            onResult?.Invoke(popupWindow);
        }

        /// <summary>
        /// Tries the current credentials against the cloud and branches on the outcome. Success
        /// goes on to the licence request, and a validation-code demand opens a pin-code popup.
        /// Other outcomes reopen the login popup, some with an error message set on it.
        /// </summary>
        IEnumerator TestAuth()
        {
            // Empty fields are never sent to the cloud. A new login popup shows the NoNullValues
            // error instead.
            if (string.IsNullOrEmpty(Email) || string.IsNullOrEmpty(Password))
            {
                LogInComponent popupWindow = null;
                yield return ShowLogInPopupCoroutine(component => { popupWindow = component; });
                if (popupWindow != null)
                {
                    popupWindow.SetErrorMessage(ErrorCode.NoNullValues);
                }
                yield break;
            }

            AuthResult auth = null;
            yield return ValvatroCloudClient.Auth(Email, Password, result => { auth = result; });

            // Cas de base pour les cas d'erreurs de connexion intempestive
            if (auth == null)
            {
                // A null result means the request itself failed. CheckConnection then picks which
                // timeout to report; the value stays NoInternet if its callback never sets it.
                TimeoutTypes type = TimeoutTypes.NoInternet;
                yield return ValvatroBusiness.Instance.CheckConnection(result => { type = result; });

                LogInComponent popupWindow = null;
                yield return ShowLogInPopupCoroutine(component => { popupWindow = component; });
                if (popupWindow != null)
                {
                    popupWindow.SetErrorMessage(type);
                }
                yield break;
            }

            else if (auth.ErrorCode == ErrorCode.None)
            {
                // The returned key replaces AuthKey before the licence request, which sends
                // AuthKey, the device id and Token.
                AuthKey = auth.Key;
                yield return GetLicenceFromCloudCoroutine();
            }

            // Côté serveur, l'utilisateur doit terminer la démarche d'appairage
            else if (auth.ErrorCode == ErrorCode.ValidationCodeRequired)
            {
                SimpleFlexiblePinCodeComponent pinCodeComponent = null;
                yield return Prefabs.Instance.InstanciatePopupComponentWithGrid<SimpleFlexiblePinCodeComponent>("ContextualViews/PopupWindows/OutlinedSimpleFlexiblePinCodePopup", result => { pinCodeComponent = result; });
                if (pinCodeComponent == null)
                {
                    yield break;
                }

                // OK sends the typed code with the current Email and Password, then closes the pin
                // popup. Cancel closes it and reopens login.
                pinCodeComponent.Init(
                    titleKey: "ValidationCode.Title",
                    disclaimerKey: "ValidationCode.Disclaimer",
                    cancelTextKey: "Button.Cancel",
                    okAction: code => { SendValidationCode(Email, Password, code); pinCodeComponent.DestroyThis(); }
                );

                pinCodeComponent.OnCancel += () =>
                {
                    ShowLogInPopup();
                    pinCodeComponent.DestroyThis();
                };
            }

            // Trop d'erreurs de code de validation
            else if (auth.ErrorCode == ErrorCode.TokenUsedTooMuch)
            {
                yield return ShowTooManyAttemptsPopup();
                ShowLogInPopup();
            }

            // le serveur a planté ou autre
            else
            {
                LogInComponent popupWindow = null;
                yield return ShowLogInPopupCoroutine(component => { popupWindow = component; });
                if (popupWindow != null)
                {
                    popupWindow.SetErrorMessage(auth.ErrorCode);
                }
            }
        }

        private void SendValidationCode(string email, string password, string code)
        {
            StartCoroutine(SendValidationCodeCoroutine(email, password, code));
        }

        /// <summary>
        /// The result starts as GenericError, so a callback that never fires falls to the failure
        /// branch. Success reruns TestAuth with the stored credentials. Too many tries shows the
        /// blocking popup and then login. Anything else notifies and reopens login.
        /// </summary>
        IEnumerator SendValidationCodeCoroutine(string email, string password, string code)
        {
            var result = new ValidationCodeResult { ErrorCode = ErrorCode.GenericError };
            yield return ValvatroCloudClient.ValidationCode(email, code, k => { result = k; });

            if (result != null && result.ErrorCode == ErrorCode.None)
            {
                NotificatorComponent.Instance.Show("ValidationCode.Success", NotificationType.Information);
                yield return TestAuth();
            }
            else if (result != null && result.ErrorCode == ErrorCode.TokenUsedTooMuch)
            {
                NotificatorComponent.Instance.Show("ValidationCode.TooMuchTry", NotificationType.Error);
                yield return ShowTooManyAttemptsPopup();
                ShowLogInPopup();
            }
            else
            {
                NotificatorComponent.Instance.Show("ValidationCode.Failed", NotificationType.Error);
                ShowLogInPopup();
            }
        }

        /// <summary>
        /// Shows a single-OK popup about too many validation attempts; callers wait until it closes
        /// before opening login. If the prefab fails to load, it ends without waiting.
        /// </summary>
        IEnumerator ShowTooManyAttemptsPopup()
        {
            SimpleFlexibleQuestionPopupComponent blockedPopup = null;
            yield return Prefabs.Instance.InstanciatePopupComponentWithGrid<SimpleFlexibleQuestionPopupComponent>("ContextualViews/PopupWindows/OutlinedSimpleFlexibleQuestionPopup", k => { blockedPopup = k; });
            if (blockedPopup == null)
            {
                yield break;
            }

            blockedPopup.Init(
                buttonsModel: new SimpleFlexibleQuestionButtonModel[] { new SimpleFlexibleQuestionButtonModel { AnswerValue = "Button.Ok", DefaultSelected = true } },
                title: "ValidationCode.Title",
                content: "ValidationCode.TooManyAttemptDisclaimer",
                onAnswerSelectedAction: () => { blockedPopup.DestroyThis(); });
            yield return blockedPopup.WaitForClose();
        }

        /// <summary>
        /// Asks the cloud for this device's licence using AuthKey, the device id and Token. On
        /// success the licence is saved and then checked locally. On failure a saved licence file
        /// is checked instead. Without a saved file, a null answer shows the cloud-unreachable
        /// popup and an error code shows the token-issued popup.
        /// </summary>
        private IEnumerator GetLicenceFromCloudCoroutine()
        {
            string deviceId = ValvatroBusiness.GetDeviceId();

            DeviceLicenceResult deviceLicenceModel = null;
            yield return ValvatroCloudClient.GetDeviceLicence(AuthKey, deviceId, Token, k => { deviceLicenceModel = k; });
            if (deviceLicenceModel == null || deviceLicenceModel.ErrorCode != ErrorCode.None)
            {
                if (ValvatroBusiness.Instance.DeviceLicenceFile == null)
                {
                    if (deviceLicenceModel == null)
                    {
                        ShowNoCloudFeedback();
                    }
                    else
                    {
                        ShowTokenIssuedFeedback();
                    }
                }
                else
                {
                    CheckSecurityFile();
                }
            }
            else if (deviceLicenceModel.ErrorCode == ErrorCode.None)
            {
                ValvatroBusiness.Instance.SaveDeviceLicence(deviceLicenceModel.Licence);
                CheckSecurityFile();
            }
            else
            {
                yield return ShowInformationPopup();
                AskTokenView();
            }
        }

        private void AskTokenView()
        {
            StartCoroutine(ShowAskTokenView());
        }

        /// <summary>
        /// Opens a token entry popup addressed to the current Email. Submitting stores the typed
        /// token in Token and starts activation. Cancel or change account goes back to login.
        /// Unlike the login popup, the cancel listener is added to the view's existing OnCancel
        /// event.
        /// </summary>
        private IEnumerator ShowAskTokenView()
        {
            AddTokenComponent tokenComponent = null;
            yield return Prefabs.Instance.InstanciatePopupComponentWithGrid<AddTokenComponent>("ContextualViews/PopupWindows/OutlinedAddTokenPopup", result => { tokenComponent = result; });
            if (tokenComponent == null)
            {
                yield break;
            }

            tokenComponent.SetTitle("AuthView.NewToken");
            tokenComponent.SetMailTarget(Email);
            tokenComponent.GetComponent<ViewComponent>().OnCancel.AddListener(delegate { ShowLogInPopup(); });
            tokenComponent.OnSubmitEvent += delegate
            {
                Token = tokenComponent.TokenInput.text;
                ActivateTokenRequest();
            };
            tokenComponent.OnChangeAccountEvent += delegate {
                ShowLogInPopup();
            };
        }

        private void ActivateTokenRequest()
        {
            StartCoroutine(ActivateTokenRequestCoroutine());
        }

        /// <summary>
        /// Activates Token for AuthKey on this device. A null answer is shown as GenericError.
        /// TokenAlreadyObtained is treated like None, so both go on to fetch the licence.
        /// </summary>
        private IEnumerator ActivateTokenRequestCoroutine()
        {
            string deviceId = ValvatroBusiness.GetDeviceId();

            ErrorCodeResult errorCodeToken = null;
            yield return ValvatroCloudClient.ActivateToken(AuthKey, Token, deviceId, k => { errorCodeToken = k; });

            if (errorCodeToken == null)
            {
                ShowActivateTokenFeedBack(ErrorCode.GenericError);
                yield break;
            }

            if (errorCodeToken.ErrorCode != ErrorCode.None && errorCodeToken.ErrorCode != ErrorCode.TokenAlreadyObtained)
            {
                ShowActivateTokenFeedBack(errorCodeToken.ErrorCode);
                yield break;
            }

            yield return GetLicenceFromCloudCoroutine();
        }

        private void ShowActivateTokenFeedBack(ErrorCode errorCode)
        {
            StartCoroutine(ShowActivateTokenFeedBackCoroutine(errorCode));
        }

        private IEnumerator ShowActivateTokenFeedBackCoroutine(ErrorCode errorCode)
        {
            // Codes missing from the map use the GenericError text, so any unlisted code shows the
            // same message as a generic failure.
            string body = _activateTokenMsgDictionary.ContainsKey(errorCode) ? _activateTokenMsgDictionary[errorCode] : _activateTokenMsgDictionary[ErrorCode.GenericError];
            SimpleFlexibleQuestionPopupComponent confirmPop = null;

            yield return Prefabs.Instance.InstanciatePopupComponentWithGrid<SimpleFlexibleQuestionPopupComponent>("ContextualViews/PopupWindows/OutlinedSimpleFlexibleQuestionPopup", result => { confirmPop = result; });
            if (confirmPop == null)
            {
                yield break;
            }
            // Retry returns to token entry; Cancel goes to login.
            confirmPop.Init(
                buttonsModel: new SimpleFlexibleQuestionButtonModel[]
                {
                    new SimpleFlexibleQuestionButtonModel {
                        AnswerValue = "Button.Retry",
                        DefaultSelected = true,
                        OnSelected = delegate { AskTokenView(); }
                    },
                    new SimpleFlexibleQuestionButtonModel {
                        AnswerValue = "Button.Cancel",
                        OnSelected = delegate { ShowLogInPopup(); }
                    }
                },
                title: "ActivateToken.Title",
                content: body);
        }

        private void ShowInvalidSecurityFileFeedback()
        {
            StartCoroutine(ShowInvalidSecurityFileFeedbackCoroutine());
        }

        /// <summary>
        /// Its one Retry button opens token entry, the same step an expired-but-renewable licence
        /// leads to.
        /// </summary>
        private IEnumerator ShowInvalidSecurityFileFeedbackCoroutine()
        {
            SimpleFlexibleQuestionPopupComponent confirmPop = null;
            yield return Prefabs.Instance.InstanciatePopupComponentWithGrid<SimpleFlexibleQuestionPopupComponent>("ContextualViews/PopupWindows/OutlinedSimpleFlexibleQuestionPopup", result => { confirmPop = result; });
            if (confirmPop == null)
            {
                yield break;
            }
            confirmPop.Init(
                buttonsModel: new SimpleFlexibleQuestionButtonModel[] {
                    new SimpleFlexibleQuestionButtonModel {
                        AnswerValue = "Button.Retry",
                        DefaultSelected = true,
                        OnSelected = delegate { AskTokenView(); }
                    } },
                title: "Messages.InvalidDeviceLicenceTitle",
                content: "Messages.InvalidDeviceLicence");
        }

        /// <summary>
        /// Shown before the first login or licence step. The flag is set only after the popup
        /// closes, so if the prefab fails to load, the popup is tried again on the next call.
        /// </summary>
        IEnumerator ShowInformationPopup()
        {
            if (_showInformationPopupDone)
            {
                yield break;
            }

            SimpleFlexibleQuestionPopupComponent confirmPop = null;
            yield return Prefabs.Instance.InstanciatePopupComponentWithGrid<SimpleFlexibleQuestionPopupComponent>("ContextualViews/PopupWindows/OutlinedSimpleFlexibleQuestionPopup", result => { confirmPop = result; });
            if (confirmPop == null)
            {
                yield break;
            }

            confirmPop.Init(
                buttonsModel: new SimpleFlexibleQuestionButtonModel[] { new SimpleFlexibleQuestionButtonModel { AnswerValue = "Button.Ok", DefaultSelected = true } },
                title: "Messages.FirstStartTitle",
                content: "Messages.FirstStartBody");
            yield return confirmPop.WaitForClose();
            _showInformationPopupDone = true;
        }

        private void ShowNoInternetFeedback()
        {
            StartCoroutine(ShowNoInternetFeedbackCoroutine());
        }

        /// <summary>
        /// Retry restarts the whole check from the IsAlive ping, so any credentials already
        /// gathered are reused.
        /// </summary>
        private IEnumerator ShowNoInternetFeedbackCoroutine()
        {
            SimpleFlexibleQuestionPopupComponent confirmPop = null;
            yield return Prefabs.Instance.InstanciatePopupComponentWithGrid<SimpleFlexibleQuestionPopupComponent>("ContextualViews/PopupWindows/OutlinedSimpleFlexibleQuestionPopup", result => { confirmPop = result; });
            if (confirmPop == null)
            {
                yield break;
            }
            confirmPop.Init(
                buttonsModel: new SimpleFlexibleQuestionButtonModel[] {
                    new SimpleFlexibleQuestionButtonModel {
                        AnswerValue = "Button.Retry",
                        DefaultSelected = true,
                        OnSelected = StartCheckSecurityFile
                    } },
                title: "Messages.NoInternet",
                content: "Messages.TimeoutNoInternet");
        }

        private void ShowNoCloudFeedback()
        {
            StartCoroutine(ShowNoCloudFeedbackCoroutine());
        }

        /// <summary>
        /// Reached when the licence request got no answer and no licence file is saved. Retry
        /// restarts the whole check from the ping.
        /// </summary>
        private IEnumerator ShowNoCloudFeedbackCoroutine()
        {
            SimpleFlexibleQuestionPopupComponent confirmPop = null;
            yield return Prefabs.Instance.InstanciatePopupComponentWithGrid<SimpleFlexibleQuestionPopupComponent>("ContextualViews/PopupWindows/OutlinedSimpleFlexibleQuestionPopup", result => { confirmPop = result; });
            if (confirmPop == null)
            {
                yield break;
            }
            confirmPop.Init(
                buttonsModel: new SimpleFlexibleQuestionButtonModel[]
                {
                    new SimpleFlexibleQuestionButtonModel {
                        AnswerValue = "Button.Retry",
                        DefaultSelected = true,
                        OnSelected = StartCheckSecurityFile
                    } },
                title: "Messages.NoCloud",
                content: "Messages.TimeoutCloud");
        }

        private void ShowTokenIssuedFeedback()
        {
            StartCoroutine(ShowTokenIssuedFeedbackCoroutine());
        }

        /// <summary>
        /// Reached when the cloud answers the licence request with an error and no licence file is
        /// saved. Retry opens login rather than repeating the licence request.
        /// </summary>
        private IEnumerator ShowTokenIssuedFeedbackCoroutine()
        {
            SimpleFlexibleQuestionPopupComponent confirmPop = null;
            yield return Prefabs.Instance.InstanciatePopupComponentWithGrid<SimpleFlexibleQuestionPopupComponent>("ContextualViews/PopupWindows/OutlinedSimpleFlexibleQuestionPopup", result => { confirmPop = result; });
            if (confirmPop == null)
            {
                yield break;
            }
            confirmPop.Init(
                buttonsModel: new SimpleFlexibleQuestionButtonModel[]
                {
                    new SimpleFlexibleQuestionButtonModel {
                        AnswerValue = "Button.Retry",
                        DefaultSelected = true,
                        OnSelected = ShowLogInPopup
                    } },
                title: "Messages.TokenIssuedTitle",
                content: "Messages.TokenIssued");
        }
    }
}
