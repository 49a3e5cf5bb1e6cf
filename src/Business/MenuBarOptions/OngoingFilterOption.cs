/*
 * Builds the "ongoing" sort-filter toggle whose value changes go to OngoingValueChanged, with IsOn
 * taken from the menu bar. Its visibility closure looks at the most recently added menu and shows
 * the toggle only when that menu allows button filtering and is not a sub-navigation, module or
 * hierarchy menu. Unlike the button options, it does not consult offline or behaviour mode.
 */
using System;
using System.Linq;
using Assets.Scripts.Business.CrossBarEnums;
using Assets.Scripts.Components.Menu;
using Assets.Scripts.Controllers;
using Assets.Scripts.Models.MenuBar;
using Valvatro.Api.Common;

namespace Assets.Scripts.Business.MenuBarOptions
{
    internal class OngoingFilterOption : IMenuBarOption
    {
        public MenuBarItem GetMenuBarItem(MenuBarContextsEnum context, MenuBarItemsEnum type)
        {
            return new MenuBarItem
            {
                ItemType = MenuBarItemTypes.Toggle,
                Label = "SortFilter.Ongoing",
                OnToggleValueChange = RootController.Instance.MenuBar.OngoingValueChanged,
                IsOn = RootController.Instance.MenuBar.IsOnGoingOn,
                IsVisible = IsVisible(context, type)
            };
        }

        public Func<bool> IsVisible(MenuBarContextsEnum context, MenuBarItemsEnum type)
        {
            return () =>
            {
                // LastOrDefault returns null when no menus are open, which the next test turns
                // into a hidden toggle.
                BaseMenuComponent menuComponent = MenuManagerComponent.Instance.Menus.LastOrDefault();
                if (menuComponent == null)
                    return false;
                // A menu that cannot filter its buttons never gets the toggle, whatever its name.
                if (!menuComponent.CanFilterButtons)
                    return false;

                // These three navigation-style menus are excluded by name even when they allow
                // filtering.
                if (menuComponent.MenuModel.Name == MenuName.SubNavigation ||
                    menuComponent.MenuModel.Name == MenuName.ModuleMenu ||
                    menuComponent.MenuModel.Name == MenuName.HierarchyMenu)
                    return false;

                return true;
            };
        }
    }
}
