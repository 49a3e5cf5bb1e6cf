/*
 * Defines a search button whose click starts the menu bar's SearchCoroutine with an empty string;
 * its visibility test returns false in every context and state.
 */
using Assets.Scripts.Business.CrossBarEnums;
using Assets.Scripts.Controllers;
using Assets.Scripts.Models.MenuBar;
using System;

namespace Assets.Scripts.Business.MenuBarOptions
{
    internal class SearchOption : IMenuBarOption
    {
        public MenuBarItem GetMenuBarItem(MenuBarContextsEnum context, MenuBarItemsEnum type)
        {
            return new MenuBarItem
            {
                ItemType = MenuBarItemTypes.Button,
                OnClick = () => RootController.Instance.MenuBar.SearchCoroutine(""),
                Label = "CrossBar.Search",
                LogoResources = "ContextualViews/icons/128x128/search",
                IsVisible = IsVisible(context, type)
            };
        }

        public Func<bool> IsVisible(MenuBarContextsEnum context, MenuBarItemsEnum type)
        {
            return () => false;
        }
    }
}
