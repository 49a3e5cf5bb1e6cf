/*
 * Builds the settings button wired to MenuBar.ShowSettings, visible in every context while online
 * and outside Integrator and ReadOnly behaviour.
 */
using Assets.Scripts.Business.CrossBarEnums;
using Assets.Scripts.Controllers;
using Assets.Scripts.Models.MenuBar;
using System;

namespace Assets.Scripts.Business.MenuBarOptions
{
    internal class SettingsOption : IMenuBarOption
    {
        public MenuBarItem GetMenuBarItem(MenuBarContextsEnum context, MenuBarItemsEnum type)
        {
            return new MenuBarItem
            {
                ItemType = MenuBarItemTypes.Button,
                Label = "CrossBar.Settings",
                LogoResources = "ContextualViews/icons/128x128/settings",
                OnClick = RootController.Instance.MenuBar.ShowSettings,
                IsVisible = IsVisible(context, type)
            };
        }

        /// <summary>
        /// The visibility test ignores the context and type arguments; only connection and
        /// behaviour mode matter.
        /// </summary>
        public Func<bool> IsVisible(MenuBarContextsEnum context, MenuBarItemsEnum type)
        {
            return () =>
            {
                if (ValvatroBusiness.Instance.Configuration.IsOffline)
                {
                    return false;
                }
                // Example: online with ReadOnly behaviour returns false; online with any behaviour
                // not listed reaches the default and returns true.
                switch (ValvatroBusiness.Instance.CurrentBehaviour)
                {
                    case ValvatroBehaviourModeEnum.Integrator:
                    case ValvatroBehaviourModeEnum.ReadOnly:
                        return false;
                    default:
                        return true;
                }
            };
        }
    }
}
