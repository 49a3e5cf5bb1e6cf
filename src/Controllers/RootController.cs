/*
 * Controls the app's startup, sleep screens, language choice and update prompts. Start runs once
 * to set screen density, build the main application controller, pick a culture, show the global
 * alert and optional licence check, then start the application. Once ready, each Update starts any
 * queued coroutines and tracks idle time, and moves _sleepState through FallingAsleep,
 * NearlySleeping, Sleeping, Awaking, NearlyAwake and Awake, showing or removing a screen saver as
 * it goes. StartApplicationCoroutine and InstanciateUpdateController share one component:
 * StopAllCoroutines in the update path ends the start sequence and every other coroutine on this
 * object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Assets.Scripts.Business;
using Assets.Scripts.Business.Pictures;
using Assets.Scripts.Components;
using Assets.Scripts.Components.ArtworkBar;
using Assets.Scripts.Components.GlobalSearch;
using Assets.Scripts.Components.NavigationHelpers;
using Assets.Scripts.Components.Popups;
using Assets.Scripts.Components.Re;
using Assets.Scripts.Components.ScreenSaver;
using Assets.Scripts.Components.Security;
using Assets.Scripts.Components.Service;
using Assets.Scripts.Components.StatusMessage;
using Assets.Scripts.Components.Update;
using Assets.Scripts.Components.VideoScreenHelper;
using Assets.Scripts.Components.VideoScreenHelper.VideoTool;
using Assets.Scripts.Controllers.Applications;
using Assets.Scripts.Controllers.Downloads;
using Assets.Scripts.Controllers.ToolTips;
using Assets.Scripts.Framework;
using Assets.Scripts.Helpers;
using Assets.Scripts.Helpers.BrowsingHelpers;
using Assets.Scripts.Helpers.DeviceHelpers;
using Assets.Scripts.Helpers.ScreenHelpers;
using Assets.Scripts.Helpers.UpdateHelpers;
using Assets.Scripts.Helpers.VideoScreenHelper;
using Assets.Scripts.Models.Backup;
using Assets.Scripts.Models.Configuration;
using Assets.Scripts.Models.Popups;
using Assets.Scripts.UI;
using Valvatro.Api.Common;
using Valvatro.Api.Common.Filters;
using Valvatro.Api.Common.Requests;
using Valvatro.Api.Common.Results;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace Assets.Scripts.Controllers
{
    public class RootController : MonoBehaviour
    {
        /// <summary>
        /// Idle time in seconds before the tradeshow screen saver starts. SleepTrigger returns it
        /// in place of the configurable trigger.
        /// </summary>
        private const int TradeShowSleepTrigger = 60;
        public EventSystem EventSystem;

        [SerializeField]
        private KeyListenerComponent _keyListener;

        public Camera MainCamera;
        public GameObject SpriteBackgroundContainer;
        private bool _wasNotFullscreen;
        private bool _isReady;

        [SerializeField]
        private GameObject _valvatroControllerPrefab;

        private UnityEvent _onSwitchFullScreenMode;

        private Resolution? _currentResolution;
        private ScreenSaverComponent _screenSaver;
        /// <summary>
        /// Canvas groups that were fully opaque when the screen saver appeared. They were set to
        /// alpha 0 and are set back to 1 on wake-up.
        /// </summary>
        private List<CanvasGroup> _canvasToShowAfterSleep;
        /// <summary>
        /// Created lazily by AddCoroutine and drained on the next Update that runs after the
        /// controller is ready.
        /// </summary>
        private Queue<IEnumerator> _coroutineQueue;
        /// <summary>
        /// Seconds of input-free time, summed from Time.deltaTime in CheckActivity and reset by a
        /// key press or when the app resumes.
        /// </summary>
        private float _inactivityTime;
        private int _fastRateIndex;
        private DateTime _lastCheckInternet;
        private TradeshowScreenSaverComponent _tradeshowPage;
        public ExternalScreenSaverManagerComponent ExternalScreenSaverManagerComponent;
        private double? _lastAnimatedBackgroundRequest;
        private bool _showAnimatedBackground;

        public static RootController Instance { get; private set; }

        public StandaloneInputModule StandaloneInputModule { get; set; }

        public KeyListenerComponent KeyListener { get { return _keyListener; } }

        /// <summary>
        /// Idle seconds that trigger sleep: 60 in tradeshow mode, otherwise _sleeptrigger. That
        /// field starts at 600 seconds (ten minutes) and is replaced by the external screen saver
        /// timer whenever that timer is not -1.
        /// </summary>
        public int SleepTrigger
        {
            get
            {
                if (ValvatroBusiness.Instance.Configuration.UseTradeshowScreenSaver)
                {
                    return TradeShowSleepTrigger;
                }

                return _sleeptrigger;
            }
        }

        /// <summary>
        /// Created on first read, so subscribers can add listeners without a null check.
        /// </summary>
        public UnityEvent OnSwitchFullScreenMode
        {
            get { return _onSwitchFullScreenMode ?? (_onSwitchFullScreenMode = new UnityEvent()); }
            set { _onSwitchFullScreenMode = value; }
        }

        public AbstractContextualBarComponent MenuBar { get; set; }

        /// <summary>
        /// Correspond simplement à la vue active actuelle
        /// </summary>
        public AbstractApplicationController CurrentApplication { get; set; }

        public RipAudioCodecNasHelper RipAudioCodecHelper { get; private set; }

        public event Action OnRefreshOverscan;

        /// <summary>
        /// Read on every frame by CheckActivity. While it is true, idle time neither grows nor
        /// resets, and key presses do not wake a sleeping screen.
        /// </summary>
        public bool ForbidScreenSaver
        {
            get
            {
                return NavigationController.Instance.IsCurrentViewForbidsScreenSaver();
            }
        }

        /// <summary>
        /// The screen saver state machine. The Nearly* values mark a transition in progress, so the
        /// Falling/Awaking checks do not start it a second time while a prefab is loading.
        /// </summary>
        private SleepState _sleepState = SleepState.Awake;
        private bool _isUnloadingResources;
        private bool _appPreviouslyInFullscreen = true;

        /// <summary>
        /// Sets the static Instance before any Start runs, so other components can reach this
        /// controller from their own Start.
        /// </summary>
        void Awake()
        {
            Instance = this;
            LanguageLoader.LoadRessource();
        }

        IEnumerator Start()
        {
            Screen.fullScreen = true;

            InstanciateValvatroController();

            var bridge = new ValvatroPluginFirmwareBridge();

            // These two player kinds get a fixed density of 240 in place of the value Unity
            // reports.
            if (bridge.IsPlayerDolbyVision() || bridge.IsPlayerAmLogic())
            {
                ScreenHelper.ScreenDpi = 240;
            }
            else
            {
                ScreenHelper.ScreenDpi = Screen.dpi;
            }

            // Update returns early until the end of this sequence, so no idle tracking, sleep
            // screen or queued coroutine runs during setup.
            _isReady = false;

            InstanciateManagers();
            ClearDownloadCache();
            // Each wake from Sleeping through a key press runs an update check (see
            // CheckActivity).
            OnEndSleepEvent = () =>
            {
                StartCoroutine(UpdateHelper.Instance.CheckUpdateCoroutine());
            };
            
            RipAudioCodecHelper = new RipAudioCodecNasHelper();

            DirectOutputHelper.VerboseMode = false;
            var verboseModeSequence = gameObject.AddComponent<KceeHelper>();
            // Entering this key sequence switches DirectOutput verbose mode on and shows a
            // warning. Entering it again while the mode is on does nothing.
            verboseModeSequence.keycodes = new Business.InputEnum[] { Business.InputEnum.key_F6, Business.InputEnum.key_1, Business.InputEnum.key_0, Business.InputEnum.key_8, Business.InputEnum.key_0 };
            verboseModeSequence.onKc = new UnityEvent();
            verboseModeSequence.onKc.AddListener(() =>
            {
                if (DirectOutputHelper.VerboseMode != true)
                {
                    DirectOutputHelper.VerboseMode = true;
                    NotificatorComponent.Instance.Show(string.Format("DirectOutput Verbose mode {0}", DirectOutputHelper.VerboseMode ? "activated" : "deactivated"), NotificationType.Warning);
                }
            });

            // This second key sequence calls the TV system fallback on DirectOutputHelper.
            var tvSystemFallbackSequence = gameObject.AddComponent<KceeHelper>();
            tvSystemFallbackSequence.keycodes = new Business.InputEnum[] { Business.InputEnum.key_F6, Business.InputEnum.key_1, Business.InputEnum.key_2, Business.InputEnum.key_3 };
            tvSystemFallbackSequence.onKc = new UnityEvent();
            tvSystemFallbackSequence.onKc.AddListener(() =>
            {
                DirectOutputHelper.SetTVSystemEmergencyFallback();
            });

            gameObject.AddComponent<ValvatroService>();
            gameObject.AddComponent<TooltipController>();

            _canvasToShowAfterSleep = new List<CanvasGroup>();
            ExternalScreenSaverManagerComponent = gameObject.GetComponent<ExternalScreenSaverManagerComponent>();
            
            DeviceHelper.Instance.SetScreenAutoRotate();
            Debug.IsDebugBuild = false;

            // Sets the language context to en-US when no culture has been saved. CheckFirstStart
            // then asks the user for a language.
            if (string.IsNullOrEmpty(ValvatroBusiness.Instance.Configuration.LastCultureUsed))
            {
                LanguageContext.Instance.Culture = CultureInfo.CreateSpecificCulture("en-US");
            }
            else
            {
                LanguageContext.Instance.Culture = CultureInfo.CreateSpecificCulture(ValvatroBusiness.Instance.Configuration.LastCultureUsed);
            }

            // Check if it's first start
            yield return CheckFirstStart();

            // A timer of -1 keeps the current _sleeptrigger.
            int timer = ExternalScreenSaverManagerComponent.GetScreenSaverTimer();
            if (timer != -1)
            {
                _sleeptrigger = timer;
            }

            if (NoInternetWarnerComponent.Instance.IsInternetActive)
            {
                yield return CheckGlobalAlertMessage();
            }

            // On token players, the application starts only from the licence popup's
            // OnValidLicence callback. If the popup fails to load, the coroutine ends here,
            // _isReady stays false, and Update keeps returning early.
            if (bridge.IsPlayerWorksWithToken())
            {
                CheckSecurityComponent auth = null;
                yield return Prefabs.Instance.InstanciatePopupComponentWithGrid("ContextualViews/Auth/CheckSecurity", (CheckSecurityComponent result) => auth = result);
                if (auth == null)
                {
                    yield break;
                }
                auth.OnValidLicence = StartApplication;
            }
            else
            {
                StartApplication();
            }

            // Set once the application start has been requested. The token path reaches this line
            // as soon as the popup is set up, before the licence is validated.
            _isReady = true;
        }

        /// <summary>
        /// Fetches a text file whose first line must be "#GlobalAlert" followed by an integer
        /// index. The alert popup appears only when that index is greater than the stored
        /// LastGlobalAlertIndex. For example, "#GlobalAlert12" with a stored index of 11 shows the
        /// popup, and one of 12 skips it.
        /// </summary>
        private IEnumerator CheckGlobalAlertMessage()
        {
            // Waits one frame before the blocking download.
            yield return null;

            string response = null;
            string url = ValvatroBusiness.Instance.Configuration.GlobalAlertUrl;
            try
            {
                byte[] data = new WebRequestHelper().GetData(
                    url,
                    null,
                    null,
                    30000,
                    null,
                    null);

                // Any exception from the request or the decoding, including GetString on a null
                // array, is logged and leaves response null.
                response = Encoding.GetEncoding("UTF-8").GetString(data);
            }
            catch (Exception ex)
            {
                Debug.LogError($"Failed to retrieve CloudStatus from {url}. Exception : {ex.Message}");
            }

            if (response == null)
            {
                yield break;
            }

            if (string.IsNullOrWhiteSpace(response))
            {
                yield break;
            }

            const string statusFirstLine = "#GlobalAlert";
            // Only the first line is checked. The full response text goes to the popup.
            var firstLine = response.Split('\n').First();
            if (!firstLine.StartsWith(statusFirstLine))
            {
                yield break;
            }

            // The text after the prefix becomes the index. int.TryParse accepts surrounding white
            // space, so a trailing '\r' from CRLF line endings still parses.
            var value = firstLine.Substring(statusFirstLine.Length);
            if (string.IsNullOrWhiteSpace(value))
            {
                yield break;
            }

            if (!int.TryParse(value, out var alertIndex) || alertIndex <= ValvatroBusiness.Instance.Configuration.LastGlobalAlertIndex)
            {
                yield break;
            }
            
            GlobalAlertComponent warninComp = null;
            yield return Prefabs.Instance.InstanciatePopupComponentWithGrid(
                "ContextualViews/PopupWindows/GlobalAlertView",
                (GlobalAlertComponent result) => warninComp = result);
            if (warninComp == null)
            {
                yield break;
            }
            
            // Receives the full response and the new index. The popup then handles the content and
            // closes itself.
            warninComp.Prepare(response, alertIndex);
            
            yield return warninComp.WaitForClose();
        }

        public void ContactSupport()
        {
            StartCoroutine(ContactSupportCoroutine());
        }

        /// <summary>
        /// Asks for confirmation first. Only the send-mail button starts ContactSupportProcess, and
        /// the return button is the default choice.
        /// </summary>
        private IEnumerator ContactSupportCoroutine()
        {
            SimpleFlexibleQuestionPopupComponent confirmPop = null;
            yield return Prefabs.Instance.InstanciatePopupComponentWithGrid(
                "ContextualViews/PopupWindows/OutlinedSimpleFlexibleQuestionPopup",
                (SimpleFlexibleQuestionPopupComponent result) => confirmPop = result);
            if (confirmPop == null)
            {
                yield break;
            }

            var buttonList = new[]{
                new SimpleFlexibleQuestionButtonModel
                {
                    AnswerValue = "Button.SendMail",
                    OnSelected = () => StartCoroutine(ContactSupportProcess())
                },
                new SimpleFlexibleQuestionButtonModel
                {
                    DefaultSelected = true,
                    AnswerValue = "Button.Return"
                }};

            confirmPop.Init(buttonList, "ContactSupport.Title", "ContactSupport.Disclaimer", confirmPop.DestroyThis);
        }

        /// <summary>
        /// The result starts non-null, so a missing callback counts as success only if ErrorCode
        /// then reads NoError. A callback that passes null, or any error code, shows the failure
        /// notification.
        /// </summary>
        public IEnumerator ContactSupportProcess()
        {
            var result = new ContactSupportResult();
            yield return ValvatroCloudClient.ContactSupport(r => result = r);

            if (result == null || result.ErrorCode != ErrorCode.NoError)
            {
                NotificatorComponent.Instance.Show("ContactSupport.Failed", NotificationType.Error);
            }
            else
            {
                NotificatorComponent.Instance.Show("ContactSupport.Success", NotificationType.Information);
            }
        }

        /// <summary>
        /// Unity calls this with true when the app goes to the background and false when it
        /// returns.
        /// </summary>
        void OnApplicationPause(bool pause)
        {
            var bridge = new ValvatroPluginFirmwareBridge();
            if (pause)
            {
                // On these two player kinds, sends two setprop commands to the bridge with empty
                // values before pausing.
                if (bridge.IsPlayerDolbyVision() || bridge.IsPlayerAmLogic())
                {
                    bridge.Command("setprop vendor.rtk.omx.ve1.in \"\"");
                    bridge.Command("setprop vendor.rtk.omx.ve1.out \"\"");
                }
            }
            else
            {
                // On resume, a Sleeping screen moves to Awaking so the next ShowSleepingScreen
                // removes it. Any other state is forced to Awake.
                bridge.SetIsPlaying(false);
                if (_sleepState == SleepState.Sleeping)
                {
                    _sleepState = SleepState.Awaking;
                }
                else
                {
                    _sleepState = SleepState.Awake;
                }
                // The null check covers a call before Start has looked up the component.
                int timer = -1;
                if (ExternalScreenSaverManagerComponent != null)
                {
                    timer = ExternalScreenSaverManagerComponent.GetScreenSaverTimer();
                }
                if (timer != -1)
                {
                    _sleeptrigger = timer;
                }
                // Resume counts as activity, so the idle countdown starts over.
                _inactivityTime = 0;
            }
        }

        /// <summary>
        /// Instancie le menu
        /// </summary>
        private IEnumerator InstanciateMenuBar()
        {
            const string prefabName = "ContextualViews/Crossbar/CrossBar";
            // Cleared first, so MenuBar stays null until the prefab has loaded and the callback
            // assigns it.
            MenuBar = null;

            yield return Prefabs.Instance.InstanciateAssetBundleView(
                    prefabName,
                    ValvatroController.Instance.ForegroundSection,
                    (AbstractContextualBarComponent result) => MenuBar = result);
        }


        public void TriggerRefreshOverscan()
        {
            OnRefreshOverscan?.Invoke();
        }

        public void ToggleFullscreen()
        {
            Screen.fullScreen = !Screen.fullScreen;
        }

        public void ExitApp()
        {
            Application.Quit();
        }

        void InstanciateManagers()
        {
            gameObject.AddComponent<ValvatroPictureDownloadManager>();
        }

        /// <summary>
        /// Lance l'application
        /// </summary>
        public void StartApplication()
        {
            StartCoroutine(StartApplicationCoroutine());
        }

        /// <summary>
        /// The menu bar must exist before ValvatroController is enabled. The update check runs in
        /// between, and if it starts an update, StopAllCoroutines ends this coroutine before the
        /// controller is enabled.
        /// </summary>
        IEnumerator StartApplicationCoroutine()
        {
            
            yield return InstanciateMenuBar();

            yield return UpdateHelper.Instance.CheckUpdateCoroutine();

            // Reached only if CheckUpdateCoroutine did not trigger InstanciateUpdateController.
            // That call stops this coroutine.
            GetComponentInChildren<ValvatroController>().enabled = true;
        }

        /// <summary>
        /// True for every mode other than Windowed, including exclusive and windowed-borderless
        /// full screen.
        /// </summary>
        private bool IsAppInFullscreen()
        {
            return !(Screen.fullScreenMode == FullScreenMode.Windowed);
        }

        private void Update()
        {
            if (!_isReady)
            {
                return;
            }

            // The order matters: a state set by CheckActivity is handled by ShowSleepingScreen in
            // the same frame.
            StartCoroutinesInQueue();
            CheckActivity();
            ShowSleepingScreen();
        }

        private void CheckActivity()
        {
            // Returning here leaves both the idle time and the sleep state unchanged while the
            // current view forbids the screen saver.
            if (ForbidScreenSaver)
            {
                return;
            }

            // Any key press restarts the idle count. Only a press during Sleeping runs
            // OnEndSleepEvent and requests wake-up.
            if (Input.anyKeyDown)
            {
                _inactivityTime = 0f;

                if (_sleepState == SleepState.Sleeping)
                {
                    if (OnEndSleepEvent != null)
                    {
                        OnEndSleepEvent();
                    }

                    _sleepState = SleepState.Awaking;
                }
            }
            else
            {
                // For example, with the default 600 seconds, sleep is requested on the first
                // input-free frame after 600 idle seconds, and only from Awake. Once past the
                // trigger the count stops growing, so the request repeats each frame while the
                // state is Awake.
                if (_inactivityTime > SleepTrigger && _sleepState == SleepState.Awake)
                {
                    _sleepState = SleepState.FallingAsleep;
                }
                else
                {
                    _inactivityTime += Time.deltaTime;
                }
            }
        }
        /// <summary>
        /// Coroutines queued here start on the next ready Update, on this component, so
        /// StopAllCoroutines also ends them.
        /// </summary>
        public void AddCoroutine(IEnumerator coroutine)
        {
            if (_coroutineQueue == null)
            {
                _coroutineQueue = new Queue<IEnumerator>();
            }
            _coroutineQueue.Enqueue(coroutine);
        }

        /// <summary>
        /// Starts every waiting coroutine in the same frame. None waits for another to finish.
        /// </summary>
        private void StartCoroutinesInQueue()
        {
            if (_coroutineQueue != null && _coroutineQueue.Count > 0)
            {
                while (_coroutineQueue.Count > 0)
                {
                    var coroutine = _coroutineQueue.Dequeue();
                    StartCoroutine(StartQueuedCoroutine(coroutine));
                }
            }
        }

        /// <summary>
        /// Wraps the enumerator so Unity runs it as a nested coroutine owned by this component.
        /// </summary>
        private IEnumerator StartQueuedCoroutine(IEnumerator coroutine)
        {
            yield return coroutine;
        }

        public void CheckFirmwareVersion()
        {
            try
            {
                var bridge = new ValvatroPluginFirmwareBridge();
                var modelName = bridge.GetModelName();
                // The firmware name check applies only to this model name. A missing display name,
                // or any bridge exception, is reported as firmware not found; a name that does not
                // begin with "renvetec os" (underscores read as spaces, any case) is reported as
                // old firmware.
                if (modelName == "Renvetec 4K HDR")
                {
                    var displayName = bridge.GetDisplayName();
                    if (string.IsNullOrEmpty(displayName))
                    {
                        BrowsingErrorMessage.PrepareErrorMessageIfNeeded(BrowsingError.FirmwareNotFound);
                    }
                    else
                    {
                        if (!displayName.ToLowerInvariant().Replace('_', ' ').StartsWith("renvetec os"))
                        {
                            BrowsingErrorMessage.PrepareErrorMessageIfNeeded(BrowsingError.OldFirmware);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                BrowsingErrorMessage.PrepareErrorMessageIfNeeded(BrowsingError.FirmwareNotFound);
                Debug.LogError(e);
            }
        }

        /// <summary>
        /// Démarre ou redémarre l'application Valvatro
        /// l'application est détruite si existante puis recrée.
        /// </summary>
        public void ReinstanciateValvatroController()
        {
            // Builds a fresh controller before restarting, so StartApplicationCoroutine enables
            // the new instance.
            InstanciateValvatroController();
            StartApplication();
        }

        /// <summary>
        /// Instancie le ValvatroController
        /// </summary>
        public void InstanciateValvatroController()
        {
            // Resets the menu bar and the business layer before replacing the controller. At first
            // start, both MenuBar and CurrentApplication are null and these steps are skipped.
            if (MenuBar != null)
            {
                MenuBar.Reset();
            }

            ValvatroBusiness.Reset();
            if (CurrentApplication != null)
            {
                // Unity destroys the object at the end of the frame, so the old and new
                // controllers exist together until then.
                Destroy(CurrentApplication.gameObject);
            }

            // The prefab is parented to this object. StartApplicationCoroutine later finds it with
            // GetComponentInChildren and enables it.
            CurrentApplication = GUIHelper.Instanciate(_valvatroControllerPrefab, gameObject).GetComponent<ValvatroController>();

            // Leaving the application quits the whole app.
            CurrentApplication.OnExit = Application.Quit;
        }

        internal void InstanciateUpdateController(VersionInfo version, UpdateHelper updateHelper)
        {
            // Ends every coroutine on this component, including the start sequence, queued
            // coroutines, screen saver loading and the caller if it runs here. The updater view
            // then replaces the normal flow.
            StopAllCoroutines();
            StartCoroutine(InstanciateUpdateControllerCoroutine(version, updateHelper));
        }

        private IEnumerator InstanciateUpdateControllerCoroutine(VersionInfo version, UpdateHelper updateHelper)
        {
            UpdaterViewComponent prefabInstance = null;
            yield return Prefabs.Instance.InstanciatePopupComponentWithGrid("ContextualViews/PopupWindows/UpdaterView", (UpdaterViewComponent result) => prefabInstance = result);
            if (prefabInstance == null)
            {
                yield break;
            }

            // The menu bar is reset only after the updater popup exists. If the popup fails to
            // load, nothing else changes.
            if (MenuBar != null)
            {
                MenuBar.Reset();
            }
            prefabInstance.StartUpdateDownload(version, updateHelper);
        }

        public void OnWarning(string message)
        {
            NotificatorComponent.Instance.Show(message, NotificationType.Warning);
        }

        /// <summary>
        /// Same state machine as the default screen saver, but the tradeshow prefab loads
        /// asynchronously. The state stays at NearlySleeping until ShowPromoSleepingScreenCoroutine
        /// finishes.
        /// </summary>
        void ShowPromoSleepingScreen()
        {
            //** wakeup
            if (_sleepState == SleepState.Awaking && _tradeshowPage != null)
            {
                // Kills the tradeshow page, sets the hidden canvas groups back to alpha 1 and
                // returns to Awake, all within this frame.
                _sleepState = SleepState.NearlyAwake;
                _tradeshowPage.Kill();

                foreach (CanvasGroup group in _canvasToShowAfterSleep)
                {
                    group.alpha = 1;
                }
                _tradeshowPage = null;
                _sleepState = SleepState.Awake;
            }

            // Requires that no page exists, so a second page is not created while one is already
            // showing.
            if (_sleepState == SleepState.FallingAsleep && _tradeshowPage == null)
            {
                _sleepState = SleepState.NearlySleeping;
                
                StartCoroutine(ShowPromoSleepingScreenCoroutine());
            }
        }

        /// <summary>
        /// Loads the tradeshow screen saver into the controller's foreground section, then hides
        /// the application's opaque canvases and marks the screen as Sleeping.
        /// </summary>
        private IEnumerator ShowPromoSleepingScreenCoroutine()
        {
            TradeshowScreenSaverComponent prefabInstance = null;
            yield return
                Prefabs.Instance.InstanciateAssetBundleView(
                    "ContextualViews/ScreenSavers/TradeshowScreenSaver",
                    ValvatroController.Instance.ForegroundSection,
                    (TradeshowScreenSaverComponent result) => prefabInstance = result);

            // On a load failure the state returns to Awake. With idle time still past the trigger,
            // CheckActivity requests sleep again on the next frame.
            if (prefabInstance == null)
            {
                _sleepState = SleepState.Awake;
                yield break;
            }
            
            _tradeshowPage = prefabInstance;

            // Only groups at full alpha are hidden and recorded. Groups that were already hidden
            // or partly faded keep their alpha and are not touched on wake-up.
            _canvasToShowAfterSleep.Clear();
            foreach (var c in CurrentApplication.GetComponentsInChildren<Canvas>())
            {
                var cg = c.GetComponent<CanvasGroup>();
                if (cg != null)
                {
                    if (cg.alpha >= 1)
                    {
                        _canvasToShowAfterSleep.Add(cg);
                        cg.alpha = 0;
                    }
                }
            }
            _sleepState = SleepState.Sleeping;
        }

        /// <summary>
        /// Chooses the tradeshow or the default screen saver from configuration each frame, then
        /// removes it on Awaking or creates it on FallingAsleep.
        /// </summary>
        private void ShowSleepingScreen()
        {
            if (ValvatroBusiness.Instance.Configuration.UseTradeshowScreenSaver)
            {
                ShowPromoSleepingScreen();
            }
            else
            {
                //** wakeup
                if (_sleepState == SleepState.Awaking && _screenSaver != null)
                {
                    _sleepState = SleepState.NearlyAwake;
                    _screenSaver.Kill();
                    _screenSaver = null;

                    foreach (CanvasGroup group in _canvasToShowAfterSleep)
                    {
                        group.alpha = 1;
                    }
                    _sleepState = SleepState.Awake;
                }

                // Unlike the tradeshow path, the default screen saver is instantiated at once, so
                // the state reaches Sleeping within this frame.
                if (_sleepState == SleepState.FallingAsleep && _screenSaver == null)
                {
                    _sleepState = SleepState.NearlySleeping;
                    // The screen saver is parented to this object, not to the application
                    // controller, so it survives when that controller is rebuilt.
                    _screenSaver = GUIHelper.Instanciate(Prefabs.Instance.ScreenSaver, gameObject).GetComponent<ScreenSaverComponent>();

                    _canvasToShowAfterSleep.Clear();
                    // Without an application controller, no canvas is hidden and wake-up has
                    // nothing to restore.
                    if (CurrentApplication != null)
                    {
                        foreach (var c in CurrentApplication.GetComponentsInChildren<Canvas>())
                        {
                            var cg = c.GetComponent<CanvasGroup>();
                            if (cg != null)
                            {
                                if (cg.alpha >= 1)
                                {
                                    _canvasToShowAfterSleep.Add(cg);
                                    cg.alpha = 0;
                                }
                            }
                        }
                    }
                    _sleepState = SleepState.Sleeping;
                }
            }
        }

        /// <summary>
        /// Set in Start. CheckActivity calls it only when a key press ends the Sleeping state.
        /// </summary>
        public Action OnEndSleepEvent { get; set; }

        public bool IsSleeping
        {
            get { return _sleepState == SleepState.Sleeping; }
        }
        /// <summary>
        /// Default sleep trigger in seconds. Start and the resume handler replace it with the
        /// external screen saver timer when that timer is not -1.
        /// </summary>
        private int _sleeptrigger = 600;

        #region SetLanguage

        /// <summary>
        /// Check if its the first start in the app to define user language
        /// </summary>
        private IEnumerator CheckFirstStart()
        {
            // First lauch
            if (string.IsNullOrEmpty(ValvatroBusiness.Instance.Configuration.LastCultureUsed))
            {
                // The user can't cancel here. The coroutine waits until a language is confirmed.
                yield return ShowLanguageSelect(false);
            }

            // Language
            var configuration = ValvatroBusiness.Instance.Configuration;
            // Applies the saved culture to the loader, whether it was just chosen or saved
            // earlier.
            if (configuration != null)
            {
                if (!string.IsNullOrEmpty(configuration.LastCultureUsed))
                {
                    LanguageLoader.SetCultureInfo(CultureInfo.CreateSpecificCulture(configuration.LastCultureUsed));
                }
            }
        }

        /// <summary>
        /// Lists the quick-access cultures by name with their native names. The popup is shown
        /// again until the user answers yes in LanguageConfirmCoroutine. Dictionary.Add throws if
        /// two cultures share a name.
        /// </summary>
        public IEnumerator ShowLanguageSelect(bool canCancel)
        {
            bool confirm = false;

            var popup = new Popup();

            var keys = new Dictionary<string, object>();
            foreach (CultureInfo culture in LanguageDictionary.GetQuickAccessOrderLanguages())
            {
                keys.Add(culture.Name, culture.NativeName);
            }

            popup.Fill(keys, "Language");
            popup.SetSelectedKey(ValvatroBusiness.Instance.Configuration.LastCultureUsed, true);
            popup.OnCancel = null;

            // Closing or answering no leaves confirm false, so the same popup is shown again.
            while (!confirm)
            {
                popup.Show(canCancel);
                yield return popup.WaitForClose();

                // Only the yes button's callback sets confirm and ends the loop.
                yield return LanguageConfirmCoroutine(popup.SelectedKey, () => confirm = true);
            }
        }

        /// <summary>
        /// Applies the chosen culture at once, as a preview, then asks for confirmation with the
        /// text in English plus the chosen language.
        /// </summary>
        private IEnumerator LanguageConfirmCoroutine(string newKey, Action onCompleted)
        {
            // Changed in memory only. The yes button saves the configuration.
            ValvatroBusiness.Instance.Configuration.LastCultureUsed = newKey;
            LanguageLoader.SetCultureInfo(CultureInfo.CreateSpecificCulture(ValvatroBusiness.Instance.Configuration.LastCultureUsed));

            SimpleFlexibleQuestionPopupComponent confirmPop = null;
            yield return Prefabs.Instance.InstanciatePopupComponentWithGrid("ContextualViews/PopupWindows/OutlinedSimpleFlexibleQuestionPopup", (SimpleFlexibleQuestionPopupComponent result) => confirmPop = result);
            if (confirmPop == null)
            {
                yield break;
            }

            var title = "Confirm";
            var desc = "Are you sure to choose this language ?";

            var confirmYes = "Yes";
            var confirmNo = "No";

            // For a key other than en-US, each text gets the translated version appended. For
            // example, for "fr-FR" the title becomes "Confirm - " followed by the French
            // translation, and the description gets its translation on a new line.
            if (newKey != "en-US")
            {
                title = title + " - " + LocalizationComponent.TranslateText("LanguageSelect.ConfirmTitle", CultureInfo.CreateSpecificCulture(newKey));
                desc = desc + '\n' + LocalizationComponent.TranslateText("LanguageSelect.ConfirmDisclaimer", CultureInfo.CreateSpecificCulture(newKey));
                confirmYes = confirmYes + " - " + LocalizationComponent.TranslateText("Button.Yes", CultureInfo.CreateSpecificCulture(newKey));
                confirmNo = confirmNo + " - " + LocalizationComponent.TranslateText("Button.No", CultureInfo.CreateSpecificCulture(newKey));
            }

            var buttonList = new[]{
                new SimpleFlexibleQuestionButtonModel{
                    AnswerValue = confirmYes,
                    DefaultSelected = false,
                    OnSelected = () =>
                    {
                        // Saves the culture and copies it to both the content language and the
                        // interface language before signalling completion.
                        ValvatroBusiness.Instance.Configuration.LastCultureUsed = newKey;
                        ValvatroBusiness.Instance.SaveConfiguration();
                        ValvatroBusiness.Instance.Settings.Language = ValvatroBusiness.Instance.Settings.InterfaceLanguage = newKey;
                        LanguageLoader.SetCultureInfo(CultureInfo.CreateSpecificCulture(ValvatroBusiness.Instance.Configuration.LastCultureUsed));
                    
                        if (onCompleted != null)
                            onCompleted();
                    }
                },
                new SimpleFlexibleQuestionButtonModel{
                    AnswerValue = confirmNo,
                    DefaultSelected = true,
                }};

            // No close action is passed. The coroutine returns once WaitForClose ends.
            confirmPop.Init(buttonList, title, desc, null);
            yield return confirmPop.WaitForClose();
        }
        #endregion

        /// <summary>
        /// Offers to install or update the service package when the server has a newer version for
        /// the current channel. Read-only mode does nothing.
        /// </summary>
        public IEnumerator TestValvatroService()
        {
            // Si mode lecture seule, on ne fait rien
            if (ValvatroBusiness.Instance.CurrentBehaviour == ValvatroBehaviourModeEnum.ReadOnly)
            {
                yield break;
            }

            // Used when the service is not installed, so any published version compares as newer.
            string currentVersion = "0.0.0";
            var bridge = new ValvatroPluginFirmwareBridge();


            // Si le service est installé, récupérer sa version
            if (bridge.IsPackageInstalled(AppPackages.Service))
            {

                currentVersion = bridge.GetPackageVersion(AppPackages.Service);
                Debug.Log("Version:"+currentVersion);
            }


            var updateHelper = new ValvatroServiceUpdateHelper();

            // Récupération du canal correspondant au mode si on est en admin
            VersionChannel channel = VersionChannel.Prod;
            // Administrators get the Dev channel, and everyone else gets Prod.
            if (ValvatroBusiness.Instance.CurrentBehaviour == ValvatroBehaviourModeEnum.Administrator)
            {
                channel = VersionChannel.Dev;
            }

            var attributionHelper = new ClientCloudServerAttributionHelper();
            // Runs the server attribution before the version list is requested.
            yield return attributionHelper.ComputeCloudServerAttribution();

            AvailableVersionResult availableVersion = null;
            yield return updateHelper.GetAllVersions(k => availableVersion = k);
            if (availableVersion == null)
            {
                yield break;
            }

            VersionInfo lastVersion = updateHelper.GetLastVersion(channel, availableVersion);
            if (lastVersion == null)
            {
                yield break;
            }

            // The offer is made only when CompareVersion returns 1, meaning the latest version is
            // newer. Equal or older versions end here.
            if (updateHelper.CompareVersion(lastVersion.Version, currentVersion) != 1)
            {
                yield break;
            }


            SimpleConfirmPopup confirmPop = null;
            yield return Prefabs.Instance.InstanciatePopupComponentWithGrid("ContextualViews/PopupWindows/OutlinedSimpleConfirmBox", (SimpleConfirmPopup result) => confirmPop = result);
            if (confirmPop == null)
            {
                yield break;
            }

            // Keeps the screen saver from covering the update offer.
            confirmPop.GetComponent<ViewComponent>().ForbidScreenSaver = true;
            confirmPop.OnYes = () =>
            {
                // Accepting starts the update, which stops all coroutines on this component,
                // including this one if it runs here.
                InstanciateUpdateController(lastVersion, updateHelper);
            };

            confirmPop.Init("Valvatro Service", "Messages.DownloadValvatroService");
            yield return confirmPop.WaitForClose();
        }

        public IEnumerator SimulateUserActivityOnPlayer()
        {
            if (string.IsNullOrEmpty(ValvatroRemoteControlClient.Target))
            {
                // Falls back to the local loopback address when no remote-control target is set.
                ValvatroRemoteControlClient.Target = "127.0.0.1";
            }

            yield return ValvatroRemoteControlClient.Press("KEYCODE_UNKNOWN", 3, null);
        }

        /// <summary>
        /// Switches between windowmode and fullscreenmode
        /// </summary>
        public void SwitchFullScreenMode()
        {
            // Entering full screen reuses the display's current width, height and refresh rate.
            // Leaving only clears the full-screen flag.
            if (!Screen.fullScreen)
            {
                Screen.SetResolution(Screen.currentResolution.width, Screen.currentResolution.height,true,Screen.currentResolution.refreshRate);
            }
            else
            {
                Screen.fullScreen = false;
            }
        }

        /// <summary>
        /// Purge the download files cache
        /// </summary>
        private void ClearDownloadCache()
        {
            StartCoroutine(ValvatroBusiness.Instance.ClearDownloadCacheCoroutine());
        }

        public void SetRunInBackgroundActive(bool enable)
        {
        }

        /// <summary>
        /// The flag allows only one unload at a time, and calls made during an unload are ignored.
        /// </summary>
        public void UnloadUnusedAssets()
        {
            if (!_isUnloadingResources)
            {
                StartCoroutine(UnloadUnusedAssetsCoroutine());
            }
        }

        /// <summary>
        /// The flag is cleared only after Unity finishes the unload.
        /// </summary>
        private IEnumerator UnloadUnusedAssetsCoroutine()
        {
            _isUnloadingResources = true;
            yield return Resources.UnloadUnusedAssets();
            _isUnloadingResources = false;
        }

        public IEnumerator ShowRemoteHelper()
        {
            var bridge = new ValvatroPluginFirmwareBridge();
            var remoteModel = bridge.GetRemoteModel();
            WizardEnum tuto1;
            WizardEnum tuto2;
            // Builds the two wizard step names from the remote model, e.g. a model "X" needs
            // members "X1" and "X2". If either name is missing from WizardEnum, no helper is
            // shown.
            if (!string.IsNullOrWhiteSpace(remoteModel))
            {
                if (!Enum.TryParse(remoteModel + "1", out tuto1))
                {
                    yield break;
                }
                if (!Enum.TryParse(remoteModel + "2", out tuto2))
                {
                    yield break;
                }
            }
            else
            {
                // Used when the bridge reports no remote model.
                tuto1 = WizardEnum.RemoteDolbyVision1;
                tuto2 = WizardEnum.RemoteDolbyVision2;
            }

            WizardComponent wizard = null;
            yield return
                Prefabs.Instance.InstanciatePopupComponentWithGrid(
                    "ContextualViews/Helpers/Wizard",
                    (WizardComponent result) => wizard = result);
            
            if (wizard == null)
            {
                yield break;
            }

            // Shows both steps in order in one wizard and waits for it to finish.
            yield return wizard.Show(new[] { tuto1, tuto2 });
        }
    }
}
