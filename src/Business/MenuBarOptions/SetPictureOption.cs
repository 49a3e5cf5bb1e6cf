/*
 * Builds the change-picture button wired to SetPictureSelected and decides its visibility from
 * connection, behaviour mode and the context the bar was opened for. It uses the same icon as the
 * two group-picture options, but it covers ten movie, TV show and custom contexts instead of only
 * MovieButtonInGroup.
 */
using Assets.Scripts.Business.CrossBarEnums;
using Assets.Scripts.Controllers;
using Assets.Scripts.Models.MenuBar;
using System;

namespace Assets.Scripts.Business.MenuBarOptions
{
    internal class SetPictureOption : IMenuBarOption
    {
        public MenuBarItem GetMenuBarItem(MenuBarContextsEnum context, MenuBarItemsEnum type)
        {
            return new MenuBarItem
            {
                ItemType = MenuBarItemTypes.Button,
                Label = "ContextMenu.ChangePicture",
                LogoResources = "ContextualViews/icons/128x128/change-the-picture",
                OnClick = RootController.Instance.MenuBar.SetPictureSelected,
                IsVisible = IsVisible(context, type)
            };
        }

        public Func<bool> IsVisible(MenuBarContextsEnum context, MenuBarItemsEnum type)
        {
            // Checks run in a fixed order: offline first, then Integrator or ReadOnly behaviour,
            // then context; the first check that fails returns false.
            return () =>
            {
                if (ValvatroBusiness.Instance.Configuration.IsOffline)
                {
                    return false;
                }
                // With no default case, every behaviour other than Integrator and ReadOnly falls
                // through to the context switch.
                switch (ValvatroBusiness.Instance.CurrentBehaviour)
                {
                    case ValvatroBehaviourModeEnum.Integrator:
                    case ValvatroBehaviourModeEnum.ReadOnly:
                        return false;
                }
                // Example: online, in a behaviour not listed above, with MovieSynopsis returns
                // true; the same state with a context outside this list returns false.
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
            };
        }
    }
}
