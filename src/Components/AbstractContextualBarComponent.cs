using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using JsonFx.Json;
using UnityEngine;
using Assets.Scripts.Business;
using Assets.Scripts.Business.CrossBarEnums;
using Assets.Scripts.Components.Menu;
using Assets.Scripts.Components.NavigationHelpers;
using Assets.Scripts.Components.Popups;
using Assets.Scripts.Components.Settings;
using Assets.Scripts.Components.Synopsis;
using Assets.Scripts.Controllers;
using Assets.Scripts.Controllers.Applications;
using Assets.Scripts.Helpers.PathHelpers;
using Assets.Scripts.Helpers.PlayerHelpers;
using Assets.Scripts.Models.MenuBar;
using Assets.Scripts.Models.Playback;
using Assets.Scripts.Models.Popups;
using Assets.Scripts.UI;
using Valvatro.Api.Common;
using Valvatro.Api.Common.Results;
using Button = Valvatro.Api.Common.Button;

namespace Assets.Scripts.Components
{
    public abstract class AbstractContextualBarComponent : MonoBehaviour
    {
        private MenuBarContext _context = new MenuBarContext();
        private bool _isSeenOn;
        private bool _isOnGoingOn;
        private bool _isGroupPlaylistLoop;
        private bool _isGroupPlaylistRandom;

        /// <summary>
        /// The library saved for offline use, under the persistent path.
        /// </summary>
        public const string OfflineLibraryFileName = "OfflineLibrary.json";

        public bool AutoUseFourCC()
        {
            return ValvatroBusiness.Instance.Configuration.AutoUseFourCC;
        }

        public void GroupPlaylistLoopingChanged(bool value)
        {
            _isGroupPlaylistLoop = value;
        }

        public void GroupPlaylistRandomChanged(bool value)
        {
            _isGroupPlaylistRandom = value;
        }

        public bool IsAnimatedBackgroundEnabled()
        {
            return ValvatroController.Instance.AnimatedBackgroundManager.IsEnabled;
        }

        public void IsAnimatedBackgroundEnabledValueChanged(bool value)
        {
            ValvatroController.Instance.AnimatedBackgroundManager.IsEnabled = value;
        }

        public bool IsGroupPlaylistLoop()
        {
            return _isGroupPlaylistLoop;
        }

        public bool IsGroupPlaylistRandom()
        {
            return _isGroupPlaylistRandom;
        }

        public bool IsOnGoingOn()
        {
            return _isOnGoingOn;
        }

        public bool IsSeenOn()
        {
            return _isSeenOn;
        }

        /// <summary>
        /// Takes the menu's multi-selection (else the selected button) out of the group: the
        /// selected group button's group, else the group menu on screen.
        /// </summary>
        public void MultipleRemoveFromGroup()
        {
            BaseMenuComponent menu = LastMenu;
            Button source = Context.Source as Button;
            bool onGroupButton = Context.ContextType == MenuBarContextsEnum.CustomGroupButton;
            Guid groupId = onGroupButton ? source.MenuId : menu != null && menu.MenuModel != null ? menu.MenuModel.Id : Guid.Empty;
            Guid[] buttonIds = menu != null && menu.MultiSelection.Count > 0
                ? menu.MultiSelection.Select(b => b.Id).ToArray()
                : !onGroupButton && source != null ? new[] { source.Id } : new Guid[0];
            if (menu != null)
            {
                menu.MultiSelection.Clear();
            }
            StartServerWork(k => ValvatroClient.RemoveFromGroup(groupId, buttonIds, k), "Bar.RemovedFromGroup");
        }

        public void MultipleSetStateAsSeenOperation()
        {
            StartCoroutine(ChangeSeenStateOfSelectionCoroutine(SeenState.Seen));
        }

        public void MultipleSetStateAsUnseenOperation()
        {
            StartCoroutine(ChangeSeenStateOfSelectionCoroutine(SeenState.NotSeen));
        }

        /// <summary>
        /// Saves the whole library under the persistent path, then goes offline.
        /// </summary>
        public void OfflineBackup()
        {
            StartCoroutine(OfflineBackupCoroutine());
        }

        private IEnumerator OfflineBackupCoroutine()
        {
            LibraryResult library = null;
            yield return ValvatroClient.GetLibrary(r => library = r);
            if (library == null || library.ErrorCode != ErrorCode.NoError)
            {
                NotifyFailure();
                yield break;
            }
            Directory.CreateDirectory(BusinessPath.ValvatroPersistentDataPath);
            File.WriteAllText(Path.Combine(BusinessPath.ValvatroPersistentDataPath, OfflineLibraryFileName), JsonWriter.Serialize(library));
            ValvatroBusiness.Instance.Configuration.IsOffline = true;
            ValvatroBusiness.Instance.SaveConfiguration();
            NotificatorComponent.Instance.Show("Bar.OfflineBackupDone", NotificationType.Information);
            Refresh();
        }

        public void OnGoingSelected()
        {
            ChangeSeenStateOfSource(SeenState.InProgress);
        }

        public void OngoingValueChanged(bool value)
        {
            _isOnGoingOn = value;
            RefreshCurrentMenu();
        }

        /// <summary>
        /// Plays the selected favourite scene of its media, from its beginning to its end.
        /// </summary>
        public void PlayFavouriteScene()
        {
            FavouriteSceneButton scene = Context.Source as FavouriteSceneButton;
            if (scene != null)
            {
                StartCoroutine(PlayFavouriteSceneCoroutine(scene));
            }
        }

        private IEnumerator PlayFavouriteSceneCoroutine(FavouriteSceneButton scene)
        {
            FavouriteSceneResult result = null;
            yield return ValvatroClient.GetFavouriteScene(scene.Id, r => result = r);
            if (result == null || result.ErrorCode != ErrorCode.EverythingOK || result.MediaInfo == null)
            {
                NotifyFailure();
                yield break;
            }
            using (MountResult mountResult = new MountResult())
            {
                yield return AbstractPathHelper.Instance.GetContextualMediaPathCoroutine(result.MediaInfo.Path, true, m => mountResult.CopyFrom(m));
                if (mountResult.MountErrorCode != MountErrorCode.Mounted)
                {
                    NotificatorComponent.Instance.Show("MountErrorCode." + mountResult.MountErrorCode, NotificationType.Error);
                    yield break;
                }
                var options = new PlayBackOptions(false, false, false, new SceneTimers(result.BeginInSeconds, result.EndInSeconds));
                yield return AbstractPlayerHelper.Instance.PlayVideo(options, mountResult.MountedPath, result.MediaInfo, null);
            }
        }

        /// <summary>
        /// Plays the media of the selected group (else of the group menu on screen), shuffled and
        /// looped as the bar's toggles say.
        /// </summary>
        public void PlayGroupPlaylist()
        {
            StartCoroutine(PlayGroupPlaylistCoroutine(Context.Source as Button, Context.ContextType == MenuBarContextsEnum.CustomGroupButton));
        }

        private IEnumerator PlayGroupPlaylistCoroutine(Button source, bool onGroupButton)
        {
            Button[] buttons = null;
            if (onGroupButton)
            {
                Valvatro.Api.Common.Menu group = null;
                yield return ValvatroClient.GetMenu(source.MenuId, m => group = m);
                buttons = group == null ? null : group.Buttons;
            }
            else if (LastMenu != null)
            {
                buttons = LastMenu.VisibleButtons.ToArray();
            }
            if (buttons == null || buttons.Length == 0)
            {
                NotifyFailure();
                yield break;
            }
            var random = new System.Random();
            List<Button> medias = _isGroupPlaylistRandom ? buttons.OrderBy(b => random.Next()).ToList() : buttons.ToList();
            LaunchVideo(source, null, new GroupPlaylist { IsLooping = _isGroupPlaylistLoop, MediasToPlay = medias });
        }

        /// <summary>
        /// Plays the media of the selected button.
        /// </summary>
        public void PlaySelected()
        {
            Button button = Context.Source as Button;
            if (button != null)
            {
                StartCoroutine(PlaySelectedCoroutine(button));
            }
        }

        private IEnumerator PlaySelectedCoroutine(Button button)
        {
            MediaResult result = null;
            yield return ValvatroClient.GetMedia(button.Id, r => result = r);
            if (result == null || result.ErrorCode != ErrorCode.EverythingOK || result.MediaInfo == null)
            {
                NotifyFailure();
                yield break;
            }
            LaunchVideo(button, result.MediaInfo, null);
        }

        /// <summary>
        /// A one-shot launcher plays the media or the playlist, then destroys itself: in a synopsis,
        /// a copy of the view's launcher.
        /// </summary>
        private void LaunchVideo(Button button, Media media, GroupPlaylist playlist)
        {
            SynopsisComponent synopsis = Context.IsSynopsis ? FindObjectOfType<SynopsisComponent>() : null;
            GameObject view = synopsis != null ? Instantiate(synopsis.Launcher.gameObject, synopsis.transform) : new GameObject("SynopsisVideoLauncher", typeof(ViewComponent), typeof(SynopsisVideoLauncherComponent));
            SynopsisVideoLauncherComponent launcher = view.GetComponent<SynopsisVideoLauncherComponent>();
            launcher.Parent = LastMenu;
            launcher.MediaButton = button;
            launcher.Media = media;
            launcher.GroupPlaylist = playlist;
            view.SetActive(true);
        }

        public void RenameFavouriteScene()
        {
            FavouriteSceneButton scene = Context.Source as FavouriteSceneButton;
            if (scene != null)
            {
                StartCoroutine(AskNameCoroutine("ContextMenu.RenameFavouriteScene", scene.Text, name =>
                    ServerWorkCoroutine(k => ValvatroClient.RenameFavouriteScene(scene.Id, name, k), "Bar.Renamed", () => scene.Text = name)));
            }
        }

        /// <summary>
        /// Asks the server to identify the selected media again.
        /// </summary>
        public void ReScrapSelected()
        {
            Button button = Context.Source as Button;
            if (button != null)
            {
                StartServerWork(k => ValvatroClient.Rescrap(button.Id, null, k), "Bar.Rescraped");
            }
        }

        /// <summary>
        /// Names the selected media by hand, without identifying it.
        /// </summary>
        public void ReScrapToEmptySelected()
        {
            Button button = Context.Source as Button;
            if (button != null)
            {
                StartCoroutine(AskNameCoroutine("UnscrapedView.ManualScrap", button.Text, title =>
                    ServerWorkCoroutine(k => ValvatroClient.Rescrap(button.Id, title, k), "Bar.Rescraped")));
            }
        }

        public void Reset()
        {
            _isSeenOn = false;
            _isOnGoingOn = false;
            _isGroupPlaylistLoop = false;
            _isGroupPlaylistRandom = false;
            Context = new MenuBarContext();
        }

        /// <summary>
        /// Puts the selected category's buttons back as the library first had them.
        /// </summary>
        public void ResetCategories()
        {
            Button button = Context.Source as Button;
            if (button != null)
            {
                StartServerWork(k => ValvatroClient.ResetMenu(button.MenuId, k), "Bar.Reset");
            }
        }

        /// <summary>
        /// Puts the modules of the module menu on screen back as the library first had them.
        /// </summary>
        public void ResetModules()
        {
            if (LastMenu != null && LastMenu.MenuModel != null)
            {
                Guid menuId = LastMenu.MenuModel.Id;
                StartServerWork(k => ValvatroClient.ResetMenu(menuId, k), "Bar.Reset");
            }
        }

        /// <summary>
        /// Opens the menu of the media that the server could not identify.
        /// </summary>
        public void ScasErorLoaderShow()
        {
            StartCoroutine(ScrapErrorsCoroutine());
        }

        private IEnumerator ScrapErrorsCoroutine()
        {
            Valvatro.Api.Common.Menu menu = null;
            yield return ValvatroClient.GetMediaToIdentify(m => menu = m);
            if (menu == null)
            {
                NotifyFailure();
                yield break;
            }
            yield return MenuManagerComponent.Instance.LoadMenu(menu, MenuType.Sub);
        }

        /// <summary>
        /// Opens the search menu (unless it is on screen) on the buttons of the open menus whose text
        /// holds the text. It starts itself, as the bar's search entry calls it as an action.
        /// </summary>
        public Coroutine SearchCoroutine(string text)
        {
            return StartCoroutine(OpenSearchCoroutine(text));
        }

        private IEnumerator OpenSearchCoroutine(string text)
        {
            if (!(MenuManagerComponent.Instance.LastMenuComponent is SearchMenuComponent))
            {
                yield return MenuManagerComponent.Instance.LoadMenu(new Valvatro.Api.Common.Menu { Id = Guid.NewGuid() }, MenuType.Search);
            }
            ((SearchMenuComponent)MenuManagerComponent.Instance.LastMenuComponent).Search(text);
        }

        public void SeenSelected()
        {
            ChangeSeenStateOfSource(SeenState.Seen);
        }

        public void SeenValueChanged(bool value)
        {
            _isSeenOn = value;
            RefreshCurrentMenu();
        }

        /// <summary>
        /// Picks the module showcased on the main menu.
        /// </summary>
        public void SelectShowcasedModule()
        {
            StartCoroutine(ChooseCoroutine(ValvatroClient.GetModules, "Modules.SelectShowcasedModule", key =>
                ServerWorkCoroutine(k => ValvatroClient.SetShowcasedModule(new Guid(key), k), "Bar.ModuleShowcased")));
        }

        /// <summary>
        /// Gives the group on screen the picture of the selected movie's saga.
        /// </summary>
        public void SetPictureFromSagaSelected()
        {
            SetGroupPicture(true);
        }

        /// <summary>
        /// Picks the picture of the selected button among those the server has for it.
        /// </summary>
        public void SetPictureSelected()
        {
            Button button = Context.Source as Button;
            if (button != null)
            {
                StartCoroutine(ChooseCoroutine(k => ValvatroClient.GetPictures(button.Id, k), "ContextMenu.ChangePicture", picture =>
                    ServerWorkCoroutine(k => ValvatroClient.SetPicture(button.Id, picture, k), "Bar.PictureChanged")));
            }
        }

        /// <summary>
        /// Gives the group on screen the picture of the selected movie.
        /// </summary>
        public void SetThisAsGroupPicture()
        {
            SetGroupPicture(false);
        }

        private void SetGroupPicture(bool fromSaga)
        {
            Button button = Context.Source as Button;
            if (button != null && LastMenu != null && LastMenu.MenuModel != null)
            {
                Guid groupId = LastMenu.MenuModel.Id;
                StartServerWork(k => ValvatroClient.SetGroupPicture(groupId, button.Id, fromSaga, k), "Bar.PictureChanged");
            }
        }

        /// <summary>
        /// Shows the library's figures.
        /// </summary>
        public void ShowNasStats()
        {
            StartCoroutine(ShowNasStatsCoroutine());
        }

        private IEnumerator ShowNasStatsCoroutine()
        {
            LibraryFiguresResult result = null;
            yield return ValvatroClient.GetLibraryFigures(r => result = r);
            if (result == null || result.Figures == null)
            {
                NotifyFailure();
                yield break;
            }
            yield return ShowMessageCoroutine("CrossBar.NasStats",
                string.Join("\n", result.Figures.Select(f => LocalizationComponent.TranslateText("Bar.Figure." + f.Key) + ": " + f.Value)));
        }

        /// <summary>
        /// Shows the notifications held back while the notificator was silent.
        /// </summary>
        public void ShowNotificationsCenter()
        {
            NotificatorComponent.Instance.Mode = NotificatorMode.Verbose;
        }

        /// <summary>
        /// Asks the views to fit the screen's overscan again.
        /// </summary>
        public void ShowOverscanConfigurator()
        {
            RootController.Instance.TriggerRefreshOverscan();
        }

        public void ShowRemoteHelper()
        {
            StartCoroutine(RootController.Instance.ShowRemoteHelper());
        }

        /// <summary>
        /// Asks whether to go into the restricted (read-only) mode, and goes into it on yes.
        /// </summary>
        public void ShowRestrictMode()
        {
            StartCoroutine(ShowRestrictModeCoroutine());
        }

        private IEnumerator ShowRestrictModeCoroutine()
        {
            SimpleConfirmPopup confirm = null;
            yield return Prefabs.Instance.InstanciatePopupComponentWithGrid<SimpleConfirmPopup>("ContextualViews/PopupWindows/OutlinedSimpleConfirmBox", r => confirm = r);
            if (confirm == null)
            {
                yield break;
            }
            confirm.Init("CrossBar.RestrictMode", "Bar.RestrictModeQuestion");
            confirm.OnYes = () =>
            {
                ValvatroBusiness.Instance.CurrentBehaviour = ValvatroBehaviourModeEnum.ReadOnly;
                Refresh();
            };
            yield return confirm.WaitForClose();
        }

        /// <summary>
        /// Opens the settings popup, which lists the rows of the advanced section.
        /// </summary>
        public void ShowSettings()
        {
            StartCoroutine(Prefabs.Instance.InstanciatePopupComponentWithGrid<SettingsPopupComponent>(
                "ContextualViews/Settings/SettingsPopup", k => { }));
        }

        /// <summary>
        /// Picks the sort method of the menu on screen.
        /// </summary>
        public void ShowSortOptions()
        {
            BaseMenuComponent menu = LastMenu;
            if (menu == null)
            {
                return;
            }
            Popup popup = new Popup();
            popup.Fill(BaseMenuComponent.SortMethods.ToDictionary(m => m, m => (object)LocalizationComponent.TranslateText("Sort." + m)), "Bar.SortTitle");
            popup.SetSelectedKey(menu.SortMethod, false);
            popup.SelectedValueChanged += key =>
            {
                menu.SortMethod = key;
                Refresh();
            };
            popup.Show();
        }

        /// <summary>
        /// Shows the subscription of the device as the cloud has it.
        /// </summary>
        public void ShowSubscription()
        {
            StartCoroutine(ShowSubscriptionCoroutine());
        }

        private IEnumerator ShowSubscriptionCoroutine()
        {
            SubscriptionResult result = null;
            yield return ValvatroCloudClient.GetSubscription(r => result = r);
            if (result == null || result.ErrorCode != ErrorCode.NoError)
            {
                NotifyFailure();
                yield break;
            }
            int daysLeft = Math.Max(0, (int)Math.Ceiling((result.TrialEndDate.ToUniversalTime() - DateTime.UtcNow).TotalDays));
            yield return ShowMessageCoroutine("ContextMenu.ShowSubscription", result.IsPaid
                ? LocalizationComponent.TranslateText("Bar.SubscriptionPaid")
                : LocalizationComponent.TranslateText("Bar.SubscriptionTrial", result.TrialEndDate.ToLocalTime().ToString("d"), daysLeft));
        }

        /// <summary>
        /// Starts gathering the bonus videos of the selected button.
        /// </summary>
        public void ShowYoutubeBonus()
        {
            var searchBonus = new GameObject("SearchBonus").AddComponent<Youtube.SearchBonusComponent>();
            searchBonus.Source = Context.Source as Valvatro.Api.Common.Button;
        }

        /// <summary>
        /// Picks the collection of the server; the application then starts again on it.
        /// </summary>
        public void SwapServer()
        {
            StartCoroutine(ChooseCoroutine(ValvatroClient.GetCollections, "CrossBar.SwapCollection", SwapCollectionCoroutine));
        }

        private IEnumerator SwapCollectionCoroutine(string name)
        {
            ErrorCodeResult result = null;
            yield return ValvatroClient.SetCollection(name, r => result = r);
            if (result == null || result.ErrorCode != ErrorCode.NoError)
            {
                NotifyFailure();
                yield break;
            }
            RootController.Instance.StartCoroutine(RecreateApplicationCoroutine(name));
        }

        /// <summary>
        /// Runs on the root: the bar goes with the old application, which is destroyed at the end
        /// of the frame; the new one starts after it, so that the start enables the new one.
        /// </summary>
        private static IEnumerator RecreateApplicationCoroutine(string collection)
        {
            RootController.Instance.InstanciateValvatroController();
            ValvatroBusiness.Instance.Collection = collection;
            yield return null;
            RootController.Instance.StartApplication();
        }

        public void ToggleAutoUseFourCCChanged(bool value)
        {
            ValvatroBusiness.Instance.Configuration.AutoUseFourCC = value;
            ValvatroBusiness.Instance.SaveConfiguration();
        }

        /// <summary>
        /// The selection the bar works on; setting it shows the entries of its context.
        /// </summary>
        public MenuBarContext Context
        {
            get { return _context; }
            set
            {
                _context = value ?? new MenuBarContext();
                Refresh();
            }
        }

        /// <summary>
        /// Shows the entries that are visible for the current context.
        /// </summary>
        public abstract void Refresh();

        private BaseMenuComponent LastMenu
        {
            get { return MenuManagerComponent.Instance == null ? null : MenuManagerComponent.Instance.LastMenuComponent; }
        }

        private void NotifyFailure()
        {
            NotificatorComponent.Instance.Show("Bar.Failed", NotificationType.Error);
        }

        private void StartServerWork(Func<Action<ErrorCodeResult>, IEnumerator> request, string doneKey)
        {
            StartCoroutine(ServerWorkCoroutine(request, doneKey));
        }

        /// <summary>
        /// Asks the server for the work; once done, tells the user and shows the open menus as the
        /// server now has them.
        /// </summary>
        private IEnumerator ServerWorkCoroutine(Func<Action<ErrorCodeResult>, IEnumerator> request, string doneKey, Action onDone = null)
        {
            ErrorCodeResult result = null;
            yield return request(r => result = r);
            if (result == null || result.ErrorCode != ErrorCode.NoError)
            {
                NotifyFailure();
                yield break;
            }
            onDone?.Invoke();
            NotificatorComponent.Instance.Show(doneKey, NotificationType.Information);
            yield return ValvatroController.Instance.RefreshMenusCoroutine();
            Refresh();
        }

        /// <summary>
        /// Asks for a text; a name given is handed to onName.
        /// </summary>
        private IEnumerator AskNameCoroutine(string titleKey, string defaultValue, Func<string, IEnumerator> onName)
        {
            SimpleNamer namer = null;
            yield return Prefabs.Instance.InstanciatePopupComponentWithGrid<SimpleNamer>("ContextualViews/PopupWindows/PopupInputFieldSingle", r => namer = r);
            if (namer == null)
            {
                yield break;
            }
            string name = null;
            namer.Init(titleKey, null, defaultValue, () => name = namer.Input.text);
            yield return namer.WaitForClose();
            if (!string.IsNullOrWhiteSpace(name))
            {
                yield return onName(name.Trim());
            }
        }

        /// <summary>
        /// Offers the server's choices in a picker; the key chosen is handed to onChosen.
        /// </summary>
        private IEnumerator ChooseCoroutine(Func<Action<ChoicesResult>, IEnumerator> request, string titleKey, Func<string, IEnumerator> onChosen)
        {
            ChoicesResult choices = null;
            yield return request(r => choices = r);
            if (choices == null || choices.Choices == null || choices.Choices.Count == 0)
            {
                NotifyFailure();
                yield break;
            }
            string chosen = null;
            Popup popup = new Popup();
            popup.Fill(choices.Choices.ToDictionary(c => c.Key, c => (object)c.Value), titleKey);
            popup.SetSelectedKey(choices.Selected, false);
            popup.SelectedValueChanged += key => chosen = key;
            popup.Show();
            yield return popup.WaitForClose();
            if (chosen != null)
            {
                yield return onChosen(chosen);
            }
        }

        /// <summary>
        /// Shows the text in the question popup, with OK to close it.
        /// </summary>
        private IEnumerator ShowMessageCoroutine(string titleKey, string content)
        {
            SimpleFlexibleQuestionPopupComponent popup = null;
            yield return Prefabs.Instance.InstanciatePopupComponentWithGrid<SimpleFlexibleQuestionPopupComponent>("ContextualViews/PopupWindows/OutlinedSimpleFlexibleQuestionPopup", r => popup = r);
            if (popup == null)
            {
                yield break;
            }
            popup.Init(new[] { new SimpleFlexibleQuestionButtonModel { AnswerValue = "Button.Ok", DefaultSelected = true } }, titleKey, content);
            yield return popup.WaitForClose();
        }

        private void RefreshCurrentMenu()
        {
            BaseMenuComponent menu = LastMenu;
            if (menu != null)
            {
                menu.RefreshButtons();
            }
        }

        private void ChangeSeenStateOfSource(SeenState seenState)
        {
            Button button = Context.Source as Button;
            if (button != null)
            {
                StartCoroutine(ValvatroController.Instance.ChangeSeenStateCoroutine(button, seenState));
            }
        }

        /// <summary>
        /// The menu's multi-selection, or else the selected button, one after the other.
        /// </summary>
        private IEnumerator ChangeSeenStateOfSelectionCoroutine(SeenState seenState)
        {
            BaseMenuComponent menu = LastMenu;
            List<Button> buttons = menu != null && menu.MultiSelection.Count > 0
                ? menu.MultiSelection.ToList()
                : new List<Button> { Context.Source as Button };
            foreach (Button button in buttons.Where(b => b != null))
            {
                yield return ValvatroController.Instance.ChangeSeenStateCoroutine(button, seenState);
            }
            if (menu != null)
            {
                menu.MultiSelection.Clear();
            }
        }
    }
}
