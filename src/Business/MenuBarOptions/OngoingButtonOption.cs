/*
 * Builds the "ongoing" state button wired to OnGoingSelected. Its visibility closure hides the
 * item offline and in plain read-only mode. Otherwise it shows the item only for movie, TV show,
 * episode and favourite-scene contexts. Context is captured when the item is built, and the global
 * checks are repeated each time the closure runs.
 */
using System;
using Assets.Scripts.Business.CrossBarEnums;
using Assets.Scripts.Controllers;
using Assets.Scripts.Models.MenuBar;

namespace Assets.Scripts.Business.MenuBarOptions
{
    class OngoingButtonOption : IMenuBarOption
    {
        public MenuBarItem GetMenuBarItem(MenuBarContextsEnum context, MenuBarItemsEnum type)
        {
            return new MenuBarItem
            {
                ItemType = MenuBarItemTypes.Button,
                Label = "ContextMenu.OnGoing",
                LogoResources = "ContextualViews/icons/128x128/state-ongoing",
                OnClick = RootController.Instance.MenuBar.OnGoingSelected,
                IsVisible = IsVisible(context, type)
            };
        }

        /// <summary>
        /// The context captured here is fixed for the life of the item; only the offline and
        /// behaviour checks can change between calls.
        /// </summary>
        public Func<bool> IsVisible(MenuBarContextsEnum context, MenuBarItemsEnum type)
        {
            return () =>
            {
                if (ValvatroBusiness.Instance.Configuration.IsOffline)
                    return false;
                ValvatroBehaviourModeEnum behaviourMode = ValvatroBusiness.Instance.CurrentBehaviour;
                // Only ReadOnly hides the item here. ReadOnlyWithImagesSetting falls through to
                // the context switch, unlike most options in this folder.
                if (behaviourMode == ValvatroBehaviourModeEnum.ReadOnly)
                    return false;
                // For example, TvShowButton returns true, while SearchMediaButton or any context
                // not listed returns false.
                switch (context)
                {
                    case MenuBarContextsEnum.MovieButton:
                    case MenuBarContextsEnum.MovieButtonInGroup:
                    case MenuBarContextsEnum.MovieSynopsis:
                    case MenuBarContextsEnum.TvShowButton:
                    case MenuBarContextsEnum.TVShowEpisodeButton:
                    case MenuBarContextsEnum.TVShowEpisodeSynopsis:
                    case MenuBarContextsEnum.FavouriteSceneButton:
                        return true;
                    default:
                        return false;
                }
            };
        }
    }
}
