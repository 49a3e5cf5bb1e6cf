/*
 * Builds the offline-mode button wired to the menu bar's OfflineBackup action. Its visibility
 * closure shows the item in every context unless the configuration is already offline or the
 * behaviour mode is one of the two read-only modes. The check runs each time the closure is
 * invoked.
 */
using System;
using Assets.Scripts.Business.CrossBarEnums;
using Assets.Scripts.Controllers;
using Assets.Scripts.Models.MenuBar;

namespace Assets.Scripts.Business.MenuBarOptions
{
    internal class OfflineBackupOption : IMenuBarOption
    {
        public MenuBarItem GetMenuBarItem(MenuBarContextsEnum context, MenuBarItemsEnum type)
        {
            return new MenuBarItem
            {
                ItemType = MenuBarItemTypes.Button,
                Label = "CrossBar.OfflineMode",
                LogoResources = "ContextualViews/icons/128x128/offline-mode",
                OnClick = RootController.Instance.MenuBar.OfflineBackup,
                IsVisible = IsVisible(context, type)
            };
        }

        /// <summary>
        /// Neither context nor type affects the result; only the offline flag and behaviour mode
        /// read at call time do.
        /// </summary>
        public Func<bool> IsVisible(MenuBarContextsEnum context, MenuBarItemsEnum type)
        {
            return () =>
            {
                // The item hides once offline mode is active, so it can only be offered while
                // online.
                if (ValvatroBusiness.Instance.Configuration.IsOffline)
                    return false;
                ValvatroBehaviourModeEnum behaviourMode = ValvatroBusiness.Instance.CurrentBehaviour;
                if (behaviourMode == ValvatroBehaviourModeEnum.ReadOnly ||
                    behaviourMode == ValvatroBehaviourModeEnum.ReadOnlyWithImagesSetting)
                    return false;
                return true;
            };
        }
    }
}
