/*
 * Builds the play button wired to PlaySelected, visible for movie, search result, TV show, episode
 * and favourite-scene contexts. Its closure depends only on the captured context, so for a given
 * item it returns the same answer on every call. It does not check offline or behaviour mode.
 */
using System;
using Assets.Scripts.Business.CrossBarEnums;
using Assets.Scripts.Controllers;
using Assets.Scripts.Models.MenuBar;

namespace Assets.Scripts.Business.MenuBarOptions
{
    class PlayMediaOption : IMenuBarOption
    {
        public MenuBarItem GetMenuBarItem(MenuBarContextsEnum context, MenuBarItemsEnum type)
        {
            return new MenuBarItem
            {
                ItemType = MenuBarItemTypes.Button,
                Label = "ContextMenu.Play",
                LogoResources = "ContextualViews/icons/128x128/play",
                OnClick = RootController.Instance.MenuBar.PlaySelected,
                IsVisible = IsVisible(context, type)
            };
        }

        /// <summary>
        /// Unlike OngoingButtonOption, this list includes SearchMediaButton and has no read-only or
        /// offline gate.
        /// </summary>
        public Func<bool> IsVisible(MenuBarContextsEnum context, MenuBarItemsEnum type)
        {
            return () =>
            {
                // For example, MovieSynopsis returns true. CustomGroupButton is not listed, so it
                // falls out of the switch to false.
                switch (context)
                {
                    case MenuBarContextsEnum.MovieButton:
                    case MenuBarContextsEnum.MovieButtonInGroup:
                    case MenuBarContextsEnum.MovieSynopsis:
                    case MenuBarContextsEnum.SearchMediaButton:
                    case MenuBarContextsEnum.TvShowButton:
                    case MenuBarContextsEnum.TVShowEpisodeButton:
                    case MenuBarContextsEnum.TVShowEpisodeSynopsis:
                    case MenuBarContextsEnum.FavouriteSceneButton:
                        return true;
                }
                return false;
            };
        }
    }
}
