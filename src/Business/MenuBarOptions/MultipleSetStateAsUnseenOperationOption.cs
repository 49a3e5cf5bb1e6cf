/*
 * Builds the menu-bar button for the multiple "set as unseen" operation, wired to
 * MultipleSetStateAsUnseenOperation on the menu bar. Its visibility closure uses the same rules as
 * the "seen" counterpart: it hides offline, in either read-only mode, or on the transition menu,
 * and it is re-evaluated on every call.
 */
using System;
using Assets.Scripts.Business.CrossBarEnums;
using Assets.Scripts.Components.Menu;
using Assets.Scripts.Controllers;
using Assets.Scripts.Models.MenuBar;
using Valvatro.Api.Common;

namespace Assets.Scripts.Business.MenuBarOptions
{
    public class MultipleSetStateAsUnseenOperationOption:IMenuBarOption
    {
        public MenuBarItem GetMenuBarItem(MenuBarContextsEnum context, MenuBarItemsEnum type)
        {
            return new MenuBarItem
            {
                ItemType = MenuBarItemTypes.Button,
                Label = "CrossBar.MultipleSetStateAsUnseenOperation",
                LogoResources = "ContextualViews/icons/128x128/multiple-selection-unseen-state",
                OnClick = RootController.Instance.MenuBar.MultipleSetStateAsUnseenOperation,
                IsVisible = IsVisible(context, type),
            };
        }

        /// <summary>
        /// The closure ignores context and type, so the answer depends only on global state read at
        /// call time.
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

                // A null menu manager or last menu makes the comparison false, so the item shows
                // rather than hides.
                if (MenuManagerComponent.Instance?.LastMenuComponent?.MenuModel.Code ==
                    MenuCode.TransitionMenu)
                    return false;

                return true;
            };
        }
    }
}
