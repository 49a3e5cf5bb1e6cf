/*
 * Builds the menu-bar button for the multiple "set as seen" operation, wired to
 * MultipleSetStateAsSeenOperation on the menu bar. IsVisible returns a closure that re-evaluates
 * the offline flag, behaviour mode and last open menu each time it is called. The item hides only
 * in offline mode, in either read-only mode, or when the last menu is the transition menu.
 */
using System;
using Assets.Scripts.Business.CrossBarEnums;
using Assets.Scripts.Components.Menu;
using Assets.Scripts.Controllers;
using Assets.Scripts.Models.MenuBar;
using Valvatro.Api.Common;

namespace Assets.Scripts.Business.MenuBarOptions
{
    public class MultipleSetStateAsSeenOperationOption:IMenuBarOption
    {
        public MenuBarItem GetMenuBarItem(MenuBarContextsEnum context, MenuBarItemsEnum type)
        {
            return new MenuBarItem
            {
                ItemType = MenuBarItemTypes.Button,
                Label = "CrossBar.MultipleSetStateAsSeenOperation",
                LogoResources = "ContextualViews/icons/128x128/multiple-selection-seen-state",
                OnClick = RootController.Instance.MenuBar.MultipleSetStateAsSeenOperation,
                IsVisible = IsVisible(context, type),
            };
        }

        /// <summary>
        /// The context and type arguments are not read by the closure, so every context gets the
        /// same answer.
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

                // When there is no menu manager or no last menu, the chain yields null and the
                // comparison is false, so the item stays visible.
                if (MenuManagerComponent.Instance?.LastMenuComponent?.MenuModel.Code == MenuCode.TransitionMenu)
                    return false;

                return true;
            };
        }
    }
}
