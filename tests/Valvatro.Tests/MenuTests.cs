/*
 * Tests menu loading, navigation, fading and refreshing in a minimal scene built around
 * RootController and MenuManagerComponent, with a loopback MediaServer serving a JSON menu
 * library. MenusWorld.Create writes the library and points the saved configuration at the server.
 * It also adds an EventSystem for focus and plants an inactive ValvatroController prefab in the
 * root's private field before instantiating it. Static helpers build API menus and buttons, and
 * find, focus or click UI buttons by name. Disposing the world stops the server and resets the
 * engine, so each test holds it in a using declaration.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Assets.Scripts.Business;
using Assets.Scripts.Business.CrossBarEnums;
using Assets.Scripts.Components;
using Assets.Scripts.Components.Crossbar;
using Assets.Scripts.Components.Menu;
using Assets.Scripts.Components.Menu.SeasonDetails;
using Assets.Scripts.Components.Synopsis;
using Assets.Scripts.Controllers;
using Assets.Scripts.Controllers.Applications;
using JsonFx.Json;
using Servers;
using UnityEngine;
using UnityEngine.EventSystems;
using Valvatro.Api.Common;
using Xunit;
using static Valvatro.Tests.MenusWorld;
using ApiButton = Valvatro.Api.Common.Button;

namespace Valvatro.Tests
{
    internal sealed class MenusWorld : IDisposable
    {
        public LoopbackServer Server;
        public MediaServer Media;
        public string LibraryPath;
        public RootController Root;
        public MenuManagerComponent Manager;

        public static MenusWorld Create(params Menu[] library)
        {
            // The library file goes into the fresh folder returned by TestWorld.Reset, and the
            // server reads that same path.
            var world = new MenusWorld { LibraryPath = Path.Combine(TestWorld.Reset(), "library.json"), Server = new LoopbackServer() };
            world.WriteLibrary(library);
            world.Media = new MediaServer(world.LibraryPath);
            world.Media.Register(world.Server);
            var configuration = ValvatroBusiness.Instance.Configuration;
            (configuration.Ip, configuration.Port) = ("127.0.0.1", world.Server.Port);
            ValvatroBusiness.Instance.SaveConfiguration();
            // Focus uses EventSystem.current, which needs this EventSystem in the scene.
            new GameObject("EventSystem").AddComponent<EventSystem>();
            var root = new GameObject("Root");
            world.Manager = root.AddComponent<MenuManagerComponent>();
            world.Root = root.AddComponent<RootController>();
            // The root stays disabled, and the tests start the application explicitly through
            // StartApplication.
            world.Root.enabled = false;
            var prefab = new GameObject("ValvatroController");
            // The prefab is kept inactive with its controller disabled. The first test shows the
            // controller ends up enabled after StartApplication.
            prefab.SetActive(false);
            prefab.AddComponent<ValvatroController>().enabled = false;
            typeof(RootController).GetField("_valvatroControllerPrefab", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(world.Root, prefab);
            world.Root.InstanciateValvatroController();
            return world;
        }

        /// <summary>
        /// Only Menus is written. Rewriting the file changes what the server returns, which the
        /// refresh test relies on.
        /// </summary>
        public void WriteLibrary(params Menu[] library) => File.WriteAllText(LibraryPath, JsonWriter.Serialize(new { Menus = library }));

        public CrossBarComponent AddBar() => (CrossBarComponent)(Root.MenuBar = new GameObject("CrossBar").AddComponent<CrossBarComponent>());

        public BaseMenuComponent Open(Menu menu, MenuType type = MenuType.Main)
        {
            // The load coroutine is expected to finish within one frame, because the newest menu
            // is read straight afterwards.
            Manager.StartCoroutine(Manager.LoadMenu(menu, type));
            EngineHost.RunFrame(0.1f);
            return Manager.LastMenuComponent;
        }

        /// <summary>
        /// Every call makes a new id, so each menu is distinct even when built from the same
        /// buttons.
        /// </summary>
        public static Menu Menu(MenuCode code, params ApiButton[] buttons) => new Menu { Id = Guid.NewGuid(), Code = code, Buttons = buttons };

        /// <summary>
        /// menuId defaults to Guid.Empty, which matches no menu in the library.
        /// </summary>
        public static ApiButton Button(string text, ButtonType type = ButtonType.Movie, Guid menuId = default, SeenState state = SeenState.NotSeen) => new ApiButton { Id = Guid.NewGuid(), Text = text, Type = type, MenuId = menuId, SeenState = state };

        public static string[] Texts(BaseMenuComponent menu) => menu.GetComponentsInChildren<UnityEngine.UI.Button>().Select(b => b.GetComponentInChildren<UnityEngine.UI.Text>().text).ToArray();

        /// <summary>
        /// Single throws if no button, or more than one, has the name.
        /// </summary>
        public static void Focus(Component view, string name) => EventSystem.current.SetSelectedGameObject(view.GetComponentsInChildren<UnityEngine.UI.Button>().Single(b => b.name == name).gameObject);

        public static void Click(Component view, string name) => view.GetComponentsInChildren<UnityEngine.UI.Button>().Single(b => b.name == name).onClick.Invoke();

        /// <summary>
        /// Returns the final state of the condition instead of asserting, so the caller asserts.
        /// The wait gives up after 10 seconds of real time.
        /// </summary>
        public static bool WaitFor(Func<bool> condition)
        {
            var watch = System.Diagnostics.Stopwatch.StartNew();
            while (!condition() && watch.ElapsedMilliseconds < 10000)
            {
                EngineHost.RunFrame(0.1f);
                System.Threading.Thread.Sleep(5);
            }
            return condition();
        }

        public void Dispose()
        {
            Server.Dispose();
            EngineHost.Reset();
        }
    }

    public class MenuTests
    {
        /// <summary>
        /// Shared by all tests. The folder buttons built in MainMenu point at its id.
        /// </summary>
        private static readonly Menu Movies = Menu(MenuCode.Standard,
            Button("Heat"), Button("Alien"), Button("Brazil"));

        /// <summary>
        /// A method rather than a field, so each test gets new ids and its own button array that it
        /// may change. Shows points at an id that is missing from the library.
        /// </summary>
        private static Menu MainMenu() => Menu(MenuCode.Standard,
            Button("Movies", ButtonType.Folder, Movies.Id), Button("Shows", ButtonType.Folder, Guid.NewGuid()));

        [Fact]
        public void StartApplication_CreatesTheBarAndShowsTheMainMenuOfTheServer()
        {
            using var world = Create(MainMenu(), Movies);
            world.Root.StartApplication();
            Assert.True(WaitFor(() => world.Manager.Menus.Count == 1));
            Assert.IsType<CrossBarComponent>(world.Root.MenuBar);
            Assert.Same(ValvatroController.Instance.ForegroundSection, world.Root.MenuBar.transform.parent);
            Assert.True(ValvatroController.Instance.enabled);
            Assert.True(world.Manager.IsCurrentMenuIsMainMenu);
            Assert.Equal(new[] { "Movies", "Shows" }, Texts(world.Manager.LastMenuComponent));
            // The menu canvas must come before the bar canvas under the current application.
            Assert.Equal(new[] { world.Manager.LastMenuComponent.gameObject, world.Root.MenuBar.gameObject }, world.Root.CurrentApplication.GetComponentsInChildren<Canvas>().Select(c => c.gameObject));
        }

        [Fact]
        public void FocusSetsTheBarContext_AClickLoadsTheSubmenu_AndEscapeComesBack()
        {
            var main = Menu(MenuCode.Standard, Button("Sagas", ButtonType.CustomGroup, Movies.Id), Button("Shows", ButtonType.Folder, Guid.NewGuid()));
            using var world = Create(main, Movies);
            world.Root.StartApplication();
            Assert.True(WaitFor(() => world.Manager.Menus.Count == 1));
            var bar = (CrossBarComponent)world.Root.MenuBar;
            var manager = world.Manager;
            // Focusing only sets the bar context and opens nothing. A custom group offers
            // PlayGroup.
            Focus(manager.LastMenuComponent, "Sagas");
            Assert.Single(manager.Menus);
            Assert.Contains(MenuBarItemsEnum.PlayGroup, bar.ShownItems);
            // The click loads the submenu and hides the main menu instead of destroying it.
            Click(manager.LastMenuComponent, "Sagas");
            Assert.True(WaitFor(() => manager.Menus.Count == 2));
            var submenu = Assert.IsType<ScrollMenuComponent>(manager.LastMenuComponent);
            Assert.False(manager.Menus[0].gameObject.activeSelf);
            Assert.Equal(new[] { "Heat", "Alien", "Brazil" }, Texts(submenu));
            Focus(submenu, "Alien");
            Assert.Contains(MenuBarItemsEnum.PlayMedia, bar.ShownItems);
            // Escape closes the submenu and shows the main menu again, with the bar context back
            // on Sagas.
            EngineHost.PressKey(KeyCode.Escape);
            EngineHost.RunFrames(1);
            Assert.Single(manager.Menus);
            Assert.True(manager.Menus[0].gameObject.activeSelf);
            Assert.Equal("Sagas", ((ApiButton)bar.Context.Source).Text);
            Assert.Contains(MenuBarItemsEnum.PlayGroup, bar.ShownItems);
            // Escape on the main menu keeps both the menu and the bar.
            EngineHost.PressKey(KeyCode.Escape);
            EngineHost.RunFrames(1);
            Assert.Single(manager.Menus);
            Assert.NotNull(world.Root.MenuBar);
            // Shows points at a menu the library lacks, so clicking it opens nothing new.
            Click(manager.LastMenuComponent, "Shows");
            EngineHost.RunFrames(1);
            Assert.Single(manager.Menus);
        }

        [Fact]
        public void BonusAndTestPatternMenus_FadeTheMenuOutAndBackIn()
        {
            using var world = Create(MainMenu());
            world.AddBar();
            var manager = world.Manager;
            var main = world.Open(MainMenu());
            // Fading out with false hides the menu at alpha 0 but keeps it in Menus.
            manager.StartCoroutine(manager.FadeOutLastMenu(false));
            EngineHost.RunFrames(1);
            Assert.False(main.gameObject.activeSelf);
            Assert.Equal(0, main.GetComponent<CanvasGroup>().alpha);
            // A bonus menu allows neither ordering nor filtering of its buttons.
            manager.StartCoroutine(manager.ShowBonusMenu(Menu(MenuCode.BonusCategory, Button("Trailers", ButtonType.YoutubeCategory))));
            EngineHost.RunFrame(0.1f);
            var bonus = manager.LastMenuComponent;
            Assert.Equal(MenuType.Bonus, bonus.MenuType);
            Assert.False(bonus.CanOrderButtons || bonus.CanFilterButtons);
            manager.ShowMireVideoFolderMenu(Menu(MenuCode.MireVideo, Button("Colour bars", ButtonType.Image)));
            Assert.Equal(new[] { "Colour bars" }, Texts(manager.LastMenuComponent));
            // Closing the test-pattern menu and then the bonus menu returns to the main menu,
            // visible again at alpha 1.
            manager.CloseLastMenu();
            manager.CloseLastMenu();
            Assert.Same(main, manager.LastMenuComponent);
            Assert.True(main.gameObject.activeSelf);
            Assert.Equal(1, main.GetComponent<CanvasGroup>().alpha);
            // Fading out with true removes the menu, which leaves Menus empty.
            manager.StartCoroutine(manager.FadeOutLastMenu(true));
            EngineHost.RunFrames(1);
            Assert.Empty(manager.Menus);
        }

        [Fact]
        public void SeasonDetails_SelectsTheNextEpisode_AndStopsAfterTheLast()
        {
            using var world = Create(MainMenu());
            var bar = world.AddBar();
            var menu = (SeasonDetailsMenu)world.Open(Menu(MenuCode.SeasonDetails, Button("E1", ButtonType.TvShowEpisode), Button("E2", ButtonType.TvShowEpisode)), MenuType.Sub);
            Focus(menu, "E1");
            ApiButton next = null;
            // The next episode is chosen synchronously, and the bar context follows the new
            // selection.
            menu.StartCoroutine(menu.SelectNextEpisode(b => next = b));
            Assert.Equal("E2", next.Text);
            Assert.Same(next, bar.Context.Source);
            // At the last episode the callback receives null, and the selection stays on E2.
            menu.StartCoroutine(menu.SelectNextEpisode(b => next = b));
            Assert.Null(next);
            Assert.Equal("E2", menu.SelectedButton.Text);
        }

        [Fact]
        public void RefreshTask_ShowsTheOpenMenusAsTheServerNowHasThem()
        {
            var main = MainMenu();
            using var world = Create(main, Movies);
            world.AddBar();
            world.Open(main);
            // The shared Menu object is changed in place and the file is rewritten. The refresh
            // task must then show the new label in the open menu.
            main.Buttons[1].Text = "TV shows";
            world.WriteLibrary(main, Movies);
            ValvatroController.Instance.StartTask(TaskType.RefreshMedias);
            Assert.True(WaitFor(() => Texts(world.Manager.LastMenuComponent).Contains("TV shows")));
        }
    }
}
