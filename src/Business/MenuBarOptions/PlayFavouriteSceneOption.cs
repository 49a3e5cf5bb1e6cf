/*
 * Builds the "play favourite scene" button wired to PlayFavouriteScene. Its visibility closure
 * requires being online, not being in a read-only mode, and the favourite-scene button context.
 * Outside the editor, the firmware bridge must also report favourite scenes as available. It
 * finally requires the menu bar's current context source to be a FavouriteSceneButton. Each check
 * runs on every invocation.
 */
using System;
using Assets.Scripts.Business.CrossBarEnums;
using Assets.Scripts.Controllers;
using Assets.Scripts.Helpers;
using Assets.Scripts.Models.MenuBar;
using Valvatro.Api.Common;

namespace Assets.Scripts.Business.MenuBarOptions
{
    public class PlayFavouriteSceneOption : IMenuBarOption
    {
        public MenuBarItem GetMenuBarItem(MenuBarContextsEnum context, MenuBarItemsEnum type)
        {
            return new MenuBarItem
            {
                ItemType = MenuBarItemTypes.Button,
                Label = "ContextMenu.PlayFavouriteScene",
                LogoResources = "ContextualViews/icons/96x96/scenes-favorites-play",
                OnClick = RootController.Instance.MenuBar.PlayFavouriteScene,
                IsVisible = IsVisible(context, type)
            };
        }

        /// <summary>
        /// The checks run from cheapest to most involved, so the firmware bridge is only created
        /// once the context already matches.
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
                // Any other context hides the item before the firmware is queried.
                if (context != MenuBarContextsEnum.FavouriteSceneButton)
                    return false;

                // In the editor the firmware check is skipped. Because of the short-circuit, no
                // bridge is constructed there.
                if (!ApplicationHelper.IsRunningInEditor &&
                    !new ValvatroPluginFirmwareBridge().IsPlayerFavouriteScenesAvailable())
                    return false;

                // The type test also yields false when Source is null, so a missing source hides
                // the item.
                return RootController.Instance.MenuBar.Context.Source is FavouriteSceneButton;
            };
        }
    }
}
