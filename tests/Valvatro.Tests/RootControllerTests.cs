/*
 * Checks RootController startup and its application-wide services: the language picker, licence
 * gate, global alert, support mail, screensaver, updates, remote helper, key sequences and exit.
 * The constructor clears the remote target and puts a CloudServer, an UpdateChannel and a
 * GlobalAlertFile on one LoopbackServer. It saves their URLs, the port and the culture into the
 * configuration before any root exists. BuildRoot assembles a root with its companion components
 * and injects private fields by reflection; StartedRoot also waits for the gate and its question
 * popup, then starts the application. Dispose restores the statics other tests depend on: the
 * direct-output path, verbose mode and the culture.
 */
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
        /// <summary>
        /// View names are compared with GameObject names, so these must match the object names.
        /// </summary>
        private const string Popups = "ContextualViews/PopupWindows/";
        private const string ConfirmBox = Popups + "OutlinedSimpleConfirmBox";
        private const string Question = Popups + "OutlinedSimpleFlexibleQuestionPopup";
        private const string Wizard = "ContextualViews/Helpers/Wizard";
        private const string Gate = "ContextualViews/Auth/CheckSecurity";

        private readonly string _path = TestWorld.Reset();
        private readonly string _directOutputPath = ConfigurationPath;
        private readonly LoopbackServer _server = new LoopbackServer();
        private readonly CloudServer _cloud;
        private readonly UpdateChannel _updates;
        private readonly GlobalAlertFile _alert;

        private static Device.DevicePlugin Player => TestWorld.Device;

        public RootControllerTests()
        {
            // Static and shared with other test classes, so a target left by a remote-play test is
            // cleared.
            ValvatroRemoteControlClient.Target = null;
            _cloud = new CloudServer(_server);
            _updates = new UpdateChannel(_server);
            _alert = new GlobalAlertFile(_server);
            // Saved at once, so the root reads these values when it loads the configuration.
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
            LanguageContext.Instance.Culture = new CultureInfo("en-US");
            _server.Dispose();
            Directory.Delete(_path, true);
        }

        [Fact]
        public void FirstStartAsksTheLanguageThenTheLicenceGateHoldsTheApplication()
        {
            Player.DolbyVision = true;
            // With no saved culture the first start shows the language picker.
            Configure(c => c.LastCultureUsed = null);
            Screen.fullScreen = false;
            var root = BuildRoot();
            RunFrame(0.1f);
            Assert.True(Screen.fullScreen);
            // Starting the root switches to full screen and sets the DPI to 240 with DolbyVision
            // on.
            Assert.Equal(240f, ScreenHelper.ScreenDpi);
            Assert.Equal("en-US", LanguageContext.Instance.Culture.Name);
            Click("Popup", Native("en-US"));
            Click(Question, "Yes");
            Assert.True(RunUntil(() => Find(Gate) != null, 5));
            // The chosen culture is written to the configuration file.
            Assert.Contains("\"en-US\"", SavedConfiguration());
            Assert.Equal(600, root.SleepTrigger);
            RunFrames(1f);
            // After a second the application is still disabled and the licence invalid: the gate
            // holds everything back.
            Assert.False(root.CurrentApplication.enabled || ValvatroBusiness.Instance.IsLicenceValid);
        }

        [Fact]
        public void LanguageChoiceNoReopensThePickerYesSavesTheCulture()
        {
            var root = StartedRoot();
            root.StartCoroutine(root.ShowLanguageSelect(true));
            RunFrame(0.1f);
            // Skip(1) drops the popup's first text, leaving the native names of the offered
            // cultures in order.
            Assert.Equal(new[] { Native("en-US"), Native("fr-FR") }, Texts(Find("Popup")).Skip(1));
            Click("Popup", Native("fr-FR"));
            Assert.Equal(new[] { "Confirm - Confirmation", "Are you sure to choose this language ?\nÊtes-vous sûr de choisir cette langue ?" }, Texts(Find(Question)).Take(2));
            // Answering No saves nothing and reopens the picker, so the same choice can be clicked
            // again.
            Click(Question, "No - Non");
            Assert.DoesNotContain("fr-FR", SavedConfiguration());
            Click("Popup", Native("fr-FR"));
            Click(Question, "Yes - Oui");
            Assert.Contains("\"fr-FR\"", SavedConfiguration());
            Assert.Equal("fr-FR", LanguageContext.Instance.Culture.Name);
            // Yes sets both the Language and the InterfaceLanguage settings.
            Assert.Equal(("fr-FR", "fr-FR"), (ValvatroBusiness.Instance.Settings.Language, ValvatroBusiness.Instance.Settings.InterfaceLanguage));
        }

        [Theory]
        [InlineData("#GlobalAlert7\nUp", 5, true, true)]
        [InlineData("#GlobalAlert7\nUp", 7, true, false)]
        [InlineData("#GlobalAlert7\nUp", 5, false, false)]
        [InlineData("#Alert9\nUp", 5, true, false)]
        [InlineData("", 5, true, false)]
        [InlineData(null, 5, true, false)]
        public void GlobalAlertShowsANewerAlertOnce(string file, int savedIndex, bool online, bool shown)
        {
            // Shown only when the file's header is "#GlobalAlert" with an index above the saved
            // one and the device is online; "#Alert9", an empty file or a missing one show
            // nothing.
            _alert.Text = file;
            Configure(c => c.LastGlobalAlertIndex = savedIndex);
            if (!online)
                Application.internetReachability = NetworkReachability.NotReachable;
            BuildRoot();
            RunFrames(1);
            var popup = Find(Popups + "GlobalAlertView");
            Assert.Equal(shown, popup != null);
            if (shown)
            {
                Assert.Contains(file, Texts(popup));
                // The alert comes before the gate, which appears only after Ok.
                Assert.Null(Find(Gate));
                Click(Popups + "GlobalAlertView", "Button.Ok");
            }
            Assert.True(RunUntil(() => Find(Gate) != null, 5));
            ValvatroBusiness.Reset();
            // Read again after ValvatroBusiness.Reset: the index from the header, 7, replaces the
            // saved one only when the alert was shown.
            Assert.Equal(shown ? 7 : savedIndex, ValvatroBusiness.Instance.Configuration.LastGlobalAlertIndex);
        }

        [Theory]
        [InlineData(true, "ContactSupport.Success")]
        [InlineData(false, "ContactSupport.Failed")]
        public void ContactSupportSendsTheMailAndNotifies(bool cloudUp, string message)
        {
            var root = StartedRoot();
            _cloud.Available = cloudUp;
            root.ContactSupport();
            RunFrame(0.1f);
            Click(Question, "Button.SendMail");
            // Real-time waiting lets the cloud request finish; the message appears as Information
            // on success and as Error on failure.
            Assert.True(RunInRealTime(() => TextsNamed(cloudUp ? "Notification Information" : "Notification Error").Contains(LocalizationComponent.TranslateText(message))));
            // Only a reachable cloud records one support message, carrying this device's id.
            Assert.Equal(cloudUp ? new[] { ValvatroBusiness.GetDeviceId() } : new string[0], _cloud.SupportMessages.Select(m => m.DeviceId));
        }

        [Theory]
        [InlineData(false, true)]
        [InlineData(true, false)]
        public void ScreensaverHidesTheVisibleCanvasesAndAKeyWakesIt(bool tradeshow, bool dolbyVision)
        {
            Player.DolbyVision = dolbyVision;
            Configure(c => c.UseTradeshowScreenSaver = tradeshow);
            // A 30-second timer; the tradeshow row expects sleep after 60 seconds instead,
            // matching the SleepTrigger of 60 asserted at the end.
            var root = StartedRoot(30);
            var bar = root.MenuBar.GetComponent<CanvasGroup>();
            // Sleeping flag, menu-bar alpha, then whether the normal and the tradeshow
            // screensavers exist under the root.
            float[] State() => new[] { root.IsSleeping ? 1 : 0, bar.alpha, root.GetComponentInChildren<ScreenSaverComponent>() != null ? 1 : 0, root.GetComponentInChildren<TradeshowScreenSaverComponent>() != null ? 1 : 0 };
            RunFrames(tradeshow ? 59 : 29);
            Assert.False(root.IsSleeping);
            RunFrames(2);
            // Sleeping hides the bar and shows exactly one of the two screensavers.
            Assert.Equal(new[] { 1, 0f, !tradeshow ? 1 : 0, tradeshow ? 1 : 0 }, State());
            // Published while asleep, so the key that wakes the root also leads to the update
            // confirm box.
            _updates.Publish(AppPackages.Application, "99.0.0", "Prod", new byte[] { 1 });
            PressKey(DownArrow);
            RunFrames(0.3f);
            Assert.Equal(new[] { 0, 1f, 0, 0 }, State());
            Assert.NotNull(Find(ConfirmBox));
            // With the update confirm box open, 70 more seconds pass without sleep.
            RunFrames(70);
            Assert.False(root.IsSleeping);
            SendApplicationPause(true);
            // On pause both vendor properties are set to an empty string with DolbyVision, and
            // left unset without it.
            Assert.All(new[] { "in", "out" }, p => Assert.Equal(dolbyVision ? "" : null, Player.Properties.GetValueOrDefault("vendor.rtk.omx.ve1." + p)));
            SetField(root.GetComponent<ExternalScreenSaverManagerComponent>(), "_screenSaverTimer", 100);
            SendApplicationPause(false);
            // A timer changed during the pause takes effect on resume, except in tradeshow mode,
            // which keeps 60.
            Assert.Equal(tradeshow ? 60 : 100, root.SleepTrigger);
        }

        [Theory]
        [InlineData(null, "0.0.1", Integrator, true)]
        [InlineData("2.1", "2.0.9", Integrator, false)]
        [InlineData(null, "2.0.0", ReadOnly, false)]
        [InlineData("1.0.0", "2.1.0", Administrator, true)]
        public void ServiceUpdateIsOfferedWhenTheChannelIsNewer(string installed, string published, ValvatroBehaviourModeEnum behaviour, bool offered)
        {
            var root = StartedRoot();
            if (installed != null)
                Player.InstalledPackages[AppPackages.Service] = installed;
            var package = Enumerable.Range(0, 300000).Select(i => (byte)i).ToArray();
            _updates.Publish(AppPackages.Service, published, behaviour == Administrator ? "Dev" : "Prod", package);
            ValvatroBusiness.Instance.CurrentBehaviour = behaviour;
            int ticks = 0;
            // Counts frames on the root's coroutines as a probe.
            root.StartCoroutine(Repeat(() => ticks++));
            root.StartCoroutine(root.TestValvatroService());
            RunFrames(0.3f);
            Assert.Equal(offered, Find(ConfirmBox) != null);
            if (offered)
            {
                Click(ConfirmBox, "Button.Yes");
                int ticksAtYes = ticks;
                Assert.True(RunInRealTime(() => Texts(Find(Popups + "UpdaterView")).Contains(published + " - 100%")));
                Assert.Equal(package, File.ReadAllBytes($"{_path}/Updates/{AppPackages.Service}-{published}.apk"));
                // The count stays where it was at the Yes click, so once the update starts the
                // root's coroutines no longer advance.
                Assert.Equal(ticksAtYes, ticks);
            }
        }

        [Theory]
        [InlineData("RemoteAmLogic", "RemoteAmLogic1", "RemoteAmLogic2")]
        [InlineData("", "RemoteDolbyVision1", "RemoteDolbyVision2")]
        [InlineData("RemoteUnknown")]
        public void RemoteHelperShowsTheTwoStepsOfTheRemote(string model, params string[] steps)
        {
            var root = StartedRoot();
            Player.RemoteModel = model;
            root.StartCoroutine(root.ShowRemoteHelper());
            RunFrame(0.1f);
            foreach (var step in steps)
            {
                // Each step is identified by the wizard image's sprite name; an unknown model
                // shows no wizard at all.
                Assert.Equal("Wizards/" + step, Find(Wizard).GetComponentInChildren<Image>().sprite.name);
                Click(Wizard, "Button.Next");
            }
            Assert.Null(Find(Wizard));
        }

        [Fact]
        public void PlayerActivityScreenModesQueueAndExit()
        {
            var remote = new RemoteControlApi(_server);
            var root = StartedRoot();
            root.StartCoroutine(root.SimulateUserActivityOnPlayer());
            RunFrame(0.1f);
            // Simulating activity sends one entry to the remote API: "KEYCODE_UNKNOWN" with 3.
            Assert.Equal(new[] { new KeyValuePair<string, int>("KEYCODE_UNKNOWN", 3) }, remote.Presses);
            root.ToggleFullscreen();
            Assert.False(Screen.fullScreen);
            root.SwitchFullScreenMode();
            Assert.True(Screen.fullScreen);
            var started = new List<int>();
            root.AddCoroutine(Repeat(() => started.Add(1), 1));
            root.AddCoroutine(Repeat(() => started.Add(2), 1));
            // Queued coroutines do not start at once; the next frame starts them in the order they
            // were added.
            Assert.Empty(started);
            RunFrame(0.1f);
            Assert.Equal(new[] { 1, 2 }, started);
            ConfigurationPath = Path.Combine(_path, "directOutput.xml");
            File.WriteAllText(ConfigurationPath, "<DirectOutput><ForceResolutionValue>5</ForceResolutionValue></DirectOutput>");
            Player.TvSystem = 5;
            Type(F6, Alpha1, Alpha0, Alpha8);
            // F6 followed by 1, 0, 8 is not yet enough; the fourth digit 0 turns verbose mode on.
            Assert.False(VerboseMode);
            Type(Alpha0);
            Assert.True(VerboseMode);
            Type(F6, Keypad1, Keypad0, Keypad8, Keypad0);
            // The same digits from the keypad produce one warning notification.
            Assert.Single(TextsNamed("Notification Warning"));
            Type(F6, F6, Alpha1, Alpha2, Alpha3);
            // F6, F6, 1, 2, 3 resets the TV system to 0 and writes 0 into the direct-output file.
            Assert.Equal(0, Player.TvSystem);
            Assert.Contains("<ForceResolutionValue>0</ForceResolutionValue>", File.ReadAllText(ConfigurationPath));
            root.ExitApp();
            Assert.True(QuitRequested);
        }

        /// <summary>
        /// Changes the singleton's configuration and saves it to disk straight away.
        /// </summary>
        private static void Configure(Action<ValvatroConfiguration> change)
        {
            change(ValvatroBusiness.Instance.Configuration);
            ValvatroBusiness.Instance.SaveConfiguration();
        }

        private static RootController BuildRoot(int screenSaverTimer = -1)
        {
            var template = new GameObject("ValvatroController");
            // Kept inactive, with its controller disabled, so the template itself never runs; the
            // root gets it as its prefab.
            template.SetActive(false);
            template.AddComponent<ValvatroController>().enabled = false;
            var go = new GameObject("Root");
            go.AddComponent<NotificatorComponent>();
            go.AddComponent<NoInternetWarnerComponent>();
            // The default -1 is written into the private timer field before the root starts.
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
            // The gate's welcome popup (after the cloud's answer) comes first, so that it is not the
            // current view afterwards.
            Assert.True(RunUntil(() => { System.Threading.Thread.Sleep(5); return Find(Gate) != null && Find(Question) != null; }, 5, 0.001f));
            root.StartApplication();
            // StartApplication does not enable the application at once, so frames run until it
            // does.
            Assert.True(RunUntil(() => root.CurrentApplication.enabled, 5));
            RunFrame(0.1f);
            return root;
        }

        /// <summary>
        /// Sleeps 5 ms before each check so the server threads progress between frames.
        /// </summary>
        private static bool RunInRealTime(Func<bool> condition) => RunUntil(() => { System.Threading.Thread.Sleep(5); return condition(); }, 100f);
        private string SavedConfiguration() => File.ReadAllText(Path.Combine(_path, ValvatroBusiness.ConfigurationFileName));
        /// <summary>
        /// Throws a NullReferenceException if the field name no longer exists on the runtime type.
        /// </summary>
        private static void SetField(object target, string name, object value) => target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
        private static string Native(string culture) => new CultureInfo(culture).NativeName;
        /// <summary>
        /// Takes the last active match in AllGameObjects when several views share a name.
        /// </summary>
        private static GameObject Find(string name) => AllGameObjects().LastOrDefault(g => g.name == name && g.activeInHierarchy);
        private static IEnumerable<string> Texts(GameObject view) => view.GetComponentsInChildren<Text>().Select(t => t.text);
        /// <summary>
        /// Includes inactive objects, and every match must carry a Text component.
        /// </summary>
        private static string[] TextsNamed(string name) => AllGameObjects().Where(g => g.name == name).Select(g => g.GetComponent<Text>().text).ToArray();

        private static void Click(string view, string label)
        {
            label = LocalizationComponent.TranslateText(label);
            // Only buttons under the found view are searched; 0.3 seconds of frames follow so the
            // click's effects settle.
            Find(view).GetComponentsInChildren<Button>().First(b => b.GetComponentInChildren<Text>().text == label).onClick.Invoke();
            RunFrames(0.3f);
        }

        private static void Type(params KeyCode[] keys)
        {
            foreach (var key in keys)
            {
                PressKey(key);
                // One frame per key, so each press is handled separately and in order.
                RunFrame(0.1f);
            }
        }

        /// <summary>
        /// Runs the action once per frame up to times; the default int.MaxValue is effectively
        /// endless.
        /// </summary>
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
