using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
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
        private const string Question = "ContextualViews/PopupWindows/OutlinedSimpleFlexibleQuestionPopup";

        private readonly string _path;
        private readonly LoopbackServer _server = new LoopbackServer();
        private readonly CloudServer _cloud;
        private readonly UpdateChannel _updates;
        private readonly GlobalAlertFile _alert;
        private readonly RemoteControlApi _player;

        public RootControllerTests()
        {
            _path = TestWorld.Reset();
            ValvatroRemoteControlClient.Target = null;
            BrowsingErrorMessage.ClearErrorMessages();
            _cloud = new CloudServer(_server);
            _updates = new UpdateChannel(_server);
            _alert = new GlobalAlertFile(_server);
            _player = new RemoteControlApi(_server);
            TestWorld.Device.WorksWithToken = false;
            Configure(c =>
            {
                c.LastCultureUsed = "en-US";
                c.CloudUrl = _cloud.Url;
                c.UpdateUrl = _updates.Url;
                c.GlobalAlertUrl = _alert.Url;
                c.RemoteControlPort = _server.Port;
            });
        }

        public void Dispose()
        {
            _server.Dispose();
            EngineHost.Reset();
            Directory.Delete(_path, true);
        }

        [Fact]
        public void Job1_FirstStartAsksTheLanguageThenStartsTheApplication()
        {
            TestWorld.Device.DolbyVision = true;
            Configure(c => c.LastCultureUsed = null);
            Screen.fullScreen = false;
            RootController root = BuildRoot(-1);
            EngineHost.RunFrame(0.1f);

            Assert.True(Screen.fullScreen);
            Assert.Equal(240f, ScreenHelper.ScreenDpi);
            Assert.Equal("en-US", LanguageContext.Instance.Culture.Name);
            Assert.Equal(new[] { Native("en-US"), Native("fr-FR") }, Labels(Find("Popup")));
            Click(Find("Popup"), Native("en-US"));
            EngineHost.RunFrames(0.3f);
            Click(Find(Question), "Yes");

            Assert.True(EngineHost.RunUntil(() => root.CurrentApplication.enabled, 5f));
            Assert.Contains("\"en-US\"", SavedConfiguration());
            Assert.Equal(600, root.SleepTrigger);
        }

        [Fact]
        public void Job1_TokenPlayerStartsBehindTheLicenceGate()
        {
            TestWorld.Device.WorksWithToken = true;
            RootController root = BuildRoot(-1);
            EngineHost.RunFrames(1f);

            Assert.NotNull(Find("ContextualViews/Auth/CheckSecurity"));
            Assert.False(root.CurrentApplication.enabled);
        }

        [Fact]
        public void Job2_LanguageChoiceNoReopensThePickerYesSavesTheCulture()
        {
            RootController root = StartedRoot();
            root.StartCoroutine(root.ShowLanguageSelect(true));
            EngineHost.RunFrame(0.1f);

            Click(Find("Popup"), Native("fr-FR"));
            EngineHost.RunFrames(0.3f);
            Assert.Equal(new[] { "Confirm - Confirmation", "Are you sure to choose this language ?\nÊtes-vous sûr de choisir cette langue ?" }, Texts(Find(Question)).Take(2));
            Click(Find(Question), "No - Non");
            EngineHost.RunFrames(0.3f);
            Assert.DoesNotContain("fr-FR", SavedConfiguration());

            Click(Find("Popup"), Native("fr-FR"));
            EngineHost.RunFrames(0.3f);
            Click(Find(Question), "Yes - Oui");
            EngineHost.RunFrames(0.3f);
            Assert.Null(Find("Popup"));
            Assert.Contains("\"fr-FR\"", SavedConfiguration());
            Assert.Equal("fr-FR", LanguageContext.Instance.Culture.Name);
        }

        [Theory]
        [InlineData("#GlobalAlert7\nServers down tonight", 5, true, true)]
        [InlineData("#GlobalAlert7\nServers down tonight", 7, true, false)]
        [InlineData("#GlobalAlert7\nServers down tonight", 5, false, false)]
        [InlineData("#GlobalAlertSeven\nServers down tonight", 5, true, false)]
        [InlineData("#Alert9\nServers down tonight", 5, true, false)]
        [InlineData("", 5, true, false)]
        [InlineData(null, 5, true, false)]
        public void Job3_GlobalAlertShowsANewerAlertOnce(string file, int savedIndex, bool online, bool shown)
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

        [Theory]
        [InlineData(true, "Information", "ContactSupport.Success")]
        [InlineData(false, "Error", "ContactSupport.Failed")]
        public void Job4_ContactSupportSendsTheMailAndNotifies(bool cloudUp, string type, string message)
        {
            RootController root = StartedRoot();
            _cloud.Available = cloudUp;
            root.ContactSupport();
            EngineHost.RunFrame(0.1f);
            Click(Find(Question), LocalizationComponent.TranslateText("Button.SendMail"));
            Assert.True(RunInRealTime(() => TextsNamed("Notification " + type).Contains(LocalizationComponent.TranslateText(message))));

            Assert.Equal(cloudUp ? new[] { ValvatroBusiness.GetDeviceId() } : new string[0], _cloud.SupportMessages.Select(m => m.DeviceId));
            Assert.Null(Find(Question));
        }

        [Fact]
        public void Job5_ScreensaverHidesTheVisibleCanvasesAndAKeyWakesIt()
        {
            RootController root = StartedRoot(30);
            CanvasGroup visible = AddCanvas(root, 1f);
            CanvasGroup faded = AddCanvas(root, 0.5f);
            EngineHost.RunFrames(29f);
            Assert.False(root.IsSleeping);
            EngineHost.RunFrames(2f);
            Assert.True(root.IsSleeping);
            Assert.Equal(new[] { 0f, 0.5f }, new[] { visible.alpha, faded.alpha });
            Assert.NotNull(root.GetComponentInChildren<ScreenSaverComponent>());

            _updates.Publish(AppPackages.Application, "99.0.0", "Prod", new byte[] { 1 });
            EngineHost.PressKey(KeyCode.DownArrow);
            EngineHost.RunFrames(0.3f);
            Assert.False(root.IsSleeping);
            Assert.Equal(new[] { 1f, 0.5f }, new[] { visible.alpha, faded.alpha });
            Assert.Null(root.GetComponentInChildren<ScreenSaverComponent>());

            // The wake ran the update check again; its offer forbids the screensaver.
            Assert.NotNull(Find(ConfirmBox));
            EngineHost.RunFrames(40f);
            Assert.False(root.IsSleeping);
        }

        [Fact]
        public void Job5_TradeshowScreensaverStartsAfterSixtySeconds()
        {
            Configure(c => c.UseTradeshowScreenSaver = true);
            RootController root = StartedRoot(30);
            CanvasGroup visible = AddCanvas(root, 1f);
            EngineHost.RunFrames(59f);
            Assert.False(root.IsSleeping);
            EngineHost.RunFrames(2f);
            Assert.True(root.IsSleeping);
            Assert.Equal(0f, visible.alpha);
            Assert.NotNull(UnityEngine.Object.FindObjectOfType<TradeshowScreenSaverComponent>());

            EngineHost.PressKey(KeyCode.Return);
            EngineHost.RunFrames(0.3f);
            Assert.Equal(1f, visible.alpha);
            Assert.Null(UnityEngine.Object.FindObjectOfType<TradeshowScreenSaverComponent>());
        }

        [Theory]
        [InlineData(true, false)]
        [InlineData(false, true)]
        [InlineData(false, false)]
        public void Job5_PauseClearsTheEncoderPropertiesAndResumeWakes(bool dolbyVision, bool amLogic)
        {
            TestWorld.Device.DolbyVision = dolbyVision;
            TestWorld.Device.AmLogic = amLogic;
            RootController root = StartedRoot(30);
            EngineHost.RunFrames(31f);
            Assert.True(root.IsSleeping);

            EngineHost.SendApplicationPause(true);
            string cleared = dolbyVision || amLogic ? "" : null;
            Assert.Equal(new[] { cleared, cleared }, new[] { "in", "out" }.Select(p => TestWorld.Device.Properties.GetValueOrDefault("vendor.rtk.omx.ve1." + p)));
            SetField(root.GetComponent<ExternalScreenSaverManagerComponent>(), "_screenSaverTimer", 100);
            EngineHost.SendApplicationPause(false);
            EngineHost.RunFrame(0.1f);
            Assert.False(root.IsSleeping);
            Assert.Equal(100, root.SleepTrigger);
        }

        [Theory]
        [InlineData(null, "0.0.1", ValvatroBehaviourModeEnum.Integrator, true)]
        [InlineData("1.9.9", "2.0.0", ValvatroBehaviourModeEnum.Integrator, true)]
        [InlineData("2.0.0", "2.0.0", ValvatroBehaviourModeEnum.Integrator, false)]
        [InlineData("2.1", "2.0.9", ValvatroBehaviourModeEnum.Integrator, false)]
        [InlineData(null, "2.0.0", ValvatroBehaviourModeEnum.ReadOnly, false)]
        [InlineData(null, "2.0.0", ValvatroBehaviourModeEnum.Administrator, false)]
        public void Job6_ServiceUpdateIsOfferedWhenTheChannelIsNewer(string installed, string published, ValvatroBehaviourModeEnum behaviour, bool offered)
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
        public void Job6_YesStopsTheOtherCoroutinesAndDownloadsTheDevVersionForAnAdministrator()
        {
            RootController root = StartedRoot();
            TestWorld.Device.InstalledPackages[AppPackages.Service] = "1.0.0";
            byte[] package = new byte[300000];
            new Random(3).NextBytes(package);
            _updates.Publish(AppPackages.Service, "9.0.0", "Prod", new byte[] { 1 });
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
            Assert.True(RunInRealTime(() => Texts(updater).Contains("2.1.0 - 100%")));
            Assert.Equal(package, File.ReadAllBytes(Path.Combine(_path, "Updates", AppPackages.Service + "-2.1.0.apk")));
            Assert.Equal(ticksAtYes, ticks);
        }

        [Theory]
        [InlineData("RemoteAmLogic", "RemoteAmLogic1", "RemoteAmLogic2")]
        [InlineData("", "RemoteDolbyVision1", "RemoteDolbyVision2")]
        [InlineData("RemoteUnknown", null, null)]
        public void Job7_RemoteHelperShowsTheTwoStepsOfTheRemote(string model, string step1, string step2)
        {
            RootController root = StartedRoot();
            TestWorld.Device.RemoteModel = model;
            root.StartCoroutine(root.ShowRemoteHelper());
            EngineHost.RunFrame(0.1f);

            GameObject wizard = Find("ContextualViews/Helpers/Wizard");
            Assert.Equal(step1 != null, wizard != null);
            foreach (string step in new[] { step1, step2 }.Where(s => s != null))
            {
                Assert.Equal("Wizards/" + step, wizard.GetComponentInChildren<Image>().sprite.name);
                Click(wizard, LocalizationComponent.TranslateText("Button.Next"));
                EngineHost.RunFrames(0.2f);
            }
            Assert.Null(Find("ContextualViews/Helpers/Wizard"));
        }

        [Theory]
        [InlineData("Renvetec 4K HDR", "Renvetec_OS 2.4", null)]
        [InlineData("Renvetec 4K HDR", "", BrowsingError.FirmwareNotFound)]
        [InlineData("Renvetec 4K HDR", "Vendor OS 1.0", BrowsingError.OldFirmware)]
        [InlineData("VP-4K", "", null)]
        public void Job8_FirmwareCheckReportsAMissingOrOldFirmware(string model, string displayName, BrowsingError? error)
        {
            RootController root = StartedRoot();
            TestWorld.Device.ModelName = model;
            TestWorld.Device.DisplayName = displayName;
            root.CheckFirmwareVersion();
            BrowsingErrorMessage.DisplayAllErrorMessages();

            string[] firmwareErrors = new[] { BrowsingError.FirmwareNotFound, BrowsingError.OldFirmware }.Select(e => LocalizationComponent.TranslateText("BrowsingError." + e)).ToArray();
            string[] expected = error == null ? new string[0] : new[] { LocalizationComponent.TranslateText("BrowsingError." + error) };
            Assert.Equal(expected, TextsNamed("Notification Error").Where(firmwareErrors.Contains));
        }

        [Fact]
        public void Job8_HiddenKeySequencesTurnVerboseOnOnceAndApplyTheTvFallback()
        {
            StartedRoot();
            string configuration = Path.Combine(_path, "directOutputConfiguration.xml");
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
        public void Job8_PlayerActivityScreenModesQueueAndExit()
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

        private static void Configure(Action<Assets.Scripts.Models.Configuration.ValvatroConfiguration> change)
        {
            change(ValvatroBusiness.Instance.Configuration);
            ValvatroBusiness.Instance.SaveConfiguration();
        }

        /// <summary>
        /// The scene's root object: RootController with what the scene holds beside it.
        /// </summary>
        private static RootController BuildRoot(int screenSaverTimer)
        {
            var template = new GameObject("ValvatroController");
            template.SetActive(false);
            template.AddComponent<ValvatroController>().enabled = false;
            var go = new GameObject("Root");
            go.AddComponent<NotificatorComponent>();
            go.AddComponent<NoInternetWarnerComponent>();
            SetField(go.AddComponent<ExternalScreenSaverManagerComponent>(), "_screenSaverTimer", screenSaverTimer);
            var keyListener = go.AddComponent<KeyListenerComponent>();
            var root = go.AddComponent<RootController>();
            SetField(root, "_keyListener", keyListener);
            SetField(root, "_valvatroControllerPrefab", template);
            return root;
        }

        private static RootController StartedRoot(int screenSaverTimer = -1)
        {
            RootController root = BuildRoot(screenSaverTimer);
            Assert.True(EngineHost.RunUntil(() => root.CurrentApplication != null && root.CurrentApplication.enabled, 5f));
            EngineHost.RunFrame(0.1f);
            return root;
        }

        /// <summary>
        /// Runs frames with real time between them, for the calls that run on their own threads.
        /// </summary>
        private static bool RunInRealTime(Func<bool> condition)
        {
            return EngineHost.RunUntil(() => { System.Threading.Thread.Sleep(5); return condition(); }, 100f);
        }

        private string SavedConfiguration()
        {
            return File.ReadAllText(Path.Combine(_path, ValvatroBusiness.ConfigurationFileName));
        }

        private static void SetField(object target, string name, object value)
        {
            target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
        }

        private static string Native(string culture)
        {
            return CultureInfo.CreateSpecificCulture(culture).NativeName;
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
            Button button = view.GetComponentsInChildren<Button>().FirstOrDefault(b => b.GetComponentInChildren<Text>().text == label);
            Assert.True(button != null, "No button " + label);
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
