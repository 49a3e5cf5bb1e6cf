/*
 * Builds the toggle for enabling animated backgrounds. It is shown only in movie or episode
 * synopsis contexts, while online, when animated backgrounds are available and behaviour is not
 * ReadOnly.
 */
using Assets.Scripts.Business.CrossBarEnums;
using Assets.Scripts.Controllers;
using Assets.Scripts.Controllers.Applications;
using Assets.Scripts.Models.MenuBar;
using System;

namespace Assets.Scripts.Business.MenuBarOptions
{
    internal class ToggleIsAnimatedBackgroundEnabledOption : IMenuBarOption
    {
        public MenuBarItem GetMenuBarItem(MenuBarContextsEnum context, MenuBarItemsEnum type)
        {
            return new MenuBarItem
            {
                ItemType = MenuBarItemTypes.Toggle,
                Label = "ContextMenu.ToggleIsAnimatedBackgroundEnabled",
                OnToggleValueChange = RootController.Instance.MenuBar.IsAnimatedBackgroundEnabledValueChanged,
                IsOn = RootController.Instance.MenuBar.IsAnimatedBackgroundEnabled,
                IsVisible = IsVisible(context, type)
            };
        }

        public Func<bool> IsVisible(MenuBarContextsEnum context, MenuBarItemsEnum type)
        {
            // Each check returns false when it fails, so the first failing condition decides; the
            // availability query runs only when online.
            return () =>
            {
                if (ValvatroBusiness.Instance.Configuration.IsOffline)
                {
                    return false;
                }
                // Availability comes from ValvatroController's AnimatedBackgroundManager and is
                // queried each time visibility is evaluated.
                if (!ValvatroController.Instance.AnimatedBackgroundManager.IsAnimatedBackgroundsAvailable())
                {
                    return false;
                }
                // Only ReadOnly is excluded here; Integrator behaviour is not.
                switch (ValvatroBusiness.Instance.CurrentBehaviour)
                {
                    case ValvatroBehaviourModeEnum.ReadOnly:
                        return false;
                }
                // TVShowEpisodeSynopsis and MovieSynopsis are the only contexts that show the
                // toggle.
                switch (context)
                {
                    case MenuBarContextsEnum.TVShowEpisodeSynopsis:
                    case MenuBarContextsEnum.MovieSynopsis:
                        return true;
                    default:
                        return false;
                }
            };
        }
    }
}
