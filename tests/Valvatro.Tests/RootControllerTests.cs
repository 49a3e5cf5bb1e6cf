using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml.Linq;
using Assets.Scripts.Business;
using Assets.Scripts.Components;
using Assets.Scripts.Components.ScreenSaver;
using Assets.Scripts.Components.StatusMessage;
using Assets.Scripts.Controllers;
using Assets.Scripts.Controllers.Applications;
using Assets.Scripts.Framework;
using Assets.Scripts.Helpers.BrowsingHelpers;
using Assets.Scripts.Helpers.ScreenHelpers;
using Servers;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Valvatro.Tests
{
    /// <summary>
    /// RootController's jobs (issue 3), run as the engine runs them, against the loopback stand-ins.
    /// </summary>
    public class RootControllerTests : IDisposable
    {
        private const string ConfirmBox = "ContextualViews/PopupWindows/OutlinedSimpleConfirmBox";
        private const string QuestionPopup = "ContextualViews/PopupWindows/OutlinedSimpleFlexibleQuestionPopup";

        private readonly string _persistentPath;
        private readonly LoopbackServer _server;
        private readonly CloudServer _cloud;
        private readonly UpdateChannel _updates;
        private readonly GlobalAlertFile _alert;
        private readonly RemoteControlApi _player;

        public RootControllerTests()
        {
            _persistentPath = TestWorld.Reset();
            ValvatroRemoteControlClient.Target = null;
            BrowsingErrorMessage.ClearErrorMessages();
            _server = new LoopbackServer();
            _cloud = new CloudServer(_server);
            _updates = new UpdateChannel(_server);
            _alert = new GlobalAlertFile(_server);
            _player = new RemoteControlApi(_server);
            TestWorld.Device.WorksWithToken = false;
            Configure(c => c.LastCultureUsed = "en-US");
        }

        public void Dispose()
        {
            _server.Dispose();
            EngineHost.Reset();
            Directory.Delete(_persistentPath, true);
        }

        // ---- job 1: start ----

        [Fact]
        public void FirstStartAsksTheLanguageThenStartsTheApplication()
        {
            TestWorld.Device.DolbyVision = true;
            Configure(c => c.LastCultureUsed = null);
            Screen.fullScreen = false;
            RootController root = BuildRoot(-1);
            EngineHost.RunFrame(0.1f);

            Assert.True(Screen.fullScreen);
            Assert.Equal(240f, ScreenHelper.ScreenDpi);
            Assert.Equal("en-US", LanguageContext.Instance.Culture.Name);
            GameObject picker = Find("Popup");
            Assert.Equal(new[] { "en-US", "fr-FR" }.Select(n => System.Globalization.CultureInfo.CreateSpecificCulture(n).NativeName), Labels(picker));

            Click(picker, System.Globalization.CultureInfo.CreateSpecificCulture("en-US").NativeName);
            EngineHost.RunFrames(0.3f);
            Click(Find(QuestionPopup), "Yes");
            Assert.True(EngineHost.RunUntil(() => root.CurrentApplication != null && root.CurrentApplication.enabled, 5f));

            Assert.Contains("\"en-US\"", File.ReadAllText(Path.Combine(_persistentPath, ValvatroBusiness.ConfigurationFileName)));
            Assert.Equal(600, root.SleepTrigger);
            Assert.Null(Find("ContextualViews/Auth/CheckSecurity"));
        }

        [Fact]
        public void TokenPlayerStartsBehindTheLicenceGate()
        {
            TestWorld.Device.WorksWithToken = true;
            RootController root = BuildRoot(-1);
            EngineHost.RunFrames(1f);

            Assert.NotNull(Find("ContextualViews/Auth/CheckSecurity"));
            Assert.False(root.CurrentApplication.enabled);
        }

        // ---- job 2: language choice ----

        [Fact]
        public void LanguageChoiceNoReopensThePickerYesSavesTheCulture()
        {
            RootController root = StartedRoot();
            string french = System.Globalization.CultureInfo.CreateSpecificCulture("fr-FR").NativeName;
            root.StartCoroutine(root.ShowLanguageSelect(true));
            EngineHost.RunFrame(0.1f);

            Click(Find("Popup"), french);
            EngineHost.RunFrames(0.3f);
            GameObject confirm = Find(QuestionPopup);
            Assert.Equal("Confirm - " + LocalizationComponent.TranslateText("LanguageSelect.ConfirmTitle", System.Globalization.CultureInfo.CreateSpecificCulture("fr-FR")), Texts(confirm).First());
            Assert.StartsWith("Are you sure to choose this language ?\n", Texts(confirm).ElementAt(1));
            Click(confirm, "No - " + LocalizationComponent.TranslateText("Button.No", System.Globalization.CultureInfo.CreateSpecificCulture("fr-FR")));
            EngineHost.RunFrames(0.3f);

            Assert.DoesNotContain("fr-FR", File.ReadAllText(Path.Combine(_persistentPath, ValvatroBusiness.ConfigurationFileName)));
            Click(Find("Popup"), french);
            EngineHost.RunFrames(0.3f);
            Click(Find(QuestionPopup), "Yes - " + LocalizationComponent.TranslateText("Button.Yes", System.Globalization.CultureInfo.CreateSpecificCulture("fr-FR")));
            EngineHost.RunFrames(0.3f);

            Assert.Null(Find("Popup"));
            Assert.Contains("\"fr-FR\"", File.ReadAllText(Path.Combine(_persistentPath, ValvatroBusiness.ConfigurationFileName)));
            Assert.Equal("fr-FR", LanguageContext.Instance.Culture.Name);
        }

        // ---- job 3: global alert ----

        [Theory]
        [InlineData("#GlobalAlert7\nServers down tonight", 5, true, true)]
        [InlineData("#GlobalAlert7\nServers down tonight", 7, true, false)]
        [InlineData("#GlobalAlert7\nServers down tonight", 5, false, false)]
        [InlineData("#GlobalAlertSeven\nServers down tonight", 5, true, false)]
        [InlineData("#Alert9\nServers down tonight", 5, true, false)]
        [InlineData("", 5, true, false)]
        [InlineData(null, 5, true, false)]
        public void GlobalAlertShowsANewerAlertOnce(string file, int savedIndex, bool online, bool shown)
        {
            _alert.Text = file;
            Configure(c => c.LastGlobalAlertIndex = savedIndex);
            Application.internetReachability = online ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;
            RootController root = BuildRoot(-1);
            EngineHost.RunFrames(1f);

            GameObject popup = Find("ContextualViews/PopupWindows/GlobalAlertView");
            Assert.Equal(shown, popup != null);
            if (shown)
            {
                Assert.Contains(file, Texts(popup));
                Assert.False(root.CurrentApplication.enabled);
                Click(popup, LocalizationComponent.TranslateText("Button.Ok"));
            }
            Assert.True(EngineHost.RunUntil(() => root.CurrentApplication.enabled, 5f));
            ValvatroBusiness.Reset();
            Assert.Equal(shown ? 7 : savedIndex, ValvatroBusiness.Instance.Configuration.LastGlobalAlertIndex);
        }

        // ---- job 4: contact support ----

        [Theory]
        [InlineData(true, "Information", "ContactSupport.Success")]
        [InlineData(false, "Error", "ContactSupport.Failed")]
        public void ContactSupportSendsTheMailAndNotifies(bool cloudUp, string type, string message)
        {
            RootController root = StartedRoot();
            _cloud.Available = cloudUp;
            root.ContactSupport();
            EngineHost.RunFrame(0.1f);

            Click(Find(QuestionPopup), LocalizationComponent.TranslateText("Button.SendMail"));
            EngineHost.RunFrames(0.3f);

            Assert.Equal(cloudUp ? 1 : 0, _cloud.SupportMessages.Count);
            Assert.Equal(cloudUp ? ValvatroBusiness.GetDeviceId() : null, _cloud.SupportMessages.FirstOrDefault()?.DeviceId);
            Assert.Contains(LocalizationComponent.TranslateText(message), TextsNamed("Notification " + type));
            Assert.Null(Find(QuestionPopup));
        }

        // ---- job 5: screensaver ----

        [Fact]
        public void ScreensaverHidesTheVisibleCanvasesAndAKeyWakesIt()
        {
            RootController root = StartedRoot(30);
            CanvasGroup visible = AddCanvas(root, 1f);
            CanvasGroup faded = AddCanvas(root, 0.5f);
            Assert.Equal(30, root.SleepTrigger);

            EngineHost.RunFrames(29f);
            Assert.False(root.IsSleeping);
            EngineHost.RunFrames(2f);
            Assert.True(root.IsSleeping);
            Assert.Equal(0f, visible.alpha);
            Assert.Equal(0.5f, faded.alpha);
            Assert.NotNull(root.GetComponentInChildren<ScreenSaverComponent>());

            _updates.Publish(AppPackages.Application, "99.0.0", "Prod", new byte[] { 1 });
            EngineHost.PressKey(KeyCode.DownArrow);
            EngineHost.RunFrames(0.3f);
            Assert.False(root.IsSleeping);
            Assert.Equal(1f, visible.alpha);
            Assert.Equal(0.5f, faded.alpha);
            Assert.Null(root.GetComponentInChildren<ScreenSaverComponent>());

            // The update check ran again: its offer forbids the screensaver, so the counter stands still.
            Assert.NotNull(Find(ConfirmBox));
            EngineHost.RunFrames(40f);
            Assert.False(root.IsSleeping);
        }

        [Fact]
        public void TradeshowScreensaverStartsAfterSixtySeconds()
        {
            Configure(c => c.UseTradeshowScreenSaver = true);
            RootController root = StartedRoot(30);
            CanvasGroup visible = AddCanvas(root, 1f);
            Assert.Equal(60, root.SleepTrigger);

            EngineHost.RunFrames(59f);
            Assert.False(root.IsSleeping);
            EngineHost.RunFrames(2f);
            Assert.True(root.IsSleeping);
            Assert.Equal(0f, visible.alpha);
            Assert.NotNull(UnityEngine.Object.FindObjectOfType<TradeshowScreenSaverComponent>());

            EngineHost.PressKey(KeyCode.Return);
            EngineHost.RunFrames(0.3f);
            Assert.False(root.IsSleeping);
            Assert.Equal(1f, visible.alpha);
            Assert.Null(UnityEngine.Object.FindObjectOfType<TradeshowScreenSaverComponent>());
        }

        [Theory]
        [InlineData(true, false)]
        [InlineData(false, true)]
        [InlineData(false, false)]
        public void PauseClearsTheEncoderPropertiesAndResumeWakes(bool dolbyVision, bool amLogic)
        {
            TestWorld.Device.DolbyVision = dolbyVision;
            TestWorld.Device.AmLogic = amLogic;
            RootController root = StartedRoot(30);
            EngineHost.RunFrames(31f);
            Assert.True(root.IsSleeping);

            EngineHost.SendApplicationPause(true);
            Assert.Equal(dolbyVision || amLogic ? 2 : 0, TestWorld.Device.Commands.Count(c => c.StartsWith("setprop vendor.rtk.omx.ve1.")));
            if (dolbyVision || amLogic)
            {
                Assert.Equal("", TestWorld.Device.Properties["vendor.rtk.omx.ve1.in"]);
                Assert.Equal("", TestWorld.Device.Properties["vendor.rtk.omx.ve1.out"]);
            }
            SetField(root.GetComponent<ExternalScreenSaverManagerComponent>(), "_screenSaverTimer", 100);
            EngineHost.SendApplicationPause(false);
            EngineHost.RunFrame(0.1f);

            Assert.False(root.IsSleeping);
            Assert.Equal(100, root.SleepTrigger);
        }

        // ---- job 6: service update ----

        [Theory]
        [InlineData(null, "0.0.1", ValvatroBehaviourModeEnum.Integrator, true)]
        [InlineData("1.9.9", "2.0.0", ValvatroBehaviourModeEnum.Integrator, true)]
        [InlineData("2.0.0", "2.0.0", ValvatroBehaviourModeEnum.Integrator, false)]
        [InlineData("2.1", "2.0.9", ValvatroBehaviourModeEnum.Integrator, false)]
        [InlineData(null, "2.0.0", ValvatroBehaviourModeEnum.ReadOnly, false)]
        [InlineData(null, "2.0.0", ValvatroBehaviourModeEnum.Administrator, false)]
        public void ServiceUpdateIsOfferedWhenTheChannelIsNewer(string installed, string published, ValvatroBehaviourModeEnum behaviour, bool offered)
        {
            RootController root = StartedRoot();
            if (installed != null)
            {
                TestWorld.Device.InstalledPackages[AppPackages.Service] = installed;
            }
            _updates.Publish(AppPackages.Service, published, "Prod", new byte[] { 1 });
            ValvatroBusiness.Instance.CurrentBehaviour = behaviour;
            root.StartCoroutine(root.TestValvatroService());
            EngineHost.RunFrames(0.3f);

            Assert.Equal(offered, Find(ConfirmBox) != null);
        }

        [Fact]
        public void ServiceUpdateYesDownloadsTheDevVersionForAnAdministrator()
        {
            RootController root = StartedRoot();
            TestWorld.Device.InstalledPackages[AppPackages.Service] = "1.0.0";
            byte[] package = Encoding.UTF8.GetBytes(new string('p', 300000));
            _updates.Publish(AppPackages.Service, "2.0.0", "Prod", new byte[] { 1 });
            _updates.Publish(AppPackages.Service, "2.1.0", "Dev", package);
            _updates.Publish(AppPackages.Service, "2.0.5", "Dev", new byte[] { 2 });
            ValvatroBusiness.Instance.CurrentBehaviour = ValvatroBehaviourModeEnum.Administrator;
            int ticks = 0;
            root.StartCoroutine(Ticker(() => ticks++));
            root.StartCoroutine(root.TestValvatroService());
            EngineHost.RunFrames(0.3f);

            Click(Find(ConfirmBox), LocalizationComponent.TranslateText("Button.Yes"));
            int ticksAtYes = ticks;
            GameObject updater = Find("ContextualViews/PopupWindows/UpdaterView");
            Assert.NotNull(updater);
            string file = Path.Combine(_persistentPath, "Updates", AppPackages.Service + "-2.1.0.apk");
            // The download runs on its own thread: frames are given real time.
            Assert.True(EngineHost.RunUntil(() => { System.Threading.Thread.Sleep(5); return Texts(updater).Contains("2.1.0 - 100%"); }, 100f));

            Assert.Equal(package, File.ReadAllBytes(file));
            Assert.Equal(ticksAtYes, ticks);
        }

        // ---- job 7: remote helper ----

        [Theory]
        [InlineData("RemoteAmLogic", "RemoteAmLogic1", "RemoteAmLogic2")]
        [InlineData("", "RemoteDolbyVision1", "RemoteDolbyVision2")]
        [InlineData("RemoteUnknown", null, null)]
        public void RemoteHelperShowsTheTwoStepsOfTheRemote(string model, string step1, string step2)
        {
            RootController root = StartedRoot();
            TestWorld.Device.RemoteModel = model;
            root.StartCoroutine(root.ShowRemoteHelper());
            EngineHost.RunFrame(0.1f);

            GameObject wizard = Find("ContextualViews/Helpers/Wizard");
            Assert.Equal(step1 != null, wizard != null);
            if (wizard == null)
            {
                return;
            }
            Assert.Equal("Wizards/" + step1, wizard.GetComponentInChildren<Image>().sprite.name);
            Click(wizard, LocalizationComponent.TranslateText("Button.Next"));
            EngineHost.RunFrame(0.1f);
            Assert.Equal("Wizards/" + step2, wizard.GetComponentInChildren<Image>().sprite.name);
            Click(wizard, LocalizationComponent.TranslateText("Button.Next"));
            EngineHost.RunFrames(0.3f);
            Assert.Null(Find("ContextualViews/Helpers/Wizard"));
        }

        // ---- job 8: firmware, key sequences, player activity, screen, exit, queue ----

        [Theory]
        [InlineData("Renvetec 4K HDR", "Renvetec_OS 2.4", null)]
        [InlineData("Renvetec 4K HDR", "", BrowsingError.FirmwareNotFound)]
        [InlineData("Renvetec 4K HDR", "Vendor OS 1.0", BrowsingError.OldFirmware)]
        [InlineData("VP-4K", "", null)]
        public void FirmwareCheckReportsAMissingOrOldFirmware(string model, string displayName, BrowsingError? error)
        {
            RootController root = StartedRoot();
            TestWorld.Device.ModelName = model;
            TestWorld.Device.DisplayName = displayName;
            root.CheckFirmwareVersion();
            BrowsingErrorMessage.DisplayAllErrorMessages();

            string[] errors = TextsNamed("Notification Error");
            Assert.Equal(error == null ? new string[0] : new[] { LocalizationComponent.TranslateText("BrowsingError." + error) }, errors);
        }

        [Fact]
        public void HiddenKeySequencesTurnVerboseOnOnceAndApplyTheTvFallback()
        {
            RootController root = StartedRoot();
            string configuration = Path.Combine(_persistentPath, "directOutputConfiguration.xml");
            File.WriteAllText(configuration, "<DirectOutput><ForceResolutionValue>5</ForceResolutionValue></DirectOutput>");
            string previousPath = DirectOutputHelper.ConfigurationPath;
            DirectOutputHelper.ConfigurationPath = configuration;
            TestWorld.Device.TvSystem = 5;
            try
            {
                Type(KeyCode.F6, KeyCode.Alpha1, KeyCode.Alpha0, KeyCode.Alpha8);
                Assert.False(DirectOutputHelper.VerboseMode);
                Type(KeyCode.Alpha0);
                Assert.True(DirectOutputHelper.VerboseMode);
                Type(KeyCode.F6, KeyCode.Keypad1, KeyCode.Keypad0, KeyCode.Keypad8, KeyCode.Keypad0);
                Assert.Single(TextsNamed("Notification Warning"));

                Type(KeyCode.F6, KeyCode.Alpha1, KeyCode.Alpha2, KeyCode.Alpha5);
                Assert.Equal(5, TestWorld.Device.TvSystem);
                Type(KeyCode.F6, KeyCode.F6, KeyCode.Alpha1, KeyCode.Alpha2, KeyCode.Alpha3);
                Assert.Equal(0, TestWorld.Device.TvSystem);
                Assert.Equal("0", XDocument.Load(configuration).Root.Element("ForceResolutionValue").Value);
            }
            finally
            {
                DirectOutputHelper.ConfigurationPath = previousPath;
                DirectOutputHelper.VerboseMode = false;
            }
        }

        [Fact]
        public void PlayerActivityScreenModesExitAndQueue()
        {
            RootController root = StartedRoot();
            root.StartCoroutine(root.SimulateUserActivityOnPlayer());
            EngineHost.RunFrame(0.1f);
            Assert.Equal("127.0.0.1", ValvatroRemoteControlClient.Target);
            Assert.Equal(new[] { new KeyValuePair<string, int>("KEYCODE_UNKNOWN", 3) }, _player.Presses);

            root.ToggleFullscreen();
            Assert.False(Screen.fullScreen);
            root.SwitchFullScreenMode();
            Assert.True(Screen.fullScreen);
            root.SwitchFullScreenMode();
            Assert.False(Screen.fullScreen);

            var started = new List<int>();
            root.AddCoroutine(Record(started, 1));
            root.AddCoroutine(Record(started, 2));
            Assert.Empty(started);
            EngineHost.RunFrame(0.1f);
            Assert.Equal(new[] { 1, 2 }, started);

            root.ExitApp();
            Assert.True(EngineHost.QuitRequested);
        }

        // ---- helpers ----

        private static void Configure(Action<Assets.Scripts.Models.Configuration.ValvatroConfiguration> change)
        {
            change(ValvatroBusiness.Instance.Configuration);
            ValvatroBusiness.Instance.SaveConfiguration();
        }

        /// <summary>
        /// The scene's root object: RootController with what the scene holds beside it.
        /// </summary>
        private RootController BuildRoot(int screenSaverTimer)
        {
            Configure(c =>
            {
                c.CloudUrl = _cloud.Url;
                c.UpdateUrl = _updates.Url;
                c.GlobalAlertUrl = _alert.Url;
                c.RemoteControlPort = _server.Port;
            });
            var template = new GameObject("ValvatroController");
            template.SetActive(false);
            template.AddComponent<ValvatroController>().enabled = false;

            var go = new GameObject("Root");
            go.AddComponent<NotificatorComponent>();
            go.AddComponent<NoInternetWarnerComponent>();
            var keyListener = go.AddComponent<KeyListenerComponent>();
            SetField(go.AddComponent<ExternalScreenSaverManagerComponent>(), "_screenSaverTimer", screenSaverTimer);
            var root = go.AddComponent<RootController>();
            SetField(root, "_keyListener", keyListener);
            SetField(root, "_valvatroControllerPrefab", template);
            return root;
        }

        private RootController StartedRoot(int screenSaverTimer = -1)
        {
            RootController root = BuildRoot(screenSaverTimer);
            Assert.True(EngineHost.RunUntil(() => root.CurrentApplication != null && root.CurrentApplication.enabled, 5f));
            EngineHost.RunFrame(0.1f);
            return root;
        }

        private static void SetField(object target, string name, object value)
        {
            target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
        }

        private static CanvasGroup AddCanvas(RootController root, float alpha)
        {
            var go = new GameObject("Canvas");
            go.transform.SetParent(root.CurrentApplication.transform, false);
            go.AddComponent<Canvas>();
            CanvasGroup group = go.AddComponent<CanvasGroup>();
            group.alpha = alpha;
            return group;
        }

        private static GameObject Find(string name)
        {
            return EngineHost.AllGameObjects().LastOrDefault(g => g.name == name && g.activeInHierarchy);
        }

        private static IEnumerable<string> Texts(GameObject view)
        {
            return view.GetComponentsInChildren<Text>().Select(t => t.text);
        }

        private static string[] TextsNamed(string name)
        {
            return EngineHost.AllGameObjects().Where(g => g.name == name).Select(g => g.GetComponent<Text>().text).ToArray();
        }

        private static IEnumerable<string> Labels(GameObject view)
        {
            return view.GetComponentsInChildren<Button>().Select(b => b.GetComponentInChildren<Text>().text);
        }

        private static void Click(GameObject view, string label)
        {
            Assert.NotNull(view);
            Button button = view.GetComponentsInChildren<Button>().FirstOrDefault(b => b.GetComponentInChildren<Text>().text == label);
            Assert.True(button != null, "No button " + label + " in " + string.Join(", ", Labels(view)));
            button.onClick.Invoke();
        }

        private static void Type(params KeyCode[] keys)
        {
            foreach (KeyCode key in keys)
            {
                EngineHost.PressKey(key);
                EngineHost.RunFrame(0.1f);
            }
        }

        private static IEnumerator Ticker(Action tick)
        {
            while (true)
            {
                tick();
                yield return null;
            }
        }

        private static IEnumerator Record(List<int> started, int value)
        {
            started.Add(value);
            yield break;
        }
    }
}
