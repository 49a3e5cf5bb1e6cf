/*
 * Builds a notifications-center button wired to ShowNotificationsCenter. Its visibility predicate
 * always returns false, so the item never shows while this predicate is used.
 */
using System;
using Assets.Scripts.Business.CrossBarEnums;
using Assets.Scripts.Controllers;
using Assets.Scripts.Models.MenuBar;

namespace Assets.Scripts.Business.MenuBarOptions
{
    class NotificationsCenterOption : IMenuBarOption
    {
        public MenuBarItem GetMenuBarItem(MenuBarContextsEnum context, MenuBarItemsEnum type)
        {
            return new MenuBarItem
            {
                ItemType = MenuBarItemTypes.Button,
                Label = "CrossBar.NotificationsCenter",
                LogoResources = "ContextualViews/icons/128x128/notification-center",
                OnClick = RootController.Instance.MenuBar.ShowNotificationsCenter,
                IsVisible = IsVisible(context, type)
            };
        }

        /// <summary>
        /// The context and type arguments are accepted only to fit IMenuBarOption. The returned
        /// closure is constant.
        /// </summary>
        public Func<bool> IsVisible(MenuBarContextsEnum context, MenuBarItemsEnum type)
        {
            return () => false;
        }
    }
}
