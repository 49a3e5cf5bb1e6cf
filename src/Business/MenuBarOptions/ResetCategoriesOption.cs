/*
 * Builds the reset-categories button wired to ResetCategories. Its visibility closure shows it
 * only online, outside both read-only modes, and in the custom group category or smart view
 * contexts.
 */
using System;
using Assets.Scripts.Business.CrossBarEnums;
using Assets.Scripts.Controllers;
using Assets.Scripts.Models.MenuBar;

namespace Assets.Scripts.Business.MenuBarOptions
{
    class ResetCategoriesOption : IMenuBarOption
    {
        public MenuBarItem GetMenuBarItem(MenuBarContextsEnum context, MenuBarItemsEnum type)
        {
            return new MenuBarItem
            {
                ItemType = MenuBarItemTypes.Button,
                Label = "CustomCategory.ResetCategories",
                LogoResources = "ContextualViews/icons/128x128/reset-categories",
                OnClick = RootController.Instance.MenuBar.ResetCategories,
                IsVisible = IsVisible(context, type)
            };
        }

        /// <summary>
        /// Context and type are captured when the item is built, and the online and mode checks are
        /// re-read on every invocation.
        /// </summary>
        public Func<bool> IsVisible(MenuBarContextsEnum context, MenuBarItemsEnum type)
        {
            return () =>
            {
                if (ValvatroBusiness.Instance.Configuration.IsOffline)
                    return false;
                ValvatroBehaviourModeEnum behaviourMode = ValvatroBusiness.Instance.CurrentBehaviour;
                if (behaviourMode == ValvatroBehaviourModeEnum.ReadOnly ||
                    behaviourMode == ValvatroBehaviourModeEnum.ReadOnlyWithImagesSetting)
                    return false;
                // Exactly two contexts qualify. Any other context, including CustomGroupButton,
                // returns false.
                switch (context)
                {
                    case MenuBarContextsEnum.CustomGroupCategory:
                    case MenuBarContextsEnum.CustomGroupSmartView:
                        return true;
                    default:
                        return false;
                }
            };
        }
    }
}
