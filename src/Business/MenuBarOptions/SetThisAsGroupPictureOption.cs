/*
 * Builds the button that calls SetThisAsGroupPicture. It is shown only for a movie button inside a
 * group, while online and outside Integrator and ReadOnly behaviour.
 */
using Assets.Scripts.Business.CrossBarEnums;
using Assets.Scripts.Controllers;
using Assets.Scripts.Models.MenuBar;
using System;

namespace Assets.Scripts.Business.MenuBarOptions
{
    internal class SetThisAsGroupPictureOption : IMenuBarOption
    {
        public MenuBarItem GetMenuBarItem(MenuBarContextsEnum context, MenuBarItemsEnum type)
        {
            // The icon and visibility rules match SetPictureFromSagaOption; only the label and the
            // click handler differ.
            return new MenuBarItem
            {
                ItemType = MenuBarItemTypes.Button,
                Label = "Groups.SetThisAsGroupPicture",
                LogoResources = "ContextualViews/icons/128x128/change-the-picture",
                OnClick = RootController.Instance.MenuBar.SetThisAsGroupPicture,
                IsVisible = IsVisible(context, type)
            };
        }

        public Func<bool> IsVisible(MenuBarContextsEnum context, MenuBarItemsEnum type)
        {
            // The delegate runs later, so it reflects the configuration and behaviour at the
            // moment it is called, not at build time.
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
                }
                // Any context except MovieButtonInGroup hides the entry.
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
