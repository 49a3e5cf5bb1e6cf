using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Assets.Scripts.Business;
using Assets.Scripts.Components;
using Assets.Scripts.Components.ScreenSaver;
using Assets.Scripts.Components.StatusMessage;
using Assets.Scripts.Controllers;
using Assets.Scripts.Controllers.Applications;
using Assets.Scripts.Framework;
using Assets.Scripts.Helpers.BrowsingHelpers;
using Assets.Scripts.Helpers.ScreenHelpers;
using Assets.Scripts.Models.Configuration;
using Servers;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Assets.Scripts.Business.ValvatroBehaviourModeEnum;
using static Assets.Scripts.Helpers.ScreenHelpers.DirectOutputHelper;
using static UnityEngine.EngineHost;
using static UnityEngine.KeyCode;

namespace Valvatro.Tests
{
    public class RootControllerTests : IDisposable
    {
        private const string Popups = "ContextualViews/PopupWindows/";
        private const string ConfirmBox = Popups + "OutlinedSimpleConfirmBox";
        private const string Question = Popups + "OutlinedSimpleFlexibleQuestionPopup";

        private readonly string _path = TestWorld.Reset();
        private readonly string _directOutputPath = ConfigurationPath;
        private readonly LoopbackServer _server = new LoopbackServer();
        private readonly CloudServer _cloud;
        private readonly UpdateChannel _updates;
        private readonly GlobalAlertFile _alert;
        private readonly RemoteControlApi _remote;

        private static Device.DevicePlugin Player => TestWorld.Device;

        public RootControllerTests()
        {
            ValvatroRemoteControlClient.Target = null;
            BrowsingErrorMessage.ClearErrorMessages();
            _cloud = new CloudServer(_server);
            _updates = new UpdateChannel(_server);
            _alert = new GlobalAlertFile(_server);
            _remote = new RemoteControlApi(_server);
            Player.WorksWithToken = false;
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
            ConfigurationPath = _directOutputPath;
            VerboseMode = false;
            _server.Dispose();
            EngineHost.Reset();
            Directory.Delete(_path, true);
        }

        [Fact]
        public void Job1_FirstStartAsksTheLanguageThenStartsTheApplication()
        {
            Player.DolbyVision = true;
            Configure(c => c.LastCultureUsed = null);
            Screen.fullScreen = false;
            var root = BuildRoot();
            RunFrame(0.1f);
            Assert.True(Screen.fullScreen);
            Assert.Equal(240f, ScreenHelper.ScreenDpi);
            Assert.Equal("en-US", LanguageContext.Instance.Culture.Name);
            Assert.Equal(new[] { Native("en-US"), Native("fr-FR") }, Find("Popup").GetComponentsInChildren<Button>().Select(b => b.GetComponentInChildren<Text>().text));
            Click("Popup", Native("en-US"));
            Click(Question, "Yes");
            Assert.True(RunUntil(() => root.CurrentApplication.enabled, 5f));
            Assert.Contains("\"en-US\"", SavedConfiguration());
            Assert.Equal(600, root.SleepTrigger);
        }

        [Fact]
        public void Job2_LanguageChoiceNoReopensThePickerYesSavesTheCulture()
        {
            var root = StartedRoot();
            root.StartCoroutine(root.ShowLanguageSelect(true));
            RunFrame(0.1f);
            Click("Popup", Native("fr-FR"));
            Assert.Equal(new[] { "Confirm - Confirmation", "Are you sure to choose this language ?\nÊtes-vous sûr de choisir cette langue ?" }, Texts(Find(Question)).Take(2));
            Click(Question, "No - Non");
            Assert.DoesNotContain("fr-FR", SavedConfiguration());
            Click("Popup", Native("fr-FR"));
            Click(Question, "Yes - Oui");
            Assert.Null(Find("Popup"));
            Assert.Contains("\"fr-FR\"", SavedConfiguration());
            Assert.Equal("fr-FR", LanguageContext.Instance.Culture.Name);
        }

        [Theory]
        [InlineData("#GlobalAlert7\nDown", 5, true, true)]
        [InlineData("#GlobalAlert7\nDown", 7, true, false)]
        [InlineData("#GlobalAlert7\nDown", 5, false, false)]
        [InlineData("#GlobalAlertSeven\nDown", 5, true, false)]
        [InlineData("#Alert9\nDown", 5, true, false)]
        [InlineData("", 5, true, false)]
        [InlineData(null, 5, true, false)]
        public void Job3_GlobalAlertShowsANewerAlertOnce(string file, int savedIndex, bool online, bool shown)
        {
            _alert.Text = file;
            Configure(c => c.LastGlobalAlertIndex = savedIndex);
            Application.internetReachability = online ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;
            var root = BuildRoot();
            RunFrames(1f);
            GameObject popup = Find(Popups + "GlobalAlertView");
            Assert.Equal(shown, popup != null);
            if (shown)
            {
                Assert.Contains(file, Texts(popup));
                Assert.False(root.CurrentApplication.enabled);
                Click(Popups + "GlobalAlertView", "Button.Ok");
            }
            Assert.True(RunUntil(() => root.CurrentApplication.enabled, 5f));
            ValvatroBusiness.Reset();
            Assert.Equal(shown ? 7 : savedIndex, ValvatroBusiness.Instance.Configuration.LastGlobalAlertIndex);
        }

        [Theory]
        [InlineData(true, "Information", "ContactSupport.Success")]
        [InlineData(false, "Error", "ContactSupport.Failed")]
        public void Job4_ContactSupportSendsTheMailAndNotifies(bool cloudUp, string type, string message)
        {
            var root = StartedRoot();
            _cloud.Available = cloudUp;
            root.ContactSupport();
            RunFrame(0.1f);
            Click(Question, "Button.SendMail");
            Assert.True(RunInRealTime(() => TextsNamed("Notification " + type).Contains(Translate(message))));
            Assert.Equal(cloudUp ? new[] { ValvatroBusiness.GetDeviceId() } : new string[0], _cloud.SupportMessages.Select(m => m.DeviceId));
            Assert.Null(Find(Question));
        }

        [Theory]
        [InlineData(false, 30)]
        [InlineData(true, 60)]
        public void Job5_ScreensaverHidesTheVisibleCanvasesAndAKeyWakesIt(bool tradeshow, int trigger)
        {
            Configure(c => c.UseTradeshowScreenSaver = tradeshow);
            var root = StartedRoot(30);
            var visible = AddCanvas(root, 1f);
            var faded = AddCanvas(root, 0.5f);
            RunFrames(trigger - 1);
            Assert.False(root.IsSleeping);
            RunFrames(2f);
            Assert.True(root.IsSleeping);
            Assert.Equal(new[] { 0f, 0.5f, !tradeshow ? 1 : 0, tradeshow ? 1 : 0 }, Screensavers(root, visible, faded));
            _updates.Publish(AppPackages.Application, "99.0.0", "Prod", new byte[] { 1 });
            PressKey(DownArrow);
            RunFrames(0.3f);
            Assert.False(root.IsSleeping);
            Assert.Equal(new[] { 1f, 0.5f, 0, 0 }, Screensavers(root, visible, faded));
            Assert.NotNull(Find(ConfirmBox));
            RunFrames(trigger + 10);
            Assert.False(root.IsSleeping);
        }

        [Theory]
        [InlineData(true, false)]
        [InlineData(false, true)]
        [InlineData(false, false)]
        public void Job5_PauseClearsTheEncoderPropertiesAndResumeWakes(bool dolbyVision, bool amLogic)
        {
            Player.DolbyVision = dolbyVision;
            Player.AmLogic = amLogic;
            var root = StartedRoot(30);
            RunFrames(31f);
            Assert.True(root.IsSleeping);
            SendApplicationPause(true);
            Assert.All(new[] { "in", "out" }, p => Assert.Equal(dolbyVision || amLogic ? "" : null, Player.Properties.GetValueOrDefault("vendor.rtk.omx.ve1." + p)));
            SetField(root.GetComponent<ExternalScreenSaverManagerComponent>(), "_screenSaverTimer", 100);
            SendApplicationPause(false);
            RunFrame(0.1f);
            Assert.False(root.IsSleeping);
            Assert.Equal(100, root.SleepTrigger);
        }

        [Theory]
        [InlineData(null, "0.0.1", Integrator, true)]
        [InlineData("1.9.9", "2.0.0", Integrator, true)]
        [InlineData("2.0.0", "2.0.0", Integrator, false)]
        [InlineData("2.1", "2.0.9", Integrator, false)]
        [InlineData(null, "2.0.0", ReadOnly, false)]
        [InlineData(null, "2.0.0", Administrator, false)]
        public void Job6_ServiceUpdateIsOfferedWhenTheChannelIsNewer(string installed, string published, ValvatroBehaviourModeEnum behaviour, bool offered)
        {
            var root = StartedRoot();
            if (installed != null)
                Player.InstalledPackages[AppPackages.Service] = installed;
            _updates.Publish(AppPackages.Service, published, "Prod", new byte[] { 1 });
            ValvatroBusiness.Instance.CurrentBehaviour = behaviour;
            root.StartCoroutine(root.TestValvatroService());
            RunFrames(0.3f);
            Assert.Equal(offered, Find(ConfirmBox) != null);
        }

        [Fact]
        public void Job6_YesStopsTheOtherCoroutinesAndDownloadsTheDevVersionForAnAdministrator()
        {
            var root = StartedRoot();
            Player.InstalledPackages[AppPackages.Service] = "1.0.0";
            byte[] package = new byte[300000];
            new Random(3).NextBytes(package);
            _updates.Publish(AppPackages.Service, "9.0.0", "Prod", new byte[] { 1 });
            _updates.Publish(AppPackages.Service, "2.1.0", "Dev", package);
            _updates.Publish(AppPackages.Service, "2.0.5", "Dev", new byte[] { 2 });
            ValvatroBusiness.Instance.CurrentBehaviour = Administrator;
            int ticks = 0;
            root.StartCoroutine(Repeat(() => ticks++));
            root.StartCoroutine(root.TestValvatroService());
            RunFrames(0.3f);
            Click(ConfirmBox, "Button.Yes");
            int ticksAtYes = ticks;
            GameObject updater = Find(Popups + "UpdaterView");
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
            var root = StartedRoot();
            Player.RemoteModel = model;
            root.StartCoroutine(root.ShowRemoteHelper());
            RunFrame(0.1f);
            GameObject wizard = Find("ContextualViews/Helpers/Wizard");
            Assert.Equal(step1 != null, wizard != null);
            foreach (string step in new[] { step1, step2 }.Where(s => s != null))
            {
                Assert.Equal("Wizards/" + step, wizard.GetComponentInChildren<Image>().sprite.name);
                Click("ContextualViews/Helpers/Wizard", "Button.Next");
            }
            Assert.Null(Find("ContextualViews/Helpers/Wizard"));
        }

        [Fact]
        public void Job8_HiddenKeySequencesTurnVerboseOnOnceAndApplyTheTvFallback()
        {
            StartedRoot();
            ConfigurationPath = Path.Combine(_path, "directOutputConfiguration.xml");
            File.WriteAllText(ConfigurationPath, "<DirectOutput><ForceResolutionValue>5</ForceResolutionValue></DirectOutput>");
            Player.TvSystem = 5;
            Type(F6, Alpha1, Alpha0, Alpha8);
            Assert.False(VerboseMode);
            Type(Alpha0);
            Assert.True(VerboseMode);
            Type(F6, Keypad1, Keypad0, Keypad8, Keypad0);
            Assert.Single(TextsNamed("Notification Warning"));
            Type(F6, Alpha1, Alpha2, Alpha5);
            Assert.Equal(5, Player.TvSystem);
            Type(F6, F6, Alpha1, Alpha2, Alpha3);
            Assert.Equal(0, Player.TvSystem);
            Assert.Contains("<ForceResolutionValue>0</ForceResolutionValue>", File.ReadAllText(ConfigurationPath));
        }

        [Fact]
        public void Job8_PlayerActivityScreenModesQueueAndExit()
        {
            var root = StartedRoot();
            root.StartCoroutine(root.SimulateUserActivityOnPlayer());
            RunFrame(0.1f);
            Assert.Equal("127.0.0.1", ValvatroRemoteControlClient.Target);
            Assert.Equal(new[] { new KeyValuePair<string, int>("KEYCODE_UNKNOWN", 3) }, _remote.Presses);
            root.ToggleFullscreen();
            Assert.False(Screen.fullScreen);
            root.SwitchFullScreenMode();
            Assert.True(Screen.fullScreen);
            var started = new List<int>();
            root.AddCoroutine(Repeat(() => started.Add(1), 1));
            root.AddCoroutine(Repeat(() => started.Add(2), 1));
            Assert.Empty(started);
            RunFrame(0.1f);
            Assert.Equal(new[] { 1, 2 }, started);
            root.ExitApp();
            Assert.True(QuitRequested);
        }

        private static void Configure(Action<ValvatroConfiguration> change)
        {
            change(ValvatroBusiness.Instance.Configuration);
            ValvatroBusiness.Instance.SaveConfiguration();
        }

        private static RootController BuildRoot(int screenSaverTimer = -1)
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
            var root = BuildRoot(screenSaverTimer);
            Assert.True(RunUntil(() => root.CurrentApplication != null && root.CurrentApplication.enabled, 5f));
            RunFrame(0.1f);
            return root;
        }

        private static bool RunInRealTime(Func<bool> condition) => RunUntil(() => { System.Threading.Thread.Sleep(5); return condition(); }, 100f);

        private string SavedConfiguration() => File.ReadAllText(Path.Combine(_path, ValvatroBusiness.ConfigurationFileName));

        private static void SetField(object target, string name, object value) => target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);

        private static string Translate(string key) => LocalizationComponent.TranslateText(key);

        private static string Native(string culture) => CultureInfo.CreateSpecificCulture(culture).NativeName;

        private static CanvasGroup AddCanvas(RootController root, float alpha)
        {
            var group = new GameObject("Canvas").AddComponent<Canvas>().gameObject.AddComponent<CanvasGroup>();
            group.transform.SetParent(root.CurrentApplication.transform, false);
            group.alpha = alpha;
            return group;
        }

        private static float[] Screensavers(RootController root, CanvasGroup visible, CanvasGroup faded)
        {
            return new[] { visible.alpha, faded.alpha, root.GetComponentInChildren<ScreenSaverComponent>() != null ? 1 : 0, UnityEngine.Object.FindObjectOfType<TradeshowScreenSaverComponent>() != null ? 1 : 0 };
        }

        private static GameObject Find(string name) => AllGameObjects().LastOrDefault(g => g.name == name && g.activeInHierarchy);

        private static IEnumerable<string> Texts(GameObject view) => view.GetComponentsInChildren<Text>().Select(t => t.text);

        private static string[] TextsNamed(string name) => AllGameObjects().Where(g => g.name == name).Select(g => g.GetComponent<Text>().text).ToArray();

        private static void Click(string view, string label)
        {
            label = Translate(label);
            Button button = Find(view).GetComponentsInChildren<Button>().FirstOrDefault(b => b.GetComponentInChildren<Text>().text == label);
            Assert.True(button != null, "No button " + label);
            button.onClick.Invoke();
            RunFrames(0.3f);
        }

        private static void Type(params KeyCode[] keys)
        {
            foreach (KeyCode key in keys)
            {
                PressKey(key);
                RunFrame(0.1f);
            }
        }

        private static IEnumerator Repeat(Action action, int times = int.MaxValue)
        {
            for (int i = 0; i < times; i++)
            {
                action();
                yield return null;
            }
        }
    }
}
