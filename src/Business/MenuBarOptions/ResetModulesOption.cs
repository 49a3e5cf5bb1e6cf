/*
 * Builds the reset-modules button wired to ResetModules. Its visibility closure hides the item in
 * either read-only mode or offline. Otherwise it shows the item only while the modules component
 * reports itself as focused. The context and type arguments are not consulted.
 */
using System;
using Assets.Scripts.Business.CrossBarEnums;
using Assets.Scripts.Components;
using Assets.Scripts.Controllers;
using Assets.Scripts.Models.MenuBar;

namespace Assets.Scripts.Business.MenuBarOptions
{
    class ResetModulesOption : IMenuBarOption
    {
        public MenuBarItem GetMenuBarItem(MenuBarContextsEnum context, MenuBarItemsEnum type)
        {
            return new MenuBarItem
            {
                ItemType = MenuBarItemTypes.Button,
                Label = "Modules.ResetModules",
                OnClick = RootController.Instance.MenuBar.ResetModules,
                LogoResources = "ContextualViews/icons/128x128/reset-modules",
                IsVisible = IsVisible(context, type)
            };
        }

        /// <summary>
        /// All three checks are re-read on each call, so focus changes are picked up without
        /// rebuilding the item.
        /// </summary>
        public Func<bool> IsVisible(MenuBarContextsEnum context, MenuBarItemsEnum type)
        {
            return () =>
            {
                // The behaviour check comes before the offline check here, but both return false,
                // so the order does not change the result.
                ValvatroBehaviourModeEnum behaviourMode = ValvatroBusiness.Instance.CurrentBehaviour;
                if (behaviourMode == ValvatroBehaviourModeEnum.ReadOnly ||
                    behaviourMode == ValvatroBehaviourModeEnum.ReadOnlyWithImagesSetting)
                    return false;
                if (ValvatroBusiness.Instance.Configuration.IsOffline)
                    return false;

                // Visibility follows focus on the modules component reached through its static
                // Instance.
                if (!ModulesComponent.Instance.IsCurrentlyFocused())
                    return false;
                return true;
            };
        }
    }
}
