/*
 * Builds the menu-bar button that runs the menu bar's MultipleRemoveFromGroup action and decides
 * when that button may appear. GetMenuBarItem wires the click handler and stores the predicate
 * from IsVisible. The predicate is a closure, so it reads the offline flag, behaviour mode and
 * open menus each time it runs, not once when the item is built.
 */
using System;
using Assets.Scripts.Business.CrossBarEnums;
using Assets.Scripts.Components.Menu;
using Assets.Scripts.Controllers;
using Assets.Scripts.Models.MenuBar;
using Valvatro.Api.Common;

namespace Assets.Scripts.Business.MenuBarOptions
{
    class MultipleRemoveFromGroupOption : IMenuBarOption
    {
        /// <summary>
        /// The click handler is bound to the menu bar reached through RootController.Instance when
        /// the item is created.
        /// </summary>
        public MenuBarItem GetMenuBarItem(MenuBarContextsEnum context, MenuBarItemsEnum type)
        {
            return new MenuBarItem
            {
                ItemType = MenuBarItemTypes.Button,
                Label = "Groups.RemoveFromGroup",
                LogoResources = "ContextualViews/icons/128x128/multiple-remove",
                OnClick = RootController.Instance.MenuBar.MultipleRemoveFromGroup,
                IsVisible = IsVisible(context, type)
            };
        }

        /// <summary>
        /// Checks run in order: offline, read-only modes, the custom group button context, then the
        /// last open menu. The first check that fails hides the item.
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
                // A custom group button shows the item whatever menu is open, so this test comes
                // before any menu-manager lookup.
                if (context == MenuBarContextsEnum.CustomGroupButton)
                    return true;

                if (MenuManagerComponent.Instance == null)
                    return false;
                // The null-conditional chain turns a missing last menu or model into null, which
                // never equals CustomGroupMenu, so the item hides.
                return MenuManagerComponent.Instance.LastMenuComponent?.MenuModel?.Code == MenuCode.CustomGroupMenu;
            };
        }
    }
}
