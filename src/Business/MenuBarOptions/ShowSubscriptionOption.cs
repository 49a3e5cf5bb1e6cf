/*
 * Builds the subscription button wired to MenuBar.ShowSubscription, and shows it only while the
 * current user is in trial mode.
 */
using Assets.Scripts.Business.CrossBarEnums;
using Assets.Scripts.Controllers;
using Assets.Scripts.Models.MenuBar;
using System;

namespace Assets.Scripts.Business.MenuBarOptions
{
    public class ShowSubscriptionOption : IMenuBarOption
    {
        public MenuBarItem GetMenuBarItem(MenuBarContextsEnum context, MenuBarItemsEnum type)
        {
            return new MenuBarItem
            {
                ItemType = MenuBarItemTypes.Button,
                Label = "ContextMenu.ShowSubscription",
                LogoResources = "ContextualViews/icons/128x128/about-valvatro",
                OnClick = RootController.Instance.MenuBar.ShowSubscription,
                IsVisible = IsVisible(context, type)
            };
        }

        public Func<bool> IsVisible(MenuBarContextsEnum context, MenuBarItemsEnum type)
        {
            // No offline, behaviour or context check applies here; the trial flag is read again on
            // each call of the delegate.
            return () =>  ValvatroBusiness.Instance.IsCurrentUserInTrialMode;
        }
    }
}
