/*
 * Builds an overscan-configuration button wired to ShowOverscanConfigurator. Its visibility
 * predicate always returns false, so the button is never shown.
 */
using System;
using Assets.Scripts.Business.CrossBarEnums;
using Assets.Scripts.Controllers;
using Assets.Scripts.Models.MenuBar;

namespace Assets.Scripts.Business.MenuBarOptions
{
	class OverscanConfiguratorOption : IMenuBarOption
    {
		public MenuBarItem GetMenuBarItem(MenuBarContextsEnum context, MenuBarItemsEnum type)
        {
			return new MenuBarItem
			{
                ItemType = MenuBarItemTypes.Button,
                Label = "CrossBar.OverscanConfiguration",
				LogoResources = "ContextualViews/icons/128x128/overscan",
				OnClick = RootController.Instance.MenuBar.ShowOverscanConfigurator,
				IsVisible = IsVisible(context, type)
			};
		}

		public Func<bool> IsVisible(MenuBarContextsEnum context, MenuBarItemsEnum type)
        {
			// The closure ignores context and type and returns false on every call.
			return () => false;
		}
	}
}
