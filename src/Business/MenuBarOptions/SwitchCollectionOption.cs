/*
 * Builds the collection-swap button wired to MenuBar.SwapServer. It is shown while online, outside
 * Integrator behaviour, to users flagged as admin or tester.
 */
using Assets.Scripts.Business.CrossBarEnums;
using Assets.Scripts.Controllers;
using Assets.Scripts.Models.MenuBar;
using System;

namespace Assets.Scripts.Business.MenuBarOptions
{
    internal class SwitchCollectionOption : IMenuBarOption
    {
        public MenuBarItem GetMenuBarItem(MenuBarContextsEnum context, MenuBarItemsEnum type)
        {
            return new MenuBarItem
            {
                ItemType = MenuBarItemTypes.Button,
                Label = "CrossBar.SwapCollection",
                LogoResources = "ContextualViews/icons/256x256/change-collection",
                OnClick = RootController.Instance.MenuBar.SwapServer,
                IsVisible = IsVisible(context, type)
            };
        }

        public Func<bool> IsVisible(MenuBarContextsEnum context, MenuBarItemsEnum type)
        {
            return () =>
            {
                if (ValvatroBusiness.Instance.Configuration.IsOffline)
                {
                    return false;
                }
                // Only Integrator is excluded here, so ReadOnly behaviour still reaches the role
                // check, unlike the settings and picture options.
                switch (ValvatroBusiness.Instance.CurrentBehaviour)
                {
                    case ValvatroBehaviourModeEnum.Integrator:
                        return false;
                }
                // The role flag is read from ValvatroBusiness on each call, so a role change takes
                // effect the next time visibility is evaluated.
                return ValvatroBusiness.Instance.IsCurrentUserAdminOrTester;
            };
        }
    }
}
