/*
 * Builds the remote-control helper button wired to ShowRemoteHelper. It is visible in every
 * context, because its predicate always returns true.
 */
using System;
using Assets.Scripts.Business.CrossBarEnums;
using Assets.Scripts.Controllers;
using Assets.Scripts.Models.MenuBar;

namespace Assets.Scripts.Business.MenuBarOptions
{
    class RemoteHelperOption : IMenuBarOption
    {
        public MenuBarItem GetMenuBarItem(MenuBarContextsEnum context, MenuBarItemsEnum type)
        {
            return new MenuBarItem
            {
                ItemType = MenuBarItemTypes.Button,
                Label = "CrossBar.ShowTelHelper",
                LogoResources = "ContextualViews/icons/128x128/help-rc",
                OnClick = RootController.Instance.MenuBar.ShowRemoteHelper,
                IsVisible = IsVisible(context, type)
            };
        }

        /// <summary>
        /// Context and type are accepted only to satisfy IMenuBarOption.
        /// </summary>
        public Func<bool> IsVisible(MenuBarContextsEnum context, MenuBarItemsEnum type)
        {
            // No mode, offline or menu check applies, so even read-only and offline sessions show
            // this item.
            return () => true;
        }
    }
}
