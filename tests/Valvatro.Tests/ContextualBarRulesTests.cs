/*
 * Checks which entries the contextual bar shows in each situation, and what its toggles and seen
 * entries do. Shown builds a fresh world and runs an optional setup before the bar exists. It then
 * opens an empty menu with the given code and name, sets the mode and offline flag, assigns a
 * context, and returns the bar's ShownItems. Most theories assert only that the listed shown
 * entries are a subset and the hidden ones are absent, so other entries may come and go.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Business;
using Assets.Scripts.Business.CrossBarEnums;
using Assets.Scripts.Components.Crossbar;
using Assets.Scripts.Components.Menu;
using Assets.Scripts.Controllers.Applications;
using Assets.Scripts.Models.MenuBar;
using Valvatro.Api.Common;
using Xunit;
using static Valvatro.Tests.MenusWorld;
using static Assets.Scripts.Business.CrossBarEnums.MenuBarItemsEnum;
using static Assets.Scripts.Business.ValvatroBehaviourModeEnum;
using ApiButton = Valvatro.Api.Common.Button;

namespace Valvatro.Tests
{
    public class ContextualBarRulesTests
    {
        private static List<MenuBarItemsEnum> Shown(ValvatroBehaviourModeEnum mode, ButtonType? type, bool offline = false,
            MenuCode code = MenuCode.Standard, MenuName name = MenuName.Standard, bool synopsis = false, ApiButton source = null, System.Action arrange = null)
        {
            // The world is disposed when Shown returns, after ShownItems has been copied into a
            // list.
            using var world = Create();
            // Runs before the bar is added, so flags such as trial mode or the firmware feature
            // are already set.
            arrange?.Invoke();
            var bar = world.AddBar();
            world.Open(new Menu { Code = code, Name = name, Buttons = new ApiButton[0] });
            ValvatroBusiness.Instance.CurrentBehaviour = mode;
            ValvatroBusiness.Instance.Configuration.IsOffline = offline;
            // An explicit source wins. Otherwise a null type means no source, and any other type
            // becomes a button "Item" of that type.
            bar.Context = new MenuBarContext { Source = source ?? (type == null ? null : Button("Item", type.Value)), IsSynopsis = synopsis };
            return bar.ShownItems.ToList();
        }

        [Fact]
        public void Offline_ShowsOnlyTheEntriesThatNeedNoServer()
        {
            // Offline mode is checked as an exact, ordered list: only entries that need no server
            // remain.
            Assert.Equal(new[] { PlayMedia, SeenFilter, OngoingFilter, Sort, ToggleAutoUseFourCC, ValvatroNasStats, RemoteHelper }, Shown(Administrator, ButtonType.Movie, offline: true));
        }

        [Theory]
        [InlineData(ReadOnly, new MenuBarItemsEnum[0], new[] { SeenButton, OngoingButton, Rescrap, RescrapToEmpty, SetPicture, ScrapErrors, Settings, OfflineBackup, MultipleSetStateAsSeenOperation })]
        [InlineData(ReadOnlyWithImagesSetting, new[] { SeenButton, OngoingButton, Rescrap, SetPicture, ScrapErrors, Settings }, new[] { RescrapToEmpty, OfflineBackup, MultipleSetStateAsSeenOperation })]
        [InlineData(Integrator, new[] { SeenButton, OngoingButton, Rescrap, RescrapToEmpty, OfflineBackup, MultipleSetStateAsSeenOperation }, new[] { SetPicture, ScrapErrors, Settings })]
        [InlineData(Administrator, new[] { SeenButton, OngoingButton, Rescrap, RescrapToEmpty, SetPicture, ScrapErrors, Settings, OfflineBackup, MultipleSetStateAsSeenOperation }, new[] { NotificationsCenter, RestrictMode, Search, OverscanConfigurator, ShowYoutubeBonus })]
        public void Modes_ShowTheEntriesTheirRulesAllow(ValvatroBehaviourModeEnum mode, MenuBarItemsEnum[] shown, MenuBarItemsEnum[] hidden)
        {
            var items = Shown(mode, ButtonType.Movie);
            Assert.Empty(shown.Except(items));
            Assert.Empty(hidden.Intersect(items));
            // PlayMedia is expected for a movie in every mode, ReadOnly included.
            Assert.Contains(PlayMedia, items);
        }

        /// <summary>
        /// SwitchCollection needs both the Administrator mode and the admin-or-tester flag, so the
        /// Integrator row hides it. ShowSubscription follows the trial flag alone.
        /// </summary>
        [Theory]
        [InlineData(Administrator, true, false, true, false)]
        [InlineData(Administrator, false, true, false, true)]
        [InlineData(Integrator, true, true, false, true)]
        public void AdministratorOrTesterAndTrial_ShowCollectionAndSubscription(ValvatroBehaviourModeEnum mode, bool adminOrTester, bool trial, bool collection, bool subscription)
        {
            // The tuple assignment sets both user flags in one statement inside the setup.
            var items = Shown(mode, null, arrange: () => (ValvatroBusiness.Instance.IsCurrentUserAdminOrTester, ValvatroBusiness.Instance.IsCurrentUserInTrialMode) = (adminOrTester, trial));
            Assert.Equal(collection, items.Contains(SwitchCollection));
            Assert.Equal(subscription, items.Contains(ShowSubscription));
        }

        /// <summary>
        /// For example, a movie in a CustomGroupMenu gets the group entries, and a movie shown in a
        /// synopsis gets the animated background toggle.
        /// </summary>
        [Theory]
        [InlineData(ButtonType.Movie, MenuCode.CustomGroupMenu, false, new[] { SetPictureFromSaga, SetThisAsGroupPicture, PlayGroup, MultipleRemoveFromGroup, RescrapToEmpty }, new[] { ResetCategories })]
        [InlineData(ButtonType.Movie, MenuCode.Standard, true, new[] { RescrapToEmpty, SeenButton, ToggleIsAnimatedBackgroundEnabled }, new[] { SetPictureFromSaga, PlayGroup })]
        [InlineData(ButtonType.TvShowSeason, MenuCode.Standard, false, new[] { SeenButton, SetPicture }, new[] { PlayMedia, OngoingButton, Rescrap })]
        [InlineData(ButtonType.CustomGroup, MenuCode.Standard, false, new[] { PlayGroup, TogglePlayGroupLoop, TogglePlayGroupRandom, MultipleRemoveFromGroup, SeenButton }, new[] { PlayMedia, Rescrap })]
        [InlineData(ButtonType.CustomGroupSmartView, MenuCode.Standard, false, new[] { ResetCategories }, new[] { SeenButton, SetPicture })]
        [InlineData(ButtonType.Movie, MenuCode.BouquetFilm, false, new[] { TogglePlayGroupLoop, TogglePlayGroupRandom }, new[] { PlayGroup })]
        [InlineData(ButtonType.Movie, MenuCode.TransitionMenu, false, new[] { PlayMedia }, new[] { MultipleSetStateAsSeenOperation, MultipleSetStateAsUnseenOperation })]
        public void ContextListsAndMenuCodes_DecideTheItemEntries(ButtonType type, MenuCode code, bool synopsis, MenuBarItemsEnum[] shown, MenuBarItemsEnum[] hidden)
        {
            var items = Shown(Administrator, type, code: code, synopsis: synopsis);
            Assert.Empty(shown.Except(items));
            Assert.Empty(hidden.Intersect(items));
        }

        [Theory]
        [InlineData(MenuName.SeenButtons, false, true)]
        [InlineData(MenuName.ModuleMenu, true, false)]
        [InlineData(MenuName.Standard, true, true)]
        public void MenuNames_HideTheFilters(MenuName name, bool seenFilter, bool ongoingFilter)
        {
            // A SeenButtons menu hides the seen filter and a ModuleMenu hides the ongoing filter.
            // ResetModules appears only for ModuleMenu.
            var items = Shown(Administrator, null, name: name);
            Assert.Equal(seenFilter, items.Contains(SeenFilter));
            Assert.Equal(ongoingFilter, items.Contains(OngoingFilter));
            Assert.Equal(name == MenuName.ModuleMenu, items.Contains(ResetModules));
        }

        /// <summary>
        /// Scene entries need the device's favourite scene feature. A blank text " " can still be
        /// played but cannot be renamed, and OngoingButton stays shown in every row.
        /// </summary>
        [Theory]
        [InlineData(true, "Opening", true, true)]
        [InlineData(true, " ", true, false)]
        [InlineData(false, "Opening", false, false)]
        public void FavouriteScenes_NeedTheFirmwareFeature(bool firmware, string text, bool play, bool rename)
        {
            var items = Shown(Administrator, null, source: new FavouriteSceneButton { Text = text }, arrange: () => TestWorld.Device.FavouriteScenes = firmware);
            Assert.Equal(play, items.Contains(PlayFavouriteScene));
            Assert.Equal(rename, items.Contains(RenameFavouriteScene));
            Assert.Contains(OngoingButton, items);
        }

        /// <summary>
        /// Finds a toggle by its game object name. Single throws if none or several match.
        /// </summary>
        private static UnityEngine.UI.Toggle Switch(UnityEngine.Component bar, string name) => bar.GetComponentsInChildren<UnityEngine.UI.Toggle>().Single(t => t.name == name);

        [Fact]
        public void Toggles_SaveFourCC_AndKeepTheGroupAndBackgroundChoices()
        {
            using var world = Create();
            var bar = world.AddBar();
            // A BouquetFilm menu with a synopsis context is used so all four toggles are shown at
            // once.
            world.Open(Menu(MenuCode.BouquetFilm));
            ValvatroBusiness.Instance.CurrentBehaviour = Administrator;
            bar.Context = new MenuBarContext { Source = Button("Heat"), IsSynopsis = true };
            foreach (var item in new[] { ToggleAutoUseFourCC, TogglePlayGroupLoop, TogglePlayGroupRandom, ToggleIsAnimatedBackgroundEnabled })
            {
                var toggle = Switch(bar, item.ToString());
                toggle.isOn = !toggle.isOn;
            }
            // Each toggle was flipped once, so loop and random must have started off and the
            // background toggle on.
            Assert.True(bar.IsGroupPlaylistLoop() && bar.IsGroupPlaylistRandom());
            Assert.False(bar.IsAnimatedBackgroundEnabled());
            // Reloading the business shows that the FourCC choice was saved to the configuration.
            // Resetting the bar then clears the group loop and random choices.
            ValvatroBusiness.Reset();
            Assert.True(ValvatroBusiness.Instance.Configuration.AutoUseFourCC);
            bar.Reset();
            Assert.False(bar.IsGroupPlaylistLoop() || bar.IsGroupPlaylistRandom());
        }

        [Fact]
        public void SeenAndOngoingFilters_FilterTheCurrentMenu()
        {
            using var world = Create();
            var bar = world.AddBar();
            var menu = world.Open(Menu(MenuCode.Standard, Button("Heat"),
                Button("Alien", state: SeenState.Seen), Button("Brazil", state: SeenState.InProgress)));
            // Seen alone shows Alien. Both filters show Seen and InProgress buttons together, and
            // ongoing alone shows only Brazil.
            var seen = Switch(bar, "SeenFilter");
            seen.isOn = true;
            Assert.Equal(new[] { "Alien" }, Texts(menu));
            Switch(bar, "OngoingFilter").isOn = true;
            Assert.Equal(new[] { "Alien", "Brazil" }, Texts(menu));
            seen.isOn = false;
            Assert.Equal(new[] { "Brazil" }, Texts(menu));
        }

        [Fact]
        public void SeenEntries_SetTheStateOnTheServer_AndRefreshTheButtons()
        {
            var heat = Button("Heat");
            var alien = Button("Alien");
            var brazil = Button("Brazil", state: SeenState.Seen);
            using var world = Create(Menu(MenuCode.Standard, heat, alien, brazil));
            var bar = world.AddBar();
            // The world is created with the menu and the controller is enabled, so the controller
            // opens that menu itself. This WaitFor comes from MenusWorld and returns whether the
            // condition was reached.
            ValvatroController.Instance.enabled = true;
            Assert.True(WaitFor(() => world.Manager.Menus.Count == 1));
            ValvatroBusiness.Instance.CurrentBehaviour = Administrator;
            var menu = world.Manager.LastMenuComponent;
            Focus(menu, "Heat");
            Click(bar, "SeenButton");
            Assert.True(WaitFor(() => world.Media.GetSeenState(heat.Id) == "Seen" && menu.MenuModel.Buttons[0].SeenState == SeenState.Seen));
            Focus(menu, "Alien");
            Click(bar, "OngoingButton");
            Assert.True(WaitFor(() => world.Media.GetSeenState(alien.Id) == "InProgress" && menu.MenuModel.Buttons[1].SeenState == SeenState.InProgress));
            // The multi-selection holds Heat and Brazil, so the unseen operation resets both while
            // Alien keeps InProgress.
            menu.MultiSelection.AddRange(menu.MenuModel.Buttons.Where(b => b.Id != alien.Id));
            Click(bar, "MultipleSetStateAsUnseenOperation");
            Assert.True(WaitFor(() => menu.MenuModel.Buttons.Select(b => b.SeenState).SequenceEqual(new[] { SeenState.NotSeen, SeenState.InProgress, SeenState.NotSeen })));
            Assert.Equal(new[] { "NotSeen", "InProgress", "NotSeen" }, new[] { heat, alien, brazil }.Select(b => world.Media.GetSeenState(b.Id)));
        }
    }
}
