using System;
using System.Collections;
using UnityEngine;
using Assets.Scripts.Models.MenuBar;

namespace Assets.Scripts.Components
{
    public abstract class AbstractContextualBarComponent : MonoBehaviour
    {
        public bool AutoUseFourCC()
        {
            throw new NotImplementedException();
        }

        public void GroupPlaylistLoopingChanged(bool value)
        {
            throw new NotImplementedException();
        }

        public void GroupPlaylistRandomChanged(bool value)
        {
            throw new NotImplementedException();
        }

        public bool IsAnimatedBackgroundEnabled()
        {
            throw new NotImplementedException();
        }

        public void IsAnimatedBackgroundEnabledValueChanged(bool value)
        {
            throw new NotImplementedException();
        }

        public bool IsGroupPlaylistLoop()
        {
            throw new NotImplementedException();
        }

        public bool IsGroupPlaylistRandom()
        {
            throw new NotImplementedException();
        }

        public bool IsOnGoingOn()
        {
            throw new NotImplementedException();
        }

        public bool IsSeenOn()
        {
            throw new NotImplementedException();
        }

        public void MultipleRemoveFromGroup()
        {
            throw new NotImplementedException();
        }

        public void MultipleSetStateAsSeenOperation()
        {
            throw new NotImplementedException();
        }

        public void MultipleSetStateAsUnseenOperation()
        {
            throw new NotImplementedException();
        }

        public void OfflineBackup()
        {
            throw new NotImplementedException();
        }

        public void OnGoingSelected()
        {
            throw new NotImplementedException();
        }

        public void OngoingValueChanged(bool value)
        {
            throw new NotImplementedException();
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
            throw new NotImplementedException();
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
            throw new NotImplementedException();
        }

        public void SeenValueChanged(bool value)
        {
            throw new NotImplementedException();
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

        public void ShowSettings()
        {
            throw new NotImplementedException();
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
            throw new NotImplementedException();
        }

        public MenuBarContext Context { get; set; }
    }
}
