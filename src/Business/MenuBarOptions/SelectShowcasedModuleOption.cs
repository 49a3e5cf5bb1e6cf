/*
 * Builds the button that calls SelectShowcasedModule, and shows it only on the main menu, while
 * online and outside ReadOnly behaviour.
 */
using System;
using Assets.Scripts.Controllers;
using Assets.Scripts.Business.CrossBarEnums;
using Assets.Scripts.Components.Menu;
using Assets.Scripts.Models.MenuBar;

namespace Assets.Scripts.Business.MenuBarOptions {
    internal class SelectShowcasedModuleOption : IMenuBarOption {
        public MenuBarItem GetMenuBarItem(MenuBarContextsEnum context, MenuBarItemsEnum type) {
            return new MenuBarItem {
                ItemType = MenuBarItemTypes.Button,
                Label = "Modules.SelectShowcasedModule",
                OnClick = RootController.Instance.MenuBar.SelectShowcasedModule,
                LogoResources = "ContextualViews/icons/128x128/add-module-in-showcase",
                IsVisible = IsVisible(context, type)
            };
        }

        public Func<bool> IsVisible(MenuBarContextsEnum context, MenuBarItemsEnum type) {
            return () => {
                // Behaviour is tested before the offline flag here; the order does not change the
                // result, because both tests can only return false.
                switch (ValvatroBusiness.Instance.CurrentBehaviour) {
                    case ValvatroBehaviourModeEnum.ReadOnly:
                        return false;
                }
                if (ValvatroBusiness.Instance.Configuration.IsOffline) {
                    return false;
                }
                // Once behaviour and connection pass, visibility depends only on whether
                // MenuManagerComponent reports the current menu as the main menu.
                return MenuManagerComponent.Instance.IsCurrentMenuIsMainMenu;
            };
        }
    }
}
