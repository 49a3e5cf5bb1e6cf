/*
 * Provides the seen filter toggle and hides it unless the menu on top of the stack allows button
 * filtering and is not one of the three seen-button menus.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using Assets.Scripts.Controllers;
using Assets.Scripts.Business.CrossBarEnums;
using Assets.Scripts.Models.MenuBar;
using Assets.Scripts.Components.Menu;

namespace Assets.Scripts.Business.MenuBarOptions {
    internal class SeenFilterOption : IMenuBarOption {
        public MenuBarItem GetMenuBarItem(MenuBarContextsEnum context, MenuBarItemsEnum type) {
            return new MenuBarItem {
                ItemType = MenuBarItemTypes.Toggle,
                Label = "SortFilter.Seen",
                OnToggleValueChange = RootController.Instance.MenuBar.SeenValueChanged,
                IsOn = RootController.Instance.MenuBar.IsSeenOn,
                IsVisible = IsVisible(context, type)
            };
        }

        public Func<bool> IsVisible(MenuBarContextsEnum context, MenuBarItemsEnum type) {
            return () => {
                // The last entry of Menus is treated as the current menu; LastOrDefault yields
                // null on an empty list, and that null hides the toggle instead of throwing.
                var currentMenu = MenuManagerComponent.Instance.Menus.LastOrDefault();
                if (currentMenu == null) return false;
                if (!currentMenu.CanFilterButtons) return false;
                if (currentMenu.MenuModel.Name == Valvatro.Api.Common.MenuName.SeenButtonsGroup ||
                    currentMenu.MenuModel.Name == Valvatro.Api.Common.MenuName.SeenButtonsInGroupButton ||
                    currentMenu.MenuModel.Name == Valvatro.Api.Common.MenuName.SeenButtons)
                    return false;
                return true;
            };
        }
    }
}
