/*
 * Builds the button that opens the sort options. It is labelled with the current sort method and
 * visible only when the current menu allows ordering and has a sort method set.
 */
using System;
using System.Linq;
using Assets.Scripts.Controllers;
using Assets.Scripts.Business.CrossBarEnums;
using Assets.Scripts.Components.Menu;
using Assets.Scripts.Models.MenuBar;

namespace Assets.Scripts.Business.MenuBarOptions {
    internal class SortOption : IMenuBarOption {
        public MenuBarItem GetMenuBarItem(MenuBarContextsEnum context, MenuBarItemsEnum type) {
            return new MenuBarItem {
                ItemType = MenuBarItemTypes.Button,
                Label = "Sort." + MenuManagerComponent.Instance.LastMenuComponent.SortMethod,
                LogoResources = "ContextualViews/icons/128x128/sorting",
                OnClick = RootController.Instance.MenuBar.ShowSortOptions,
                IsVisible = IsVisible(context, type)
            };
        }

        public Func<bool> IsVisible(MenuBarContextsEnum context, MenuBarItemsEnum type) {
            return () => {
                var currentMenu = MenuManagerComponent.Instance.Menus.LastOrDefault();
                if (currentMenu == null) return false;
                if (!currentMenu.CanOrderButtons) return false;
                // A null, empty or whitespace SortMethod hides the button, which also covers the
                // bare "Sort." label that a null method would produce.
                return !string.IsNullOrWhiteSpace(MenuManagerComponent.Instance.LastMenuComponent.SortMethod);
            };
        }
    }
}
