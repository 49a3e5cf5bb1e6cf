/*
 * Drives the security gate popup, which needs a valid device licence before the app may start,
 * against a simulated cloud server on a loopback port. Each test gets a fresh world, a cloud with
 * one known account, that cloud's URL in the configuration, and loaded translations. Dispose stops
 * the server, resets the engine and deletes the folder. Tests act only through the UI: popups are
 * found by their translated Title text and buttons by their translated label. Every click or wait
 * advances the engine in 0.1 second frames.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Assets.Scripts.Business;
using Assets.Scripts.Components;
using Assets.Scripts.Components.PopupWindows;
using Assets.Scripts.Components.Security;
using Assets.Scripts.Framework;
using Servers;
using UnityEngine;
using UnityEngine.UI;
using DeviceLicence = Valvatro.Api.Common.DeviceLicence;
using Xunit;

namespace Valvatro.Tests
{
    public class LicenceGateTests : IDisposable
    {
        private const string Account = "living.room@example.com";
        private const string Password = "secret";

        private readonly string _folder;
        private readonly LoopbackServer _server;
        private readonly CloudServer _cloud;
        /// <summary>
        /// Set by StartGate through the popup creation callback.
        /// </summary>
        private CheckSecurityComponent _gate;
        /// <summary>
        /// Becomes true only if the gate reports a valid licence. Every test expects it to stay
        /// false.
        /// </summary>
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

        [Fact]
        public void UnreachableCloudWithoutLicenceOffersRetry()
        {
            // With no licence and the cloud unreachable, the gate shows a no-internet popup.
            CutCloud();
            StartGate();
            var popup = Await("Messages.NoInternet");
            Assert.Contains(T("Messages.TimeoutNoInternet"), Texts(popup.transform));
            // The real URL is restored before Retry, so the retry reaches the cloud and moves on
            // to the first-start popup.
            ValvatroBusiness.Instance.Configuration.CloudUrl = _cloud.Url;
            Click(popup, "Button.Retry");
            Await("Messages.FirstStartTitle");
            Assert.False(_started);
        }

        [Theory]
        [InlineData("T-1", -1, false, true)]
        [InlineData("T-1", 30, true, true)]
        [InlineData("", -1, false, false)]
        public void UnreachableCloudChecksSavedLicenceLocally(string token, int daysLeft, bool otherDevice, bool reportsInvalid)
        {
            // An expired token and a licence bound to another device both produce the
            // invalid-licence popup first. An empty token goes straight to the new-token view.
            SaveLicence(token, daysLeft, otherDevice ? "another-player" : ValvatroBusiness.GetDeviceId());
            CutCloud();
            StartGate();
            if (reportsInvalid)
            {
                Click(Await("Messages.InvalidDeviceLicenceTitle"), "Button.Retry");
            }
            Await("AuthView.NewToken");
            // After Retry the invalid-licence popup must be gone, not merely covered by the
            // new-token view.
            Assert.Null(Find("Messages.InvalidDeviceLicenceTitle"));
            Assert.False(_started);
        }

        [Fact]
        public void SignInShowsEachRefusalOnANewForm()
        {
            var form = OpenSignIn();
            // The email field is pre-filled with the device's first account email, and the
            // password starts empty.
            Assert.Equal(TestWorld.Device.AccountEmails[0], form.Email.text);
            Assert.Empty(form.Password.text);
            // Each refusal brings up a new sign-in form, so the latest one is always taken from
            // SignIn. A wrong password is left in its field.
            form = SignIn(form, Account, string.Empty);
            Assert.Contains(T("LogIn.Error.NoNullValues"), Texts(form));
            form = SignIn(form, Account, "wrong");
            Assert.Contains(T("LogIn.Error.BadCredentials"), Texts(form));
            Assert.Equal("wrong", form.Password.text);
            // With the cloud down, valid credentials give a cloud timeout message and never reach
            // the first-start popup.
            _cloud.Available = false;
            form = SignIn(form, Account, Password);
            Assert.Contains(T("Messages.TimeoutCloud"), Texts(form));
            Assert.Null(Find("Messages.FirstStartTitle"));
            Assert.False(_started);
        }

        [Fact]
        public void ValidationCodeRefusalsLeadBackToSignIn()
        {
            var form = OpenSignIn();
            // Valid credentials lead to the validation-code popup, and Cancel there returns to
            // sign-in.
            var pin = SignInTo(form, "ValidationCode.Title");
            Assert.Contains(T("ValidationCode.Disclaimer"), Texts(pin.transform));
            Click(pin, "Button.Cancel");
            form = AwaitLogIn();
            Assert.Null(Find("ValidationCode.Title"));
            // Every wrong code below the limit returns to sign-in with a failure message. The
            // attempt that reaches CloudServer.MaxAttempts shows the blocked popup instead, with
            // no sign-in form open.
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
            var blocked = Await("ValidationCode.Title");
            Assert.Contains(T("ValidationCode.TooManyAttemptDisclaimer"), Texts(blocked.transform));
            Assert.Null(Find<LogInComponent>());
            Click(blocked, "Button.Ok");
            // A later sign-in is still blocked, and no device licence file was ever saved.
            blocked = SignInTo(AwaitLogIn(), "ValidationCode.Title");
            Assert.Contains(T("ValidationCode.TooManyAttemptDisclaimer"), Texts(blocked.transform));
            Click(blocked, "Button.Ok");
            AwaitLogIn();
            Assert.False(_started);
            Assert.Null(ValvatroBusiness.Instance.DeviceLicenceFile);
        }

        [Theory]
        [InlineData("NOPE", false, "ActivateToken.NotFound", true)]
        [InlineData("SOLD", false, "ActivateToken.AlreadyInUse", false)]
        [InlineData("", false, "ActivateToken.Failed", true)]
        [InlineData("FREE", true, "ActivateToken.Failed", false)]
        public void TokenActivationShowsTheRefusal(string token, bool cloudDown, string messageKey, bool retry)
        {
            // SOLD is already bound to another player, so activating it reports that it is in use.
            _cloud.Tokens["SOLD"] = "another-player";
            // A saved licence with an empty token for this device sends the gate straight to the
            // new-token view, which names the account.
            SaveLicence(string.Empty, -1, ValvatroBusiness.GetDeviceId());
            StartGate();
            var tokenPopup = Await("AuthView.NewToken").GetComponent<AddTokenComponent>();
            Assert.Contains(T("AddToken.MailTarget", Account), Texts(tokenPopup));
            _cloud.Available = !cloudDown;
            tokenPopup.TokenInput.text = token;
            Click(tokenPopup.gameObject, "AddToken.Submit");
            var feedback = Await("ActivateToken.Title");
            Assert.Contains(T(messageKey), Texts(feedback.transform));
            // Not-found and empty tokens offer Retry, which returns to the token view. In-use and
            // cloud-down refusals offer Cancel, which returns to sign-in.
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

        [Fact]
        public void SecondCancelOnSignInQuits()
        {
            var form = OpenSignIn();
            // The first Escape only shows the exit confirmation and leaves the form alive. The
            // second Escape requests the quit.
            EngineHost.PressKey(KeyCode.Escape);
            EngineHost.RunFrame(0.1f);
            Assert.True(HasText(T("Messages.ExitAppli")));
            Assert.False(EngineHost.QuitRequested);
            Assert.True(form != null);
            EngineHost.PressKey(KeyCode.Escape);
            EngineHost.RunFrame(0.1f);
            Assert.True(EngineHost.QuitRequested);
        }

        private LogInComponent OpenSignIn()
        {
            StartGate();
            Click(Await("Messages.FirstStartTitle"), "Button.Ok");
            return AwaitLogIn();
        }

        private void StartGate()
        {
            // The popup coroutine is stepped synchronously without engine frames, so _gate is set
            // once the loop ends.
            var open = Prefabs.Instance.InstanciatePopupComponentWithGrid("ContextualViews/Auth/CheckSecurity", (CheckSecurityComponent result) => _gate = result);
            while (open.MoveNext())
            {
            }
            _gate.OnValidLicence = () => _started = true;
        }

        private static void SaveLicence(string token, int daysLeft, string deviceId)
        {
            // ExpirationDate is now plus daysLeft, so -1 gives a licence that expired a day ago.
            ValvatroBusiness.Instance.SaveDeviceLicence(new DeviceLicence { Email = Account, Token = token, UserId = Guid.NewGuid(), DeviceId = deviceId, ExpirationDate = DateTime.UtcNow.AddDays(daysLeft) });
        }

        private static void CutCloud()
        {
            // A server is opened only to build a URL and is disposed at once, so the URL points at
            // a port where nothing answers.
            using (var closed = new LoopbackServer())
            {
                ValvatroBusiness.Instance.Configuration.CloudUrl = closed.BaseUrl + "cloud/";
            }
        }

        private LogInComponent SignIn(LogInComponent form, string email, string password)
        {
            form.Email.text = email;
            form.Password.text = password;
            Click(form.gameObject, "LogIn.Submit");
            return AwaitLogIn();
        }

        /// <summary>
        /// Keeps the email already in the form and enters the known password, then waits for the
        /// popup with the given title.
        /// </summary>
        private GameObject SignInTo(LogInComponent form, string titleKey)
        {
            form.Password.text = Password;
            Click(form.gameObject, "LogIn.Submit");
            return Await(titleKey);
        }

        /// <summary>
        /// Translates a key and fills in any format arguments, so the expected texts follow the
        /// loaded language.
        /// </summary>
        private static string T(string key, params object[] args) => LocalizationComponent.TranslateText(key, args);

        /// <summary>
        /// Pumps frames until the condition holds. The assertion fails the test after 10 seconds of
        /// real time.
        /// </summary>
        private static void Until(Func<bool> condition)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                Assert.True(watch.Elapsed < TimeSpan.FromSeconds(10));
                EngineHost.RunFrame(0.1f);
                Thread.Sleep(1);
            }
        }

        /// <summary>
        /// found is assigned inside the lambda, so the value that ended the wait is the one
        /// returned.
        /// </summary>
        private static TFound Await<TFound>(Func<TFound> find) where TFound : class
        {
            TFound found = null;
            Until(() => (found = find()) != null);
            return found;
        }

        private static GameObject Await(string titleKey) => Await(() => Find(titleKey));

        private static LogInComponent AwaitLogIn() => Await(Find<LogInComponent>);

        /// <summary>
        /// Takes the last object named Title whose text matches the translated key and returns its
        /// parent as the popup. The parent check skips a title with no parent.
        /// </summary>
        private static GameObject Find(string titleKey) => EngineHost.AllGameObjects().LastOrDefault(g => g.name == "Title" && g.GetComponent<Text>()?.text == T(titleKey) && g.transform.parent != null)?.transform.parent.gameObject;

        /// <summary>
        /// Returns the last component of that type in AllGameObjects, or null if there is none.
        /// </summary>
        private static TComponent Find<TComponent>() where TComponent : Component => EngineHost.AllGameObjects().Select(g => g.GetComponent<TComponent>()).LastOrDefault(c => c != null);

        private static string[] Texts(Component popup) => popup.GetComponentsInChildren<Text>().Select(t => t.text).ToArray();

        private static bool HasText(string text) => EngineHost.AllGameObjects().Any(g => g.GetComponent<Text>()?.text == text);

        private static void Click(GameObject popup, string labelKey)
        {
            // Single throws if no button, or more than one, carries the label. The frame after the
            // click lets the popup react.
            popup.GetComponentsInChildren<Button>().Single(b => b.GetComponentInChildren<Text>().text == T(labelKey)).onClick.Invoke();
            EngineHost.RunFrame(0.1f);
        }
    }
}
