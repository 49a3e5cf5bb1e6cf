using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Assets.Scripts.Business;
using Assets.Scripts.Components.Menu;
using Assets.Scripts.Controllers.Applications;
using Assets.Scripts.Models.MenuBar;
using Valvatro.Api.Common;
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

        public void MultipleRemoveFromGroup()
        {
            throw new NotImplementedException();
        }

        public void MultipleSetStateAsSeenOperation()
        {
            StartCoroutine(ChangeSeenStateOfSelectionCoroutine(SeenState.Seen));
        }

        public void MultipleSetStateAsUnseenOperation()
        {
            StartCoroutine(ChangeSeenStateOfSelectionCoroutine(SeenState.NotSeen));
        }

        public void OfflineBackup()
        {
            throw new NotImplementedException();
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

        public void PlayFavouriteScene()
        {
            throw new NotImplementedException();
        }

        public void PlayGroupPlaylist()
        {
            throw new NotImplementedException();
        }

        public void PlaySelected()
        {
            throw new NotImplementedException();
        }

        public void RenameFavouriteScene()
        {
            throw new NotImplementedException();
        }

        public void ReScrapSelected()
        {
            throw new NotImplementedException();
        }

        public void ReScrapToEmptySelected()
        {
            throw new NotImplementedException();
        }

        public void Reset()
        {
            _isSeenOn = false;
            _isOnGoingOn = false;
            _isGroupPlaylistLoop = false;
            _isGroupPlaylistRandom = false;
            Context = new MenuBarContext();
        }

        public void ResetCategories()
        {
            throw new NotImplementedException();
        }

        public void ResetModules()
        {
            throw new NotImplementedException();
        }

        public void ScasErorLoaderShow()
        {
            throw new NotImplementedException();
        }

        public IEnumerator SearchCoroutine(string text)
        {
            throw new NotImplementedException();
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

        public void SelectShowcasedModule()
        {
            throw new NotImplementedException();
        }

        public void SetPictureFromSagaSelected()
        {
            throw new NotImplementedException();
        }

        public void SetPictureSelected()
        {
            throw new NotImplementedException();
        }

        public void SetThisAsGroupPicture()
        {
            throw new NotImplementedException();
        }

        public void ShowNasStats()
        {
            throw new NotImplementedException();
        }

        public void ShowNotificationsCenter()
        {
            throw new NotImplementedException();
        }

        public void ShowOverscanConfigurator()
        {
            throw new NotImplementedException();
        }

        public void ShowRemoteHelper()
        {
            throw new NotImplementedException();
        }

        public void ShowRestrictMode()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Opens the settings popup, which lists the rows of the advanced section.
        /// </summary>
        public void ShowSettings()
        {
            StartCoroutine(Assets.Scripts.Business.Prefabs.Instance.InstanciatePopupComponentWithGrid<Assets.Scripts.Components.Settings.SettingsPopupComponent>(
                "ContextualViews/Settings/SettingsPopup", k => { }));
        }

        public void ShowSortOptions()
        {
            throw new NotImplementedException();
        }

        public void ShowSubscription()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Starts gathering the bonus videos of the selected button.
        /// </summary>
        public void ShowYoutubeBonus()
        {
            var searchBonus = new GameObject("SearchBonus").AddComponent<Youtube.SearchBonusComponent>();
            searchBonus.Source = Context.Source as Valvatro.Api.Common.Button;
        }

        public void SwapServer()
        {
            throw new NotImplementedException();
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

        private void RefreshCurrentMenu()
        {
            BaseMenuComponent menu = MenuManagerComponent.Instance == null ? null : MenuManagerComponent.Instance.LastMenuComponent;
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
            BaseMenuComponent menu = MenuManagerComponent.Instance == null ? null : MenuManagerComponent.Instance.LastMenuComponent;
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
