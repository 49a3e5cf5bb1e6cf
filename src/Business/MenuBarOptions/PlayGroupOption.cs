/*
 * Builds the "play group" button wired to PlayGroupPlaylist. It is visible on a custom group
 * button or while the last open menu is the custom group menu. It has no offline or behaviour-mode
 * checks.
 */
using System;
using Assets.Scripts.Business.CrossBarEnums;
using Assets.Scripts.Components.Menu;
using Assets.Scripts.Controllers;
using Assets.Scripts.Models.MenuBar;
using Valvatro.Api.Common;

namespace Assets.Scripts.Business.MenuBarOptions
{
    class PlayGroupOption : IMenuBarOption
    {
        public MenuBarItem GetMenuBarItem(MenuBarContextsEnum context, MenuBarItemsEnum type)
        {
            return new MenuBarItem
            {
                ItemType = MenuBarItemTypes.Button,
                Label = "Groups.Play",
                LogoResources = "ContextualViews/icons/128x128/play-group",
                OnClick = RootController.Instance.MenuBar.PlayGroupPlaylist,
                IsVisible = IsVisible(context, type)
            };
        }

        /// <summary>
        /// The context is captured at build time, while the menu lookup runs on each call.
        /// </summary>
        public Func<bool> IsVisible(MenuBarContextsEnum context, MenuBarItemsEnum type)
        {
            // The || short-circuits, so a custom group button returns true without touching the
            // menu manager. Other contexts dereference the last menu and its model directly.
            return () => context == MenuBarContextsEnum.CustomGroupButton ||
                         MenuManagerComponent.Instance.LastMenuComponent.MenuModel.Code == MenuCode.CustomGroupMenu;
        }
    }
}
