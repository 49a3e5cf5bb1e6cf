/*
 * Builds the menu-bar entry that opens the scrap-error loader, and supplies a visibility test that
 * hides it when offline or in Integrator or ReadOnly behaviour.
 */
using Assets.Scripts.Business.CrossBarEnums;
using Assets.Scripts.Controllers;
using Assets.Scripts.Models.MenuBar;
using System;

namespace Assets.Scripts.Business.MenuBarOptions
{
    internal class ScrapErrorsOption : IMenuBarOption
    {
        /// <summary>
        /// OnClick is read from RootController.Instance.MenuBar when the item is built, so
        /// replacing the MenuBar later does not change what this item calls.
        /// </summary>
        public MenuBarItem GetMenuBarItem(MenuBarContextsEnum context, MenuBarItemsEnum type)
        {
            return new MenuBarItem
            {
                ItemType = MenuBarItemTypes.ScrapErrors,
                Label = "MainToScrap.Empty",
                LogoResources = "ContextualViews/icons/128x128/x-to-identify",
                OnClick = RootController.Instance.MenuBar.ScasErorLoaderShow,
                IsVisible = IsVisible(context, type)
            };
        }

        public Func<bool> IsVisible(MenuBarContextsEnum context, MenuBarItemsEnum type)
        {
            // The returned delegate reads configuration and behaviour again on every call, so
            // visibility follows state changes made after the item was built.
            return () =>
            {
                if (ValvatroBusiness.Instance.Configuration.IsOffline)
                {
                    return false;
                }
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
