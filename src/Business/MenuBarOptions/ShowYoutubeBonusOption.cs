/*
 * Builds the bonus-content button wired to MenuBar.ShowYoutubeBonus; its visibility test returns
 * false for every context and state.
 */
using Assets.Scripts.Business.CrossBarEnums;
using Assets.Scripts.Controllers;
using Assets.Scripts.Models.MenuBar;
using System;

namespace Assets.Scripts.Business.MenuBarOptions
{
    internal class ShowYoutubeBonusOption : IMenuBarOption
    {
        public MenuBarItem GetMenuBarItem(MenuBarContextsEnum context, MenuBarItemsEnum type)
        {
            // The item is still built in full, so the click handler is taken from
            // RootController.Instance.MenuBar even though the entry reports itself hidden.
            return new MenuBarItem
            {
                ItemType = MenuBarItemTypes.Button,
                Label = "ContextMenu.YoutubeBonusContent",
                LogoResources = "ContextualViews/icons/128x128/bonus-extras",
                OnClick = RootController.Instance.MenuBar.ShowYoutubeBonus,
                IsVisible = IsVisible(context, type)
            };
        }

        public Func<bool> IsVisible(MenuBarContextsEnum context, MenuBarItemsEnum type)
        {
            return () =>
            {
                return false;
            };
        }
    }
}
