/*
 * Sets up the media-centre application object and runs its exchanges with the media server as
 * coroutines. Awake reuses the foreground section, background swapper, watermark and modules
 * component when present and adds each one otherwise; it always creates a new virtual remote and
 * animated background manager. Enabling the object loads the main menu. The public entry points
 * start coroutines that call the server, report a failure through the notificator and stop, or on
 * success update the menus open in the menu manager. Instance points at the last awakened
 * controller until that controller is destroyed.
 */
using System.Collections;
using System.Linq;
using Assets.Scripts.Business;
using Assets.Scripts.Components;
using Assets.Scripts.Components.Background;
using Assets.Scripts.Components.Menu;
using UnityEngine;
using Valvatro.Api.Common;

namespace Assets.Scripts.Controllers.Applications
{
    /// <summary>
    /// The media-centre application: enabling it shows the main menu of the media server.
    /// </summary>
    public class ValvatroController : AbstractApplicationController
    {
        public static ValvatroController Instance { get; private set; }

        public AnimatedBackgroundManager AnimatedBackgroundManager { get; private set; }

        public MonoBehaviour BackgroundManager { get; set; }

        /// <summary>
        /// Parent of the views shown over the menus (the bar, the tradeshow screensaver).
        /// </summary>
        public Transform ForegroundSection { get; private set; }

        public VirtualRemote VirtualRemote { get; set; }

        void Awake()
        {
            Instance = this;
            // A child named ForegroundSection already in the scene is reused; a new one is
            // parented with worldPositionStays false so it takes the controller's local placement.
            Transform foreground = transform.Find("ForegroundSection");
            if (foreground == null)
            {
                foreground = new GameObject("ForegroundSection").transform;
                foreground.SetParent(transform, false);
            }
            ForegroundSection = foreground;
            // The remote's constructor adds its own hidden view as a child of this transform.
            VirtualRemote = new VirtualRemote(transform);
            // Inactive children are searched too, so a disabled swapper placed in the scene is
            // reused instead of a second one being added.
            BackgroundManager = GetComponentInChildren<BackgroundsSwapperComponent>(true) ?? gameObject.AddComponent<BackgroundsSwapperComponent>();
            // The search includes inactive children, so a watermark that was switched off for a
            // video still counts as present.
            if (GetComponentInChildren<WatermarkComponent>(true) == null)
            {
                var watermark = new GameObject("Watermark");
                watermark.transform.SetParent(transform, false);
                watermark.AddComponent<WatermarkComponent>();
            }
            // The manager keeps this controller and reads BackgroundManager through it only when
            // asked, not at construction.
            AnimatedBackgroundManager = new AnimatedBackgroundManager(this);
            if (GetComponent<ModulesComponent>() == null)
            {
                gameObject.AddComponent<ModulesComponent>();
            }
        }

        /// <summary>
        /// Runs on every enable, so disabling and enabling the object again reloads the main menu.
        /// </summary>
        void OnEnable()
        {
            StartCoroutine(LoadMainMenuCoroutine());
        }

        void OnDestroy()
        {
            // The reference is cleared only while it is still this controller, so a controller
            // that awoke later keeps it.
            if (Instance == this)
            {
                Instance = null;
            }
        }

        private IEnumerator LoadMainMenuCoroutine()
        {
            Menu menu = null;
            // The callback fills menu; still null afterwards means the server gave no menu.
            yield return ValvatroClient.GetMainMenu(m => menu = m);
            if (menu == null)
            {
                NotificatorComponent.Instance.Show(LocalizationComponent.TranslateText("Menus.LoadError"), NotificationType.Error);
                yield break;
            }
            yield return MenuManagerComponent.Instance.LoadMenu(menu, MenuType.Main);
        }

        /// <summary>
        /// Sets the button's seen state on the media server, then shows the button again in the
        /// open menus that hold it.
        /// </summary>
        public IEnumerator ChangeSeenStateCoroutine(Valvatro.Api.Common.Button button, SeenState seenState)
        {
            Valvatro.Api.Common.Button updated = null;
            yield return ValvatroClient.SetSeenState(button.Id, seenState, b => updated = b);
            if (updated == null)
            {
                NotificatorComponent.Instance.Show(LocalizationComponent.TranslateText("Menus.SeenStateError"), NotificationType.Error);
                yield break;
            }
            // Only the seen state is copied onto the caller's button, so every holder of that
            // object sees the change.
            button.SeenState = updated.SeenState;
            // ToList takes a snapshot, so menus opened or closed during the yields below do not
            // disturb the loop.
            foreach (BaseMenuComponent menu in MenuManagerComponent.Instance.Menus.ToList())
            {
                // Menus are matched by button Id, and each matching menu refreshes in turn before
                // the next is checked.
                if (menu.MenuModel != null && menu.MenuModel.Buttons != null && menu.MenuModel.Buttons.Any(b => b.Id == button.Id))
                {
                    yield return menu.AskToRefreshButtonCoroutine(button);
                }
            }
        }

        /// <summary>
        /// Fetches the collection as CSV from the media server and saves it under the persistent
        /// path; the user is told where, or that it failed.
        /// </summary>
        public void SendCollectionCsv()
        {
            StartCoroutine(SendCollectionCsvCoroutine());
        }

        private IEnumerator SendCollectionCsvCoroutine()
        {
            string csv = null;
            yield return ValvatroClient.GetCollectionCsv(Business.ValvatroBusiness.Instance.Collection, k => csv = k);
            // An empty answer is handled the same way as no answer.
            if (string.IsNullOrEmpty(csv))
            {
                Components.NotificatorComponent.Instance.Show(Components.LocalizationComponent.TranslateText("SettingsTabOptions.CollectionCsvFailed"), Components.NotificationType.Error);
                yield break;
            }
            // Each export overwrites the same Collection.csv; the full path is handed to the
            // translation as its argument.
            var path = System.IO.Path.Combine(Business.BusinessPath.ValvatroPersistentDataPath, "Collection.csv");
            System.IO.File.WriteAllText(path, csv);
            Components.NotificatorComponent.Instance.Show(Components.LocalizationComponent.TranslateText("SettingsTabOptions.CollectionCsvSaved", path), Components.NotificationType.Information);
        }

        /// <summary>
        /// Runs a task on the media server, then shows the open menus again as the server now
        /// gives them.
        /// </summary>
        public void StartTask(TaskType taskType)
        {
            StartCoroutine(StartTaskCoroutine(taskType));
        }

        private IEnumerator StartTaskCoroutine(TaskType taskType)
        {
            bool done = false;
            // The enum's name is what the server receives; a false result shows the error and
            // skips the refresh.
            yield return ValvatroClient.StartTask(taskType.ToString(), ok => done = ok);
            if (!done)
            {
                NotificatorComponent.Instance.Show(LocalizationComponent.TranslateText("Menus.TaskError"), NotificationType.Error);
                yield break;
            }
            yield return RefreshMenusCoroutine();
        }

        /// <summary>
        /// Shows the open menus again as the media server now gives them.
        /// </summary>
        public IEnumerator RefreshMenusCoroutine()
        {
            foreach (BaseMenuComponent menu in MenuManagerComponent.Instance.Menus.ToList())
            {
                Menu fresh = null;
                yield return ValvatroClient.GetMenu(menu.MenuModel.Id, m => fresh = m);
                // menu is checked after the request because a menu destroyed while waiting
                // compares equal to null in Unity.
                if (fresh != null && menu != null)
                {
                    menu.MenuModel = fresh;
                    menu.RefreshButtons();
                }
            }
        }
    }
}
