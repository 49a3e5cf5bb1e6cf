using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Assets.Scripts.Business;
using Assets.Scripts.Components;
using Assets.Scripts.Components.PopupWindows;
using Assets.Scripts.Components.ScreenSaver;
using Assets.Scripts.Components.Security;
using Assets.Scripts.Components.StatusMessage;
using Assets.Scripts.Controllers;
using Assets.Scripts.Controllers.Applications;
using Assets.Scripts.Framework;
using Assets.Scripts.Models.Configuration;
using Servers;
using UnityEngine;
using UnityEngine.UI;
using DeviceLicence = Valvatro.Api.Common.DeviceLicence;
using Xunit;

namespace Valvatro.Tests
{
    /// <summary>
    /// The licence gate as RootController opens it, against the cloud stand-in that refuses every licence.
    /// </summary>
    public class LicenceGateTests : IDisposable
    {
        private const string Account = "living.room@example.com";
        private const string Password = "secret";

        private readonly string _folder;
        private readonly LoopbackServer _server;
        private readonly CloudServer _cloud;
        private CheckSecurityComponent _gate;
        private bool _started;

        public LicenceGateTests()
        {
            _folder = TestWorld.Reset();
            _server = new LoopbackServer();
            _cloud = new CloudServer(_server);
            _cloud.Accounts[Account] = Password;
            ValvatroBusiness.Instance.Configuration.CloudUrl = _cloud.Url;
            LanguageLoader.LoadRessource();
        }

        public void Dispose()
        {
            _server.Dispose();
            EngineHost.Reset();
            Directory.Delete(_folder, true);
        }

        // Job 1: cloud unreachable, no saved licence: Retry checks again (the cloud is back).
        [Fact]
        public void UnreachableCloudWithoutLicenceOffersRetry()
        {
            ValvatroBusiness.Instance.Configuration.CloudUrl = UnreachableUrl();
            StartGate();
            GameObject popup = Await("Messages.NoInternet");
            Assert.Contains(T("Messages.TimeoutNoInternet"), Texts(popup));

            ValvatroBusiness.Instance.Configuration.CloudUrl = _cloud.Url;
            Click(popup, "Button.Retry");
            Await("Messages.FirstStartTitle");
            Assert.False(_started);
        }

        // Job 1: cloud unreachable, saved licence failing validity: the invalid licence is reported
        // (its Retry asks for a token), or a token is asked at once when the licence has none.
        [Theory]
        [InlineData("T-1", -1, false, true)]
        [InlineData("T-1", 30, true, true)]
        [InlineData("", -1, false, false)]
        public void UnreachableCloudChecksSavedLicenceLocally(string token, int daysLeft, bool otherDevice, bool reportsInvalid)
        {
            SaveLicence(token, daysLeft, otherDevice ? "another-player" : ValvatroBusiness.GetDeviceId());
            ValvatroBusiness.Instance.Configuration.CloudUrl = UnreachableUrl();
            StartGate();

            if (reportsInvalid)
            {
                Click(Await("Messages.InvalidDeviceLicenceTitle"), "Button.Retry");
            }
            Await("AuthView.NewToken");
            Assert.Null(Find("Messages.InvalidDeviceLicenceTitle"));
            Assert.False(_started);
        }

        // Job 2: first-start popup, sign-in pre-filled with the device's account, empty fields,
        // refused credentials, then no answer (no cloud, no internet) each on a new form.
        [Fact]
        public void SignInShowsEachRefusalOnANewForm()
        {
            StartGate();
            Click(Await("Messages.FirstStartTitle"), "Button.Ok");
            LogInComponent form = AwaitLogIn();
            Assert.Equal(TestWorld.Device.AccountEmails[0], form.Email.text);
            Assert.Equal(string.Empty, form.Password.text);

            form = SignIn(form, Account, string.Empty);
            Assert.Contains(T("LogIn.Error.NoNullValues"), Texts(form.gameObject));

            form = SignIn(form, Account, "wrong");
            Assert.Contains(T("LogIn.Error.BadCredentials"), Texts(form.gameObject));
            Assert.Equal("wrong", form.Password.text);

            _cloud.Available = false;
            form = SignIn(form, Account, Password);
            Assert.Contains(T("Messages.TimeoutCloud"), Texts(form.gameObject));

            Application.internetReachability = NetworkReachability.NotReachable;
            form = SignIn(form, Account, Password);
            Assert.Contains(T("Messages.TimeoutNoInternet"), Texts(form.gameObject));
            Assert.Null(Find("Messages.FirstStartTitle"));
            Assert.False(_started);
        }

        // Job 2: validation code required: Cancel goes back to sign-in, a refused code too; the
        // third code blocks the account, and sign-in then shows the too-many-attempts popup.
        [Fact]
        public void ValidationCodeRefusalsLeadBackToSignIn()
        {
            StartGate();
            Click(Await("Messages.FirstStartTitle"), "Button.Ok");
            LogInComponent form = AwaitLogIn();

            GameObject pin = SignInTo(form, "ValidationCode.Title");
            Assert.Contains(T("ValidationCode.Disclaimer"), Texts(pin));
            Click(pin, "Button.Cancel");
            form = AwaitLogIn();
            Assert.Null(Find("ValidationCode.Title"));

            for (int attempt = 1; attempt <= CloudServer.MaxAttempts; attempt++)
            {
                pin = SignInTo(form, "ValidationCode.Title");
                pin.GetComponentInChildren<InputField>().text = "12345" + attempt;
                Click(pin, "Button.Ok");
                if (attempt < CloudServer.MaxAttempts)
                {
                    form = AwaitLogIn();
                    Assert.True(HasText(T("ValidationCode.Failed")));
                }
            }
            GameObject blocked = Await("ValidationCode.Title");
            Assert.Contains(T("ValidationCode.TooManyAttemptDisclaimer"), Texts(blocked));
            Assert.Null(Find<LogInComponent>());
            Click(blocked, "Button.Ok");

            blocked = SignInTo(AwaitLogIn(), "ValidationCode.Title");
            Assert.Contains(T("ValidationCode.TooManyAttemptDisclaimer"), Texts(blocked));
            Click(blocked, "Button.Ok");
            AwaitLogIn();
            Assert.False(_started);
            Assert.Null(ValvatroBusiness.Instance.DeviceLicenceFile);
        }

        // Job 3: each refusal of the token shows its message from the gate's table (codes not in
        // the table and no answer the generic one); Retry asks for a token again, Cancel signs in.
        [Theory]
        [InlineData("NOPE", null, false, "ActivateToken.NotFound", true)]
        [InlineData("SOLD", null, false, "ActivateToken.AlreadyInUse", false)]
        [InlineData("FREE", "MINE", false, "ActivateToken.AlreadyLinkedToAnotherDevice", true)]
        [InlineData("FREE", null, false, "ActivateToken.BadCredentials", false)]
        [InlineData("", null, false, "ActivateToken.Failed", true)]
        [InlineData("FREE", null, true, "ActivateToken.Failed", false)]
        public void TokenActivationShowsTheRefusal(string token, string deviceToken, bool cloudDown, string messageKey, bool retry)
        {
            _cloud.Tokens["SOLD"] = "another-player";
            _cloud.Tokens["FREE"] = null;
            if (deviceToken != null)
            {
                _cloud.Tokens[deviceToken] = ValvatroBusiness.GetDeviceId();
            }
            SaveLicence(string.Empty, -1, ValvatroBusiness.GetDeviceId());
            StartGate();

            AddTokenComponent tokenPopup = Await("AuthView.NewToken").GetComponent<AddTokenComponent>();
            Assert.Contains(T("AddToken.MailTarget", Account), Texts(tokenPopup.gameObject));
            _cloud.Available = !cloudDown;
            tokenPopup.TokenInput.text = token;
            Click(tokenPopup.gameObject, "AddToken.Submit");

            GameObject feedback = Await("ActivateToken.Title");
            Assert.Contains(T(messageKey), Texts(feedback));
            Click(feedback, retry ? "Button.Retry" : "Button.Cancel");
            if (retry)
            {
                Await("AuthView.NewToken");
            }
            else
            {
                AwaitLogIn();
            }
            Assert.False(_started);
        }

        // Job 4: back on the sign-in form shows the exit hint; a second back within 4 s quits.
        [Fact]
        public void SecondCancelOnSignInQuits()
        {
            StartGate();
            Click(Await("Messages.FirstStartTitle"), "Button.Ok");
            LogInComponent form = AwaitLogIn();

            EngineHost.PressKey(KeyCode.Escape);
            EngineHost.RunFrame(0.1f);
            Assert.True(HasText(T("Messages.ExitAppli")));
            Assert.False(EngineHost.QuitRequested);
            Assert.True(form != null);

            EngineHost.PressKey(KeyCode.Escape);
            EngineHost.RunFrame(0.1f);
            Assert.True(EngineHost.QuitRequested);
        }

        // Job 5: RootController.Start opens the gate for the token player; the cloud refuses the
        // sign-in and the code, no licence is saved and the application never starts.
        [Fact]
        public void ApplicationDoesNotStartThroughTheGate()
        {
            ValvatroConfiguration configuration = ValvatroBusiness.Instance.Configuration;
            configuration.LastCultureUsed = "en-US";
            configuration.UpdateUrl = new UpdateChannel(_server).Url;
            configuration.GlobalAlertUrl = new GlobalAlertFile(_server).Url;
            configuration.RemoteControlPort = _server.Port;
            ValvatroBusiness.Instance.SaveConfiguration();
            RootController root = BuildRoot();

            Click(Await("Messages.FirstStartTitle"), "Button.Ok");
            GameObject pin = SignInTo(AwaitLogIn(), "ValidationCode.Title");
            pin.GetComponentInChildren<InputField>().text = "123456";
            Click(pin, "Button.Ok");
            AwaitLogIn();
            EngineHost.RunFrames(1f);

            Assert.False(root.CurrentApplication.enabled);
            Assert.Null(ValvatroBusiness.Instance.DeviceLicenceFile);
            Assert.False(ValvatroBusiness.Instance.IsLicenceValid);
        }

        /// <summary>
        /// The scene's root object as RootController's tests build it.
        /// </summary>
        private static RootController BuildRoot()
        {
            GameObject template = new GameObject("ValvatroController");
            template.SetActive(false);
            template.AddComponent<ValvatroController>().enabled = false;
            GameObject go = new GameObject("Root");
            go.AddComponent<NotificatorComponent>();
            go.AddComponent<NoInternetWarnerComponent>();
            SetField(go.AddComponent<ExternalScreenSaverManagerComponent>(), "_screenSaverTimer", -1);
            KeyListenerComponent keyListener = go.AddComponent<KeyListenerComponent>();
            RootController root = go.AddComponent<RootController>();
            SetField(root, "_keyListener", keyListener);
            SetField(root, "_valvatroControllerPrefab", template);
            return root;
        }

        private static void SetField(object target, string name, object value)
        {
            target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
        }

        private void StartGate()
        {
            IEnumerator open = Prefabs.Instance.InstanciatePopupComponentWithGrid("ContextualViews/Auth/CheckSecurity", (CheckSecurityComponent result) => _gate = result);
            while (open.MoveNext())
            {
            }
            _gate.OnValidLicence = () => _started = true;
        }

        /// <summary>
        /// A licence as the cloud would have granted it.
        /// </summary>
        private static void SaveLicence(string token, int daysLeft, string deviceId)
        {
            ValvatroBusiness.Instance.SaveDeviceLicence(new DeviceLicence
            {
                Email = Account,
                Token = token,
                UserId = Guid.NewGuid(),
                DeviceId = deviceId,
                ExpirationDate = DateTime.UtcNow.AddDays(daysLeft),
            });
        }

        private static string UnreachableUrl()
        {
            using (LoopbackServer closed = new LoopbackServer())
            {
                return closed.BaseUrl + "cloud/";
            }
        }

        private LogInComponent SignIn(LogInComponent form, string email, string password)
        {
            form.Email.text = email;
            form.Password.text = password;
            Click(form.gameObject, "LogIn.Submit");
            return AwaitLogIn();
        }

        private GameObject SignInTo(LogInComponent form, string titleKey)
        {
            form.Password.text = Password;
            Click(form.gameObject, "LogIn.Submit");
            return Await(titleKey);
        }

        private static string T(string key, params object[] args)
        {
            return LocalizationComponent.TranslateText(key, args);
        }

        /// <summary>
        /// Runs frames, in real time for the cloud's answers, until the condition holds.
        /// </summary>
        private static void Until(Func<bool> condition)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition())
            {
                Assert.True(watch.Elapsed < TimeSpan.FromSeconds(10), "timed out:\n" + EngineHost.RenderScreen());
                EngineHost.RunFrame(0.1f);
                Thread.Sleep(1);
            }
        }

        private static GameObject Await(string titleKey)
        {
            GameObject popup = null;
            Until(() => (popup = Find(titleKey)) != null);
            return popup;
        }

        private static LogInComponent AwaitLogIn()
        {
            LogInComponent form = null;
            Until(() => (form = Find<LogInComponent>()) != null);
            return form;
        }

        /// <summary>
        /// The last open popup whose title is the translation of the key.
        /// </summary>
        private static GameObject Find(string titleKey)
        {
            return EngineHost.AllGameObjects().LastOrDefault(g => g.name == "Title" && g.GetComponent<Text>() != null
                && g.GetComponent<Text>().text == T(titleKey) && g.transform.parent != null)?.transform.parent.gameObject;
        }

        private static TComponent Find<TComponent>() where TComponent : Component
        {
            return EngineHost.AllGameObjects().Select(g => g.GetComponent<TComponent>()).LastOrDefault(c => c != null);
        }

        private static string[] Texts(GameObject popup)
        {
            return popup.GetComponentsInChildren<Text>().Select(t => t.text).ToArray();
        }

        private static bool HasText(string text)
        {
            return EngineHost.AllGameObjects().Any(g => g.GetComponent<Text>() != null && g.GetComponent<Text>().text == text);
        }

        /// <summary>
        /// Presses the popup's button with the label of the key, then runs a frame (the closed popup goes).
        /// </summary>
        private static void Click(GameObject popup, string labelKey)
        {
            popup.GetComponentsInChildren<Button>().Single(b => b.GetComponentInChildren<Text>().text == T(labelKey)).onClick.Invoke();
            EngineHost.RunFrame(0.1f);
        }
    }
}
