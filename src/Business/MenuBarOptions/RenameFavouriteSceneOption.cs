/*
 * Builds the "rename favourite scene" button wired to RenameFavouriteScene. Its visibility closure
 * requires being online and not in a read-only mode. It also requires the favourite-scene button
 * context and firmware that reports favourite scenes as available. Finally, the current context
 * source must be a FavouriteSceneButton with non-blank text. All checks repeat on each invocation.
 */
using System;
using Assets.Scripts.Business.CrossBarEnums;
using Assets.Scripts.Controllers;
using Assets.Scripts.Models.MenuBar;
using Valvatro.Api.Common;

namespace Assets.Scripts.Business.MenuBarOptions
{
    public class RenameFavouriteSceneOption : IMenuBarOption
    {
        public MenuBarItem GetMenuBarItem(MenuBarContextsEnum context, MenuBarItemsEnum type)
        {
            return new MenuBarItem
            {
                ItemType = MenuBarItemTypes.Button,
                Label = "ContextMenu.RenameFavouriteScene",
                LogoResources = "ContextualViews/icons/96x96/scenes-favorites-rename",
                OnClick = RootController.Instance.MenuBar.RenameFavouriteScene,
                IsVisible = IsVisible(context, type)
            };
        }

        /// <summary>
        /// Each failed check returns false at once, so later and costlier checks run only for a
        /// matching context.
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
                // Other contexts return before any firmware bridge is created.
                if (context != MenuBarContextsEnum.FavouriteSceneButton)
                    return false;

                // Unlike PlayFavouriteSceneOption, there is no editor bypass here, so in the
                // editor this check also depends on the bridge's answer.
                ValvatroPluginFirmwareBridge pluginFirmware = new ValvatroPluginFirmwareBridge();
                if (!pluginFirmware.IsPlayerFavouriteScenesAvailable())
                    return false;

                // The as cast yields null when Source is missing or of another type, and that null
                // is handled on the next line.
                FavouriteSceneButton favouriteScene =
                    RootController.Instance.MenuBar.Context.Source as FavouriteSceneButton;
                // A scene whose text is null, empty or only whitespace, such as "   ", hides the
                // rename item.
                return favouriteScene != null && !String.IsNullOrWhiteSpace(favouriteScene.Text);
            };
        }
    }
}
