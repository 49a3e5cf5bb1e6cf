/*
 * Builds the toggle bound to IsGroupPlaylistRandom and GroupPlaylistRandomChanged. It is visible
 * for a BouquetFilm menu or a custom group button, outside Integrator and ReadOnly behaviour.
 */
using Assets.Scripts.Business.CrossBarEnums;
using Assets.Scripts.Components.Menu;
using Assets.Scripts.Controllers;
using Assets.Scripts.Models.MenuBar;
using Valvatro.Api.Common;
using System;

namespace Assets.Scripts.Business.MenuBarOptions
{
    internal class TogglePlayGroupRandomOption : IMenuBarOption
    {
        public MenuBarItem GetMenuBarItem(MenuBarContextsEnum context, MenuBarItemsEnum type)
        {
            // The visibility rules match TogglePlayGroupLoopOption; only the label and the bound
            // state differ.
            return new MenuBarItem
            {
                ItemType = MenuBarItemTypes.Toggle,
                Label = "Groups.PlayRandom",
                OnToggleValueChange = RootController.Instance.MenuBar.GroupPlaylistRandomChanged,
                IsOn = RootController.Instance.MenuBar.IsGroupPlaylistRandom,
                IsVisible = IsVisible(context, type)
            };
        }

        public Func<bool> IsVisible(MenuBarContextsEnum context, MenuBarItemsEnum type)
        {
            return () =>
            {
                // Behaviour is checked first and overrides the menu code: ReadOnly hides the
                // toggle even on a BouquetFilm menu.
                switch (ValvatroBusiness.Instance.CurrentBehaviour)
                {
                    case ValvatroBehaviourModeEnum.Integrator:
                    case ValvatroBehaviourModeEnum.ReadOnly:
                        return false;
                }
                // The menu code is read from LastMenuComponent.MenuModel without a null check, so
                // a menu component is expected to exist.
                if (MenuManagerComponent.Instance.LastMenuComponent.MenuModel.Code == MenuCode.BouquetFilm)
                {
                    return true;
                }
                // Example: a behaviour not listed above, a menu other than BouquetFilm and a
                // MovieButton context return false, while CustomGroupButton returns true.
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
