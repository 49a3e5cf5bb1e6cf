/*
 * Builds the group playlist looping toggle and shows it for a BouquetFilm menu or a custom group
 * button, except in Integrator and ReadOnly behaviour.
 */
using Assets.Scripts.Business.CrossBarEnums;
using Assets.Scripts.Components.Menu;
using Assets.Scripts.Controllers;
using Assets.Scripts.Models.MenuBar;
using Valvatro.Api.Common;
using System;

namespace Assets.Scripts.Business.MenuBarOptions
{
    internal class TogglePlayGroupLoopOption : IMenuBarOption
    {
        public MenuBarItem GetMenuBarItem(MenuBarContextsEnum context, MenuBarItemsEnum type)
        {
            return new MenuBarItem
            {
                ItemType = MenuBarItemTypes.Toggle,
                Label = "Groups.PlayLoop",
                OnToggleValueChange = RootController.Instance.MenuBar.GroupPlaylistLoopingChanged,
                IsOn = RootController.Instance.MenuBar.IsGroupPlaylistLoop,
                IsVisible = IsVisible(context, type)
            };
        }

        public Func<bool> IsVisible(MenuBarContextsEnum context, MenuBarItemsEnum type)
        {
            // No offline check is made, so the toggle can appear while offline.
            return () =>
            {
                switch (ValvatroBusiness.Instance.CurrentBehaviour)
                {
                    case ValvatroBehaviourModeEnum.Integrator:
                    case ValvatroBehaviourModeEnum.ReadOnly:
                        return false;
                }
                // A BouquetFilm menu shows the toggle in any context. LastMenuComponent and its
                // MenuModel are dereferenced directly, so both are expected to exist whenever
                // visibility is evaluated.
                if (MenuManagerComponent.Instance.LastMenuComponent.MenuModel.Code == MenuCode.BouquetFilm)
                {
                    return true;
                }
                // Outside BouquetFilm menus, only CustomGroupButton shows the toggle.
                switch (context)
                {
                    case MenuBarContextsEnum.CustomGroupButton:
                        return true;
                    default:
                        return false;
                }
            };
        }
    }
}
