/*
 * Builds the manual-scrape button wired to ReScrapToEmptySelected. Its visibility closure hides
 * the item offline or in either read-only mode. Otherwise it limits the item to movie contexts
 * only. Its context list is narrower than RescrapOption's, which also covers TV shows and
 * episodes.
 */
using System;
using Assets.Scripts.Business.CrossBarEnums;
using Assets.Scripts.Controllers;
using Assets.Scripts.Models.MenuBar;

namespace Assets.Scripts.Business.MenuBarOptions
{
    class RescrapToEmptyOption : IMenuBarOption
    {
        public MenuBarItem GetMenuBarItem(MenuBarContextsEnum context, MenuBarItemsEnum type)
        {
            return new MenuBarItem
            {
                ItemType = MenuBarItemTypes.Button,
                Label = "UnscrapedView.ManualScrap",
                LogoResources = "ContextualViews/icons/128x128/create-without-identify",
                OnClick = RootController.Instance.MenuBar.ReScrapToEmptySelected,
                IsVisible = IsVisible(context, type)
            };
        }

        /// <summary>
        /// The closure repeats the offline and mode checks on each call; the context result is
        /// fixed once the item is built.
        /// </summary>
        public Func<bool> IsVisible(MenuBarContextsEnum context, MenuBarItemsEnum type)
        {
            return () =>
            {
                if (ValvatroBusiness.Instance.Configuration.IsOffline)
                    return false;
                ValvatroBehaviourModeEnum behaviourMode = ValvatroBusiness.Instance.CurrentBehaviour;
                if (behaviourMode == ValvatroBehaviourModeEnum.ReadOnly ||
                    behaviourMode == ValvatroBehaviourModeEnum.ReadOnlyWithImagesSetting)
                    return false;
                // Only the three movie contexts pass. TvShowButton, for instance, returns false
                // even though RescrapOption accepts it.
                switch (context)
                {
                    case MenuBarContextsEnum.MovieSynopsis:
                    case MenuBarContextsEnum.MovieButton:
                    case MenuBarContextsEnum.MovieButtonInGroup:
                        return true;
                    default:
                        return false;
                }
            };
        }
    }
}
