/*
 * Builds the restrict-mode button wired to ShowRestrictMode. Its visibility predicate always
 * returns false, so the button is never shown.
 */
using System;
using Assets.Scripts.Business.CrossBarEnums;
using Assets.Scripts.Controllers;
using Assets.Scripts.Models.MenuBar;

namespace Assets.Scripts.Business.MenuBarOptions
{
	class RestrictModeOption : IMenuBarOption
    {
		public MenuBarItem GetMenuBarItem(MenuBarContextsEnum context, MenuBarItemsEnum type)
        {
			return new MenuBarItem
            {
				ItemType = MenuBarItemTypes.Button,
				Label = "CrossBar.RestrictMode",
				LogoResources = "ContextualViews/icons/128x128/installer-mode",
				OnClick = RootController.Instance.MenuBar.ShowRestrictMode,
				IsVisible = IsVisible(context, type)
			};
		}

		public Func<bool> IsVisible(MenuBarContextsEnum context, MenuBarItemsEnum type)
        {
			// The arguments are ignored; every call returns false.
			return () => false;
		}
	}
}
