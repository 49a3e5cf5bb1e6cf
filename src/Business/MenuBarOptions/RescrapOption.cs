/*
 * Builds the rescrape button wired to ReScrapSelected. Its visibility closure hides the item
 * offline and in plain read-only mode. Otherwise it shows the item for movie, TV show and episode
 * contexts, but not for favourite scenes or search results.
 */
using System;
using Assets.Scripts.Business.CrossBarEnums;
using Assets.Scripts.Controllers;
using Assets.Scripts.Models.MenuBar;

namespace Assets.Scripts.Business.MenuBarOptions
{
    class RescrapOption : IMenuBarOption
    {
        public MenuBarItem GetMenuBarItem(MenuBarContextsEnum context, MenuBarItemsEnum type)
        {
            return new MenuBarItem
            {
                ItemType = MenuBarItemTypes.Button,
                Label = "ContextMenu.Scrap",
                LogoResources = "ContextualViews/icons/128x128/rescrap",
                OnClick = RootController.Instance.MenuBar.ReScrapSelected,
                IsVisible = IsVisible(context, type)
            };
        }

        /// <summary>
        /// Context is captured at build time, while the offline and mode checks are repeated on
        /// each call.
        /// </summary>
        public Func<bool> IsVisible(MenuBarContextsEnum context, MenuBarItemsEnum type)
        {
            return () =>
            {
                if (ValvatroBusiness.Instance.Configuration.IsOffline)
                    return false;
                ValvatroBehaviourModeEnum behaviourMode = ValvatroBusiness.Instance.CurrentBehaviour;
                // ReadOnlyWithImagesSetting is not excluded here, so in that mode the decision
                // falls to the context switch.
                if (behaviourMode == ValvatroBehaviourModeEnum.ReadOnly)
                    return false;
                // For example, TVShowEpisodeSynopsis returns true, while FavouriteSceneButton,
                // which the play and ongoing items accept, returns false.
                switch (context)
                {
                    case MenuBarContextsEnum.MovieSynopsis:
                    case MenuBarContextsEnum.MovieButton:
                    case MenuBarContextsEnum.MovieButtonInGroup:
                    case MenuBarContextsEnum.TvShowButton:
                    case MenuBarContextsEnum.TVShowEpisodeButton:
                    case MenuBarContextsEnum.TVShowEpisodeSynopsis:
                        return true;
                    default:
                        return false;
                }
            };
        }
    }
}
