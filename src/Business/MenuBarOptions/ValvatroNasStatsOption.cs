/*
 * Builds the NasStats button wired to MenuBar.ShowNasStats, visible in every context, behaviour
 * and connection state.
 */
using Assets.Scripts.Business.CrossBarEnums;
using Assets.Scripts.Controllers;
using Assets.Scripts.Models.MenuBar;
using System;

namespace Assets.Scripts.Business.MenuBarOptions
{
    internal class ValvatroNasStatsOption : IMenuBarOption
    {
        public MenuBarItem GetMenuBarItem(MenuBarContextsEnum context, MenuBarItemsEnum type)
        {
            // OnClick is taken from the MenuBar present when the item is built.
            return new MenuBarItem
            {
                ItemType = MenuBarItemTypes.Button,
                Label = "CrossBar.NasStats",
                LogoResources = "ContextualViews/icons/128x128/nas-stats",
                OnClick = RootController.Instance.MenuBar.ShowNasStats,
                IsVisible = IsVisible(context, type)
            };
        }

        public Func<bool> IsVisible(MenuBarContextsEnum context, MenuBarItemsEnum type)
        {
            // Offline mode and ReadOnly or Integrator behaviour do not hide this entry, unlike
            // most options here.
            return () => true;
        }
    }
}
