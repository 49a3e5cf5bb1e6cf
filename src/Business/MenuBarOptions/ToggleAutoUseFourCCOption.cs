/*
 * Builds the AutoUseFourCC toggle, which reports its state through MenuBar.AutoUseFourCC and its
 * changes to ToggleAutoUseFourCCChanged; it is visible in every context and state.
 */
using Assets.Scripts.Business.CrossBarEnums;
using Assets.Scripts.Controllers;
using Assets.Scripts.Models.MenuBar;
using System;

namespace Assets.Scripts.Business.MenuBarOptions
{
    internal class ToggleAutoUseFourCCOption : IMenuBarOption
    {
        public MenuBarItem GetMenuBarItem(MenuBarContextsEnum context, MenuBarItemsEnum type)
        {
            return new MenuBarItem
            {
                ItemType = MenuBarItemTypes.Toggle,
                Label = "ContextMenu.ToggleAutoUseFourCC",
                OnToggleValueChange = RootController.Instance.MenuBar.ToggleAutoUseFourCCChanged,
                IsOn = () => RootController.Instance.MenuBar.AutoUseFourCC(),
                IsVisible = IsVisible(context, type)
            };
        }

        public Func<bool> IsVisible(MenuBarContextsEnum context, MenuBarItemsEnum type)
        {
            return () => true;
        }
    }
}
