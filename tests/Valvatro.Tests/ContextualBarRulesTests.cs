using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Business;
using Assets.Scripts.Business.CrossBarEnums;
using Assets.Scripts.Components.Background;
using Assets.Scripts.Components.Crossbar;
using Assets.Scripts.Components.Menu;
using Assets.Scripts.Controllers.Applications;
using Assets.Scripts.Models.MenuBar;
using Valvatro.Api.Common;
using Xunit;
using static Assets.Scripts.Business.CrossBarEnums.MenuBarItemsEnum;
using ApiButton = Valvatro.Api.Common.Button;

namespace Valvatro.Tests
{
    /// <summary>
    /// Which entries the crossbar shows for a context and a mode, and what its toggles, filters and
    /// seen entries do.
    /// </summary>
    public class ContextualBarRulesTests
    {
        private static List<MenuBarItemsEnum> Shown(ValvatroBehaviourModeEnum mode, ButtonType? type, bool offline = false,
            MenuCode code = MenuCode.Standard, MenuName name = MenuName.Standard, bool synopsis = false, ApiButton source = null, System.Action arrange = null)
        {
            using (var world = MenusWorld.Create())
            {
                arrange?.Invoke();
                var bar = world.AddBar();
                world.Open(new Menu { Code = code, Name = name, Buttons = new ApiButton[0] });
                ValvatroBusiness.Instance.CurrentBehaviour = mode;
                ValvatroBusiness.Instance.Configuration.IsOffline = offline;
                bar.Context = new MenuBarContext { Source = source ?? (type == null ? null : MenusWorld.Button("Item", type.Value)), IsSynopsis = synopsis };
                return bar.ShownItems.ToList();
            }
        }

        [Theory]
        [InlineData(ButtonType.Movie, new[] { PlayMedia, SeenFilter, OngoingFilter, Sort, ToggleAutoUseFourCC, ValvatroNasStats, RemoteHelper })]
        [InlineData(null, new[] { SeenFilter, OngoingFilter, Sort, ToggleAutoUseFourCC, ValvatroNasStats, RemoteHelper })]
        public void Offline_ShowsOnlyTheEntriesThatNeedNoServer(ButtonType? type, MenuBarItemsEnum[] expected)
        {
            Assert.Equal(expected, Shown(ValvatroBehaviourModeEnum.Administrator, type, offline: true));
        }

        [Theory]
        [InlineData(ValvatroBehaviourModeEnum.ReadOnly, new MenuBarItemsEnum[0], new[] { SeenButton, OngoingButton, Rescrap, RescrapToEmpty, SetPicture, ScrapErrors, Settings, OfflineBackup, MultipleSetStateAsSeenOperation })]
        [InlineData(ValvatroBehaviourModeEnum.ReadOnlyWithImagesSetting, new[] { SeenButton, OngoingButton, Rescrap, SetPicture, ScrapErrors, Settings }, new[] { RescrapToEmpty, OfflineBackup, MultipleSetStateAsSeenOperation })]
        [InlineData(ValvatroBehaviourModeEnum.Integrator, new[] { SeenButton, OngoingButton, Rescrap, RescrapToEmpty, OfflineBackup, MultipleSetStateAsSeenOperation }, new[] { SetPicture, ScrapErrors, Settings })]
        [InlineData(ValvatroBehaviourModeEnum.Administrator, new[] { SeenButton, OngoingButton, Rescrap, RescrapToEmpty, SetPicture, ScrapErrors, Settings, OfflineBackup, MultipleSetStateAsSeenOperation }, new[] { NotificationsCenter, RestrictMode, Search, OverscanConfigurator, ShowYoutubeBonus })]
        public void Modes_ShowTheEntriesTheirRulesAllow(ValvatroBehaviourModeEnum mode, MenuBarItemsEnum[] shown, MenuBarItemsEnum[] hidden)
        {
            var items = Shown(mode, ButtonType.Movie);
            Assert.Empty(shown.Except(items));
            Assert.Empty(hidden.Intersect(items));
            Assert.Contains(PlayMedia, items);
        }

        [Theory]
        [InlineData(ValvatroBehaviourModeEnum.Administrator, true, false, true, false)]
        [InlineData(ValvatroBehaviourModeEnum.Administrator, false, true, false, true)]
        [InlineData(ValvatroBehaviourModeEnum.Integrator, true, true, false, true)]
        public void AdministratorOrTesterAndTrial_ShowCollectionAndSubscription(ValvatroBehaviourModeEnum mode, bool adminOrTester, bool trial, bool collection, bool subscription)
        {
            var items = Shown(mode, null, arrange: () => (ValvatroBusiness.Instance.IsCurrentUserAdminOrTester, ValvatroBusiness.Instance.IsCurrentUserInTrialMode) = (adminOrTester, trial));
            Assert.Equal(collection, items.Contains(SwitchCollection));
            Assert.Equal(subscription, items.Contains(ShowSubscription));
        }

        [Theory]
        [InlineData(ButtonType.Movie, MenuCode.CustomGroupMenu, false, new[] { SetPictureFromSaga, SetThisAsGroupPicture, PlayGroup, MultipleRemoveFromGroup, RescrapToEmpty }, new[] { ResetCategories })]
        [InlineData(ButtonType.Movie, MenuCode.Standard, true, new[] { RescrapToEmpty, SeenButton }, new[] { SetPictureFromSaga, PlayGroup, ToggleIsAnimatedBackgroundEnabled })]
        [InlineData(ButtonType.TvShowSeason, MenuCode.Standard, false, new[] { SeenButton, SetPicture }, new[] { PlayMedia, OngoingButton, Rescrap })]
        [InlineData(ButtonType.CustomGroup, MenuCode.Standard, false, new[] { PlayGroup, TogglePlayGroupLoop, TogglePlayGroupRandom, MultipleRemoveFromGroup, SeenButton }, new[] { PlayMedia, Rescrap })]
        [InlineData(ButtonType.CustomGroupSmartView, MenuCode.Standard, false, new[] { ResetCategories }, new[] { SeenButton, SetPicture })]
        [InlineData(ButtonType.Movie, MenuCode.BouquetFilm, false, new[] { TogglePlayGroupLoop, TogglePlayGroupRandom }, new[] { PlayGroup })]
        [InlineData(ButtonType.Movie, MenuCode.TransitionMenu, false, new[] { PlayMedia }, new[] { MultipleSetStateAsSeenOperation, MultipleSetStateAsUnseenOperation })]
        public void ContextListsAndMenuCodes_DecideTheItemEntries(ButtonType type, MenuCode code, bool synopsis, MenuBarItemsEnum[] shown, MenuBarItemsEnum[] hidden)
        {
            var items = Shown(ValvatroBehaviourModeEnum.Administrator, type, code: code, synopsis: synopsis, source: null);
            Assert.Empty(shown.Except(items));
            Assert.Empty(hidden.Intersect(items));
        }

        [Theory]
        [InlineData(MenuName.SeenButtons, false, true)]
        [InlineData(MenuName.ModuleMenu, true, false)]
        [InlineData(MenuName.HierarchyMenu, true, false)]
        [InlineData(MenuName.Standard, true, true)]
        public void MenuNames_HideTheFilters(MenuName name, bool seenFilter, bool ongoingFilter)
        {
            var items = Shown(ValvatroBehaviourModeEnum.Administrator, null, name: name);
            Assert.Equal(seenFilter, items.Contains(SeenFilter));
            Assert.Equal(ongoingFilter, items.Contains(OngoingFilter));
            Assert.Equal(name == MenuName.ModuleMenu, items.Contains(ResetModules));
        }

        [Theory]
        [InlineData(true, "Opening", true, true)]
        [InlineData(true, " ", true, false)]
        [InlineData(false, "Opening", false, false)]
        public void FavouriteScenes_NeedTheFirmwareFeature(bool firmware, string text, bool play, bool rename)
        {
            var items = Shown(ValvatroBehaviourModeEnum.Administrator, null, source: new FavouriteSceneButton { Text = text }, arrange: () => TestWorld.Device.FavouriteScenes = firmware);
            Assert.Equal(play, items.Contains(PlayFavouriteScene));
            Assert.Equal(rename, items.Contains(RenameFavouriteScene));
            Assert.Contains(OngoingButton, items);
        }

        [Fact]
        public void Toggles_SaveFourCC_AndKeepTheGroupAndBackgroundChoices()
        {
            using (var world = MenusWorld.Create())
            {
                var bar = world.AddBar();
                ValvatroController.Instance.BackgroundManager = new UnityEngine.GameObject("Backgrounds").AddComponent<BackgroundsSwapperComponent>();
                world.Open(new Menu { Code = MenuCode.BouquetFilm, Buttons = new ApiButton[0] });
                ValvatroBusiness.Instance.CurrentBehaviour = ValvatroBehaviourModeEnum.Administrator;
                bar.Context = new MenuBarContext { Source = MenusWorld.Button("Heat"), IsSynopsis = true };

                foreach (var item in new[] { ToggleAutoUseFourCC, TogglePlayGroupLoop, TogglePlayGroupRandom, ToggleIsAnimatedBackgroundEnabled })
                {
                    var toggle = bar.GetComponentsInChildren<UnityEngine.UI.Toggle>().Single(t => t.name == item.ToString());
                    toggle.isOn = !toggle.isOn;
                }
                Assert.True(bar.IsGroupPlaylistLoop() && bar.IsGroupPlaylistRandom());
                Assert.False(bar.IsAnimatedBackgroundEnabled());
                ValvatroBusiness.Reset();
                Assert.True(ValvatroBusiness.Instance.Configuration.AutoUseFourCC);

                bar.Reset();
                Assert.False(bar.IsGroupPlaylistLoop() || bar.IsGroupPlaylistRandom());
            }
        }

        [Fact]
        public void SeenAndOngoingFilters_FilterTheCurrentMenu()
        {
            using (var world = MenusWorld.Create())
            {
                var bar = world.AddBar();
                var menu = world.Open(MenusWorld.Menu(MenuCode.Standard, MenusWorld.Button("Heat"),
                    MenusWorld.Button("Alien", state: SeenState.Seen), MenusWorld.Button("Brazil", state: SeenState.InProgress)));
                var seen = bar.GetComponentsInChildren<UnityEngine.UI.Toggle>().Single(t => t.name == "SeenFilter");
                seen.isOn = true;
                Assert.Equal(new[] { "Alien" }, MenusWorld.Texts(menu));
                bar.GetComponentsInChildren<UnityEngine.UI.Toggle>().Single(t => t.name == "OngoingFilter").isOn = true;
                Assert.Equal(new[] { "Alien", "Brazil" }, MenusWorld.Texts(menu));
                seen.isOn = false;
                Assert.Equal(new[] { "Brazil" }, MenusWorld.Texts(menu));
            }
        }

        [Fact]
        public void SeenEntries_SetTheStateOnTheServer_AndRefreshTheButtons()
        {
            var heat = MenusWorld.Button("Heat");
            var alien = MenusWorld.Button("Alien");
            var brazil = MenusWorld.Button("Brazil", state: SeenState.Seen);
            var library = MenusWorld.Menu(MenuCode.Standard, heat, alien, brazil);
            using (var world = MenusWorld.Create(library))
            {
                var bar = world.AddBar();
                ValvatroController.Instance.enabled = true;
                Assert.True(MenusWorld.WaitFor(() => world.Manager.Menus.Count == 1));
                ValvatroBusiness.Instance.CurrentBehaviour = ValvatroBehaviourModeEnum.Administrator;
                var menu = world.Manager.LastMenuComponent;

                MenusWorld.Click(menu, "Heat");
                MenusWorld.Click(bar, "SeenButton");
                Assert.True(MenusWorld.WaitFor(() => world.Media.GetSeenState(heat.Id) == "Seen"));
                Assert.True(MenusWorld.WaitFor(() => menu.MenuModel.Buttons[0].SeenState == SeenState.Seen));

                MenusWorld.Click(menu, "Alien");
                MenusWorld.Click(bar, "OngoingButton");
                Assert.True(MenusWorld.WaitFor(() => world.Media.GetSeenState(alien.Id) == "InProgress" && menu.MenuModel.Buttons[1].SeenState == SeenState.InProgress));

                // The multi-selection goes before the selected button.
                menu.MultiSelection.AddRange(menu.MenuModel.Buttons.Where(b => b.Id != alien.Id));
                MenusWorld.Click(bar, "MultipleSetStateAsUnseenOperation");
                Assert.True(MenusWorld.WaitFor(() => menu.MenuModel.Buttons.All(b => b.SeenState != SeenState.Seen)));
                Assert.Equal(new[] { SeenState.NotSeen, SeenState.InProgress, SeenState.NotSeen }, menu.MenuModel.Buttons.Select(b => b.SeenState));
                Assert.Equal(new[] { "NotSeen", "InProgress", "NotSeen" }, new[] { heat, alien, brazil }.Select(b => world.Media.GetSeenState(b.Id)));
            }
        }
    }
}
