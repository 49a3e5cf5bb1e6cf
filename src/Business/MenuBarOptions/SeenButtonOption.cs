/*
 * Supplies the menu-bar button that calls MenuBar.SeenSelected on click, with a visibility test
 * based on connection, behaviour mode and context. The entry appears only when online, outside
 * ReadOnly behaviour, and for the ten movie, TV show and custom button or synopsis contexts
 * listed. Integrator behaviour still sees it, unlike the picture options.
 */
using Assets.Scripts.Business.CrossBarEnums;
using Assets.Scripts.Controllers;
using Assets.Scripts.Controllers.Applications;
using Assets.Scripts.Models.MenuBar;
using System;

namespace Assets.Scripts.Business.MenuBarOptions
{
    internal class SeenButtonOption : IMenuBarOption
    {
        public MenuBarItem GetMenuBarItem(MenuBarContextsEnum context, MenuBarItemsEnum type)
        {
            return new MenuBarItem
            {
                ItemType = MenuBarItemTypes.Button,
                Label = "ContextMenu.Seen",
                LogoResources = "ContextualViews/icons/128x128/state-seen",
                OnClick = RootController.Instance.MenuBar.SeenSelected,
                IsVisible = IsVisible(context, type)
            };
        }

        public Func<bool> IsVisible(MenuBarContextsEnum context, MenuBarItemsEnum type)
        {
            // The delegate keeps the context passed to GetMenuBarItem and reads configuration and
            // behaviour again each time it is called.
            return () =>
            {
                if (ValvatroBusiness.Instance.Configuration.IsOffline)
                {
                    return false;
                }
                // Only ReadOnly is excluded here; every other behaviour, Integrator included,
                // falls through to the context check.
                switch (ValvatroBusiness.Instance.CurrentBehaviour)
                {
                    case ValvatroBehaviourModeEnum.ReadOnly:
                        return false;
                    default:
                        // Any context missing from this list hides the button, so a new context
                        // value must be added here before the button can show in it.
                        switch (context)
                        {
                            case MenuBarContextsEnum.TvShowButton:
                            case MenuBarContextsEnum.CustomGroupButton:
                            case MenuBarContextsEnum.TVShowEpisodeButton:
                            case MenuBarContextsEnum.TVShowEpisodeSynopsis:
                            case MenuBarContextsEnum.TvShowSeasonButton:
                            case MenuBarContextsEnum.MovieSynopsis:
                            case MenuBarContextsEnum.MovieButtonInGroup:
                            case MenuBarContextsEnum.MovieButton:
                            case MenuBarContextsEnum.CustomButton:
                            case MenuBarContextsEnum.CustomSynopsis:
                                return true;
                            default:
                                return false;
                        }
                }
            };
        }
    }
}
