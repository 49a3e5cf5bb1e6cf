using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Assets.Scripts.Business;
using Assets.Scripts.Components;
using Assets.Scripts.Components.Crossbar;
using Assets.Scripts.Components.Menu;
using Assets.Scripts.Components.Menu.SeasonDetails;
using Assets.Scripts.Controllers;
using Assets.Scripts.Controllers.Applications;
using JsonFx.Json;
using Servers;
using UnityEngine;
using Valvatro.Api.Common;
using Xunit;
using ApiButton = Valvatro.Api.Common.Button;

namespace Valvatro.Tests
{
    /// <summary>
    /// The scene as the menus need it: root controller (its Start not run), menu manager, the
    /// application controller made from its prefab, the media server stand-in over a library file.
    /// </summary>
    internal sealed class MenusWorld : IDisposable
    {
        public LoopbackServer Server;
        public MediaServer Media;
        public string LibraryPath;
        public RootController Root;
        public MenuManagerComponent Manager;

        public static MenusWorld Create(params Menu[] library)
        {
            var world = new MenusWorld();
            string folder = TestWorld.Reset();
            world.LibraryPath = Path.Combine(folder, "library.json");
            world.WriteLibrary(library);
            world.Server = new LoopbackServer();
            world.Media = new MediaServer(world.LibraryPath) { LibraryFile = world.LibraryPath };
            world.Media.Register(world.Server);
            ValvatroBusiness.Instance.Configuration.Ip = "127.0.0.1";
            ValvatroBusiness.Instance.Configuration.Port = world.Server.Port;
            ValvatroBusiness.Instance.SaveConfiguration();

            var root = new GameObject("Root");
            world.Manager = root.AddComponent<MenuManagerComponent>();
            world.Root = root.AddComponent<RootController>();
            world.Root.enabled = false;
            var prefab = new GameObject("ValvatroController");
            prefab.SetActive(false);
            prefab.AddComponent<ValvatroController>().enabled = false;
            typeof(RootController).GetField("_valvatroControllerPrefab", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(world.Root, prefab);
            world.Root.InstanciateValvatroController();
            return world;
        }

        public void WriteLibrary(params Menu[] library)
        {
            File.WriteAllText(LibraryPath, JsonWriter.Serialize(new { Menus = library }));
        }

        /// <summary>
        /// A bar made without starting the application, for the tests that open their menus themselves.
        /// </summary>
        public CrossBarComponent AddBar()
        {
            var bar = new GameObject("CrossBar").AddComponent<CrossBarComponent>();
            Root.MenuBar = bar;
            return bar;
        }

        public BaseMenuComponent Open(Menu menu, MenuType type = MenuType.Main)
        {
            Manager.StartCoroutine(Manager.LoadMenu(menu, type));
            EngineHost.RunFrame(0.1f);
            return Manager.LastMenuComponent;
        }

        public static Menu Menu(MenuCode code, params ApiButton[] buttons)
        {
            return new Menu { Id = Guid.NewGuid(), Code = code, Buttons = buttons };
        }

        public static ApiButton Button(string text, ButtonType type = ButtonType.Movie, Guid menuId = default(Guid), SeenState state = SeenState.NotSeen)
        {
            return new ApiButton { Id = Guid.NewGuid(), Text = text, Type = type, MenuId = menuId, SeenState = state };
        }

        public static string[] Texts(BaseMenuComponent menu)
        {
            return menu.GetComponentsInChildren<UnityEngine.UI.Button>().Select(b => b.GetComponentInChildren<UnityEngine.UI.Text>().text).ToArray();
        }

        public static void Click(Component view, string name)
        {
            view.GetComponentsInChildren<UnityEngine.UI.Button>().Single(b => b.name == name).onClick.Invoke();
        }

        /// <summary>
        /// Runs frames until the condition holds, letting the server's answers arrive (at most 10 s).
        /// </summary>
        public static bool WaitFor(Func<bool> condition)
        {
            var watch = System.Diagnostics.Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.ElapsedMilliseconds > 10000)
                {
                    return false;
                }
                EngineHost.RunFrame(0.1f);
                System.Threading.Thread.Sleep(5);
            }
            return true;
        }

        public void Dispose()
        {
            Server.Dispose();
            EngineHost.Reset();
        }
    }

    public class MenuTests
    {
        private static readonly Menu Movies = MenusWorld.Menu(MenuCode.Standard,
            MenusWorld.Button("Heat"), MenusWorld.Button("Alien", state: SeenState.Seen), MenusWorld.Button("Brazil", state: SeenState.InProgress));

        private static Menu MainMenu()
        {
            return MenusWorld.Menu(MenuCode.Standard,
                MenusWorld.Button("Movies", ButtonType.Folder, Movies.Id), MenusWorld.Button("Shows", ButtonType.Folder, Guid.NewGuid()));
        }

        [Fact]
        public void StartApplication_CreatesTheBarAndShowsTheMainMenuOfTheServer()
        {
            using (var world = MenusWorld.Create(MainMenu(), Movies))
            {
                world.Root.StartApplication();
                Assert.True(MenusWorld.WaitFor(() => world.Manager.Menus.Count == 1));

                Assert.IsType<CrossBarComponent>(world.Root.MenuBar);
                Assert.Same(ValvatroController.Instance.ForegroundSection, world.Root.MenuBar.transform.parent);
                Assert.True(ValvatroController.Instance.enabled);
                Assert.True(world.Manager.IsCurrentMenuIsMainMenu);
                Assert.Equal(new[] { "Movies", "Shows" }, MenusWorld.Texts(world.Manager.LastMenuComponent));
            }
        }

        [Fact]
        public void ClickingAButton_LoadsItsSubmenu_AndSelectingSetsTheBarContext()
        {
            using (var world = MenusWorld.Create(MainMenu(), Movies))
            {
                var bar = world.AddBar();
                world.Open(MainMenu());
                MenusWorld.Click(world.Manager.LastMenuComponent, "Movies");
                Assert.True(MenusWorld.WaitFor(() => world.Manager.Menus.Count == 2));

                var submenu = world.Manager.LastMenuComponent;
                Assert.IsType<ScrollMenuComponent>(submenu);
                Assert.False(world.Manager.Menus[0].gameObject.activeSelf);
                Assert.False(world.Manager.IsCurrentMenuIsMainMenu);
                Assert.Equal(new[] { "Heat", "Alien", "Brazil" }, MenusWorld.Texts(submenu));

                MenusWorld.Click(submenu, "Alien");
                Assert.Equal("Alien", ((ApiButton)bar.Context.Source).Text);
                Assert.Contains(Assets.Scripts.Business.CrossBarEnums.MenuBarItemsEnum.PlayMedia, bar.ShownItems);

                // A button whose menu the server does not have leaves the menus as they are.
                world.Manager.CloseLastMenu();
                MenusWorld.Click(world.Manager.LastMenuComponent, "Shows");
                EngineHost.RunFrames(1);
                Assert.Single(world.Manager.Menus);
                Assert.True(world.Manager.Menus[0].gameObject.activeSelf);
            }
        }

        [Fact]
        public void BonusAndTestPatternMenus_FadeTheMenuOutAndBackIn()
        {
            using (var world = MenusWorld.Create(MainMenu()))
            {
                world.AddBar();
                var main = world.Open(MainMenu());
                world.Manager.StartCoroutine(world.Manager.FadeOutLastMenu(false));
                EngineHost.RunFrames(1);
                Assert.False(main.gameObject.activeSelf);
                Assert.Equal(0, main.GetComponent<CanvasGroup>().alpha);

                world.Manager.StartCoroutine(world.Manager.ShowBonusMenu(MenusWorld.Menu(MenuCode.BonusCategory, MenusWorld.Button("Trailers", ButtonType.YoutubeCategory))));
                EngineHost.RunFrame(0.1f);
                var bonus = world.Manager.LastMenuComponent;
                Assert.Equal(MenuType.Bonus, bonus.MenuType);
                Assert.False(bonus.CanOrderButtons || bonus.CanFilterButtons);

                world.Manager.ShowMireVideoFolderMenu(MenusWorld.Menu(MenuCode.MireVideo, MenusWorld.Button("Colour bars", ButtonType.Image)));
                Assert.Equal(new[] { "Colour bars" }, MenusWorld.Texts(world.Manager.LastMenuComponent));
                Assert.Equal(3, world.Manager.Menus.Count);

                world.Manager.CloseLastMenu();
                world.Manager.CloseLastMenu();
                Assert.Same(main, world.Manager.LastMenuComponent);
                Assert.True(main.gameObject.activeSelf);
                Assert.Equal(1, main.GetComponent<CanvasGroup>().alpha);

                // Fading out with close set removes the menu.
                world.Manager.StartCoroutine(world.Manager.FadeOutLastMenu(true));
                EngineHost.RunFrames(1);
                Assert.Empty(world.Manager.Menus);
            }
        }

        [Fact]
        public void SeasonDetails_SelectsTheNextEpisode_AndStopsAfterTheLast()
        {
            using (var world = MenusWorld.Create(MainMenu()))
            {
                var bar = world.AddBar();
                var season = MenusWorld.Menu(MenuCode.SeasonDetails,
                    MenusWorld.Button("E1", ButtonType.TvShowEpisode), MenusWorld.Button("E2", ButtonType.TvShowEpisode));
                var menu = (SeasonDetailsMenu)world.Open(season, MenuType.Sub);
                MenusWorld.Click(menu, "E1");

                ApiButton next = null;
                menu.StartCoroutine(menu.SelectNextEpisode(b => next = b));
                Assert.Equal("E2", next.Text);
                Assert.Same(next, bar.Context.Source);

                menu.StartCoroutine(menu.SelectNextEpisode(b => next = b));
                Assert.Null(next);
                Assert.Equal("E2", menu.SelectedButton.Text);
            }
        }

        [Fact]
        public void RefreshTask_ShowsTheOpenMenusAsTheServerNowHasThem()
        {
            var main = MainMenu();
            using (var world = MenusWorld.Create(main, Movies))
            {
                world.AddBar();
                world.Open(main);
                main.Buttons[1].Text = "TV shows";
                world.WriteLibrary(main, Movies);

                ValvatroController.Instance.StartTask(TaskType.RefreshMedias);
                Assert.True(MenusWorld.WaitFor(() => MenusWorld.Texts(world.Manager.LastMenuComponent).Contains("TV shows")));
            }
        }
    }
}
