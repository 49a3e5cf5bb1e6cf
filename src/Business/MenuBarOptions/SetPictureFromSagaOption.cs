/*
 * Builds the change-picture button that calls SetPictureFromSagaSelected. It is visible only for a
 * movie button inside a group, while online and outside Integrator and ReadOnly behaviour.
 */
using Assets.Scripts.Business.CrossBarEnums;
using Assets.Scripts.Controllers;
using Assets.Scripts.Models.MenuBar;
using System;

namespace Assets.Scripts.Business.MenuBarOptions
{
    internal class SetPictureFromSagaOption : IMenuBarOption
    {
        public MenuBarItem GetMenuBarItem(MenuBarContextsEnum context, MenuBarItemsEnum type)
        {
            return new MenuBarItem
            {
                ItemType = MenuBarItemTypes.Button,
                Label = "Groups.SetPictureFromSaga",
                LogoResources = "ContextualViews/icons/128x128/change-the-picture",
                OnClick = RootController.Instance.MenuBar.SetPictureFromSagaSelected,
                IsVisible = IsVisible(context, type)
            };
        }

        public Func<bool> IsVisible(MenuBarContextsEnum context, MenuBarItemsEnum type)
        {
            // The delegate reads configuration and behaviour again at each call and keeps the
            // context captured from GetMenuBarItem.
            return () =>
            {
                if (ValvatroBusiness.Instance.Configuration.IsOffline)
                {
                    return false;
                }
                // This switch has no default, so any behaviour other than the two listed continues
                // to the context check.
                switch (ValvatroBusiness.Instance.CurrentBehaviour)
                {
                    case ValvatroBehaviourModeEnum.Integrator:
                    case ValvatroBehaviourModeEnum.ReadOnly:
                        return false;
                }
                // MovieButtonInGroup is the only context that shows the entry; every other context
                // returns false.
                switch (context)
                {
                    case MenuBarContextsEnum.MovieButtonInGroup:
                        return true;
                    default:
                        return false;
                }
            };
        }
    }
}
