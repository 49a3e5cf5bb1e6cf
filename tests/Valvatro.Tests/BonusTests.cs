/*
 * Integration tests for the video bonus search and the media search menu. They run against a menus
 * world whose library file holds one movie button linked to one media, with a media server and a
 * fake video site on the world's loopback server. The constructor builds that world in French and
 * waits for the main menu. Each test then drives the engine frame by frame through Wait until the
 * expected state appears. Private methods and fields of the bonus component are reached by
 * reflection through Call, Field and Set, so renaming any of them breaks these tests at run time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Assets.Scripts.Business;
using Assets.Scripts.Business.CrossBarEnums;
using Assets.Scripts.Components.Crossbar;
using Assets.Scripts.Components.Menu;
using Assets.Scripts.Components.Search;
using Assets.Scripts.Components.Youtube;
using Assets.Scripts.Controllers.Downloads;
using Assets.Scripts.Framework;
using Assets.Scripts.Helpers.PlayerHelpers;
using Servers;
using UnityEngine;
using UnityEngine.EventSystems;
using Valvatro.Api.Common;
using Xunit;
using static Valvatro.Tests.MenusWorld;
using Button = Valvatro.Api.Common.Button;

namespace Valvatro.Tests
{
    public class BonusTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own world, and Dispose
        /// tears it down.
        /// </summary>
        private readonly MenusWorld _world = MenusWorld.Create();
        private readonly MediaServer _mediaServer;
        private readonly VideoSite _site;
        /// <summary>
        /// One id ties the library button, the library media, the server's VideoStatuses key and
        /// every Source button together.
        /// </summary>
        private readonly Guid _mediaId = Guid.NewGuid();

        public BonusTests()
        {
            // The button's MediaId and the media's Id are both _mediaId, so selecting the button
            // resolves to this media. Its Icon equals the picture Hash, which gives the search row
            // a poster to load. The release date is stored as ticks. The fr-FR title is the one
            // the French episode case expects.
            File.WriteAllText(_world.LibraryPath, "{\"Menus\":[{\"Id\":\"" + Guid.NewGuid() + "\",\"Buttons\":[{\"Id\":\"" + Guid.NewGuid() + "\",\"Text\":\"Blade Runner\"," +
                "\"Type\":\"Movie\",\"Icon\":\"poster\",\"MediaId\":\"" + _mediaId + "\"}]}],\"Media\":[{\"Id\":\"" + _mediaId + "\",\"ReleaseDate\":" + new DateTime(1982, 6, 25).Ticks + "," +
                "\"Titles\":{\"en-US\":\"Blade Runner\",\"fr-FR\":\"Le Pilote\"}}],\"Pictures\":[{\"Hash\":\"poster\",\"Width\":600,\"Height\":900}]}");
            _mediaServer = new MediaServer(_world.LibraryPath);
            // Registering before StartApplication lets the requests made at startup reach this
            // server.
            _mediaServer.Register(_world.Server);
            _site = new VideoSite(_world.Server);
            // Points the bonus search at the fake site, so only the videos added with AddVideo can
            // be found.
            ValvatroBusiness.Instance.Configuration.VideoSiteUrl = _site.Url;
            // The language is set both in settings and in the loaded culture, which is why the
            // asserted button texts are French.
            ValvatroBusiness.Instance.Settings.Language = "fr-FR";
            LanguageLoader.LoadRessource();
            LanguageLoader.SetCultureInfo(CultureInfo.CreateSpecificCulture("fr-FR"));
            _world.Root.gameObject.AddComponent<RvolutionPlayerHelper>();
            _world.Root.gameObject.AddComponent<ValvatroPictureDownloadManager>();
            _world.Root.StartApplication();
            // Fails the test in its constructor if the single menu from the library is not loaded
            // within Wait's default 20 seconds.
            Assert.True(Wait(() => _world.Manager.Menus.Count == 1));
        }

        public void Dispose() => _world.Dispose();

        /// <summary>
        /// The first button of the main menu is selected, so the bonus search runs for that media.
        /// The helper then waits until the newest menu is the bonus category menu and returns it.
        /// </summary>
        private BaseMenuComponent ShowBonus()
        {
            var main = _world.Manager.LastMenuComponent;
            main.Select(main.MenuModel.Buttons[0]);
            _world.Root.MenuBar.ShowYoutubeBonus();
            Assert.True(Wait(() => _world.Manager.LastMenuComponent.MenuModel.Code == MenuCode.BonusCategory));
            return _world.Manager.LastMenuComponent;
        }

        /// <summary>
        /// Every video gets the topic that TopicId expects for a movie's trailers. Only playable
        /// videos get a stream entry (720). A video added with playable false has none, and in the
        /// first test such a teaser ends up saved as Ban.
        /// </summary>
        private void AddVideo(string id, string title, bool playable)
        {
            _site.Catalogue.Add(new VideoSite.Video { Id = id, Title = title, Topics = new[] { "/m/02vxn" } });
            if (playable)
            {
                _site.Streams[id] = new[] { 720 };
            }
        }

        /// <summary>
        /// A Type target looks up a static method and invokes it with a null instance. Any other
        /// target looks up an instance method on its runtime type. Only non-public methods are
        /// found, so a public or renamed method makes GetMethod return null, and Invoke then
        /// throws.
        /// </summary>
        private static object Call(object target, string method, params object[] args)
        {
            return (target as Type ?? target.GetType()).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance)
                .Invoke(target is Type ? null : target, args);
        }

        private static T New<T>() where T : Component => new GameObject(typeof(T).Name).AddComponent<T>();

        /// <summary>
        /// Only non-public instance fields declared on the runtime type are found; a misspelt name
        /// gives null, and the caller then throws.
        /// </summary>
        private static FieldInfo Field(object target, string name) => target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance);

        private static void Set(object target, string field, object value) => Field(target, field).SetValue(target, value);

        /// <summary>
        /// Each pass runs one 0.05 second frame and sleeps 10 ms so work on other threads can
        /// advance. The condition is checked once more at the end, so a timeout returns false for
        /// the caller to assert. With a condition that is always false, it becomes a fixed pause of
        /// the given length.
        /// </summary>
        private static bool Wait(Func<bool> condition, double seconds = 20)
        {
            var clock = System.Diagnostics.Stopwatch.StartNew();
            while (!condition() && clock.Elapsed.TotalSeconds < seconds)
            {
                EngineHost.RunFrame(0.05f);
                System.Threading.Thread.Sleep(10);
            }
            return condition();
        }

        /// <summary>
        /// The component is created disabled unless asked otherwise. Tests that call its private
        /// methods directly keep it off, and only UnknownMedia turns it on to let it run its own
        /// search.
        /// </summary>
        private SearchBonusComponent Bonus(ButtonType type, string text, bool enabled = false)
        {
            var bonus = New<SearchBonusComponent>();
            bonus.enabled = enabled;
            bonus.Source = Source(type, text);
            return bonus;
        }

        /// <summary>
        /// The id is _mediaId, so the server knows the media unless a test replaces Id afterwards.
        /// </summary>
        private Button Source(ButtonType type, string text) => new Button { Id = _mediaId, Type = type, Text = text };

        [Fact]
        public void FilmBonus_SearchesChecksAndSharesStatuses()
        {
            // Seeds three statuses already known to the server: two OK and one Ban. Of these, only
            // "shared" and "banned" also exist on the site. The saved filter below leaves all
            // three out, so the test sees only statuses the component posts.
            _mediaServer.VideoStatuses[_mediaId] = new[] { ("shared", "2", "OK"), ("notfound", "4", "OK"), ("banned", "3", "Ban") }.Select(k => new MediaServer.VideoStatus
                { VideoId = k.Item1, VideoTitle = "Blade Runner 1982 bande annonce " + k.Item2, Language = "fr-FR", Category = "Trailers", Readability = k.Item3 }).ToList();
            AddVideo("noyear", "Blade Runner bande annonce", true);
            AddVideo("fr", "Blade Runner (1982) - Bande-Annonce VF", true);
            AddVideo("en", "Blade Runner 1982 Official Trailer", true);
            AddVideo("shared", "Blade Runner 1982 bande annonce 2", false);
            AddVideo("banned", "Blade Runner 1982 bande annonce 3", true);
            AddVideo("reaction", "Blade Runner 1982 trailer reaction", true);
            AddVideo("dead", "Blade Runner 1982 teaser", false);
            var menu = ShowBonus().MenuModel;
            Func<MediaServer.VideoStatus[]> saved = () => _mediaServer.VideoStatuses[_mediaId].Where(s => !new[] { "shared", "notfound", "banned" }.Contains(s.VideoId)).ToArray();
            // Three new statuses are expected: the two OK trailers and the unplayable teaser.
            Assert.True(Wait(() => saved().Length == 3));
            // One category button is shown for each YoutubeBonusType value, whether or not it has
            // results.
            Assert.Equal(Enum.GetValues(typeof(YoutubeBonusType)).Length, menu.Buttons.Length);
            // The count of 3 matches the two new OK trailers plus the already shared one with
            // status OK. The banned video, the reaction video and the title without a year are not
            // counted.
            Assert.Contains(menu.Buttons, b => b.Text == "Bandes-annonces : 3");
            // The only teaser has no stream and is saved as Ban, so no teaser count is shown.
            Assert.DoesNotContain(menu.Buttons, b => b.Text.StartsWith("Teasers :"));
            // Sorted so the comparison does not depend on the order in which checks finish.
            Assert.Equal(new[] { "dead:Teasers:Ban", "en:Trailers:OK", "fr:Trailers:OK" },
                saved().Select(s => $"{s.VideoId}:{s.Category}:{s.Readability}").OrderBy(s => s));
            // After the component is destroyed, the statuses are cleared and a two second pause
            // runs. The list must still be empty, so nothing is posted once the component is gone.
            UnityEngine.Object.Destroy(UnityEngine.Object.FindObjectOfType<SearchBonusComponent>().gameObject);
            EngineHost.RunFrame(0.1f);
            _mediaServer.VideoStatuses[_mediaId].Clear();
            Wait(() => false, 2);
            Assert.Empty(_mediaServer.VideoStatuses[_mediaId]);
        }

        [Fact]
        public void UnknownMedia_EndsTheSearch_AndTheSyncSendsNothing()
        {
            var bonus = Bonus(ButtonType.Movie, "Inconnu", true);
            // The id is replaced after Source is set, so the server does not know the media the
            // component later looks up.
            bonus.Source.Id = Guid.NewGuid();
            // Time.time advances only through the frames Wait runs, so this waits for six seconds
            // of engine time.
            var end = Time.time + 6;
            Assert.True(Wait(() => Time.time > end));
            Assert.False((bool)Field(bonus, "_youtubeSearchRunning").GetValue(bonus));
            Assert.DoesNotContain(UnityEngine.Debug.Messages, m => m.Contains("NullReferenceException"));
        }

        /// <summary>
        /// Each row gives the source type, the button text and the expected titles. A show gives
        /// the media's show name, a season gives its text, and an episode gives the library's
        /// French title. An episode with no text uses an unknown id and gets an empty list. A movie
        /// gives its text, "movie" and the year. A folder leaves titles null.
        /// </summary>
        [Theory]
        [InlineData(ButtonType.TvShow, "Saison 1", new[] { "Twin Peaks" })]
        [InlineData(ButtonType.TvShowSeason, "Saison 1", new[] { "Saison 1" })]
        [InlineData(ButtonType.TvShowEpisode, "Saison 1", new[] { "Le Pilote" })]
        [InlineData(ButtonType.TvShowEpisode, null, new string[0])]
        [InlineData(ButtonType.Movie, "Alien", new[] { "Alien", "movie", "(1982)" })]
        [InlineData(ButtonType.Folder, "Saison 1", null)]
        public void SourceTypes_GiveTheirTitles(ButtonType type, string text, string[] expected)
        {
            var bonus = Bonus(type, text);
            // With no text, the media is unknown to the server, which gives no title.
            Set(bonus, "_media", new Media { Id = text == null ? Guid.NewGuid() : _mediaId, TvShowName = "Twin Peaks" });
            List<string> titles = null;
            var done = false;
            // The private coroutine is wrapped in Run, so done is set when it ends, even in the
            // folder case where titles stays null.
            MenuManagerComponent.Instance.StartCoroutine(Run((IEnumerator)Call(bonus, "GetTitleForScrapCulture",
                CultureInfo.CreateSpecificCulture("fr-FR"), "(1982)", (Action<List<string>>)(k => titles = k)), () => done = true));
            Assert.True(Wait(() => done));
            Assert.Equal(expected, titles?.ToArray());
        }

        /// <summary>
        /// Yielding an IEnumerator makes the coroutine runner finish the inner routine before onEnd
        /// runs.
        /// </summary>
        private static IEnumerator Run(IEnumerator inner, Action onEnd)
        {
            yield return inner;
            onEnd();
        }

        [Fact]
        public void Category_OpensOnClickAndShowsFreshCountsOnBack()
        {
            // Three playable titles that all carry the year, so each of them can be accepted as a
            // trailer.
            foreach (var n in new[] { "1", "2", "3" })
            {
                AddVideo(n, "Blade Runner (1982) Bande Annonce " + n, true);
            }
            var categories = ShowBonus();
            // Two videos can be accepted within one frame, so the first count shown may be 2.
            Assert.True(Wait(() => Texts(categories).Any(t => t.StartsWith("Bandes-annonces : "))));
            Click(categories, "Bandes-annonces");
            EngineHost.RunFrame(0.1f);
            var results = _world.Manager.LastMenuComponent.MenuModel;
            Assert.Equal(MenuCode.BonusResult, results.Code);
            Assert.NotEmpty(results.Buttons);
            // Each accepted trailer carries rating 4, the same value the Rating theory gives a
            // matching trailer title.
            Assert.All(results.Buttons, b => Assert.Equal(4, b.Rating100));
            // Counts keep updating while the result menu is open. Closing it must show the final
            // count on the category menu.
            Assert.True(Wait(() => categories.MenuModel.Buttons.Any(b => b.Text == "Bandes-annonces : 3")));
            _world.Manager.CloseLastMenu();
            Assert.Contains("Bandes-annonces : 3", Texts(categories));
        }

        [Fact]
        public void Search_ShowsTheButtonsFound_AFocusedOneCanBePlayed_OrTheNoResultsRow()
        {
            // The query "runner" matches the one library title. The later query "alien" matches
            // nothing and gives the French no-results row.
            _world.Root.MenuBar.SearchCoroutine("runner");
            EngineHost.RunFrame(0.1f);
            var search = Assert.IsType<SearchMenuComponent>(_world.Manager.LastMenuComponent);
            var row = Assert.Single(search.Results.GetComponentsInChildren<SearchResultComponent>());
            Assert.Equal("Blade Runner", row.Title.text);
            // The poster is loaded after the row is created, from the library picture that the
            // button's icon names.
            Assert.True(Wait(() => row.Poster.sprite != null));
            Focus(search.Results, "Blade Runner");
            Assert.Equal(MenuBarContextsEnum.SearchMediaButton, _world.Root.MenuBar.Context.ContextType);
            Assert.Contains(MenuBarItemsEnum.PlayMedia, ((CrossBarComponent)_world.Root.MenuBar).ShownItems);
            search.Query.SearchInput.onEndEdit.Invoke("alien");
            EngineHost.RunFrame(0.1f);
            Assert.Equal(new[] { "Aucun résultat" }, search.Results.GetComponentsInChildren<SearchResultComponent>().Select(r => r.Title.text));
            // The stub's Select does nothing without a current EventSystem, so one is created
            // before the field is selected.
            New<EventSystem>();
            Assert.False(search.Query.IsUserTypingOnSearchField());
            search.Query.SearchInput.Select();
            Assert.True(search.Query.IsUserTypingOnSearchField());
        }

        [Theory]
        [InlineData("Blade-Runner trailer 1982", 4)]
        [InlineData("Blade Runner trailer reaction", 0)]
        [InlineData("Blade Runner 1982 interview", 0)]
        [InlineData("Alien 1982 trailer", 0)]
        public void Rating(string title, int expected)
        {
            // A hyphen in the title still matches and rates 4. A reaction video, an interview or a
            // different title rates 0.
            Assert.Equal(expected, Call(typeof(SearchBonusComponent), "CalculateRating", new[] { "Blade Runner" },
                (DateTime?)new DateTime(1982, 1, 1), title, CultureInfo.CreateSpecificCulture("en-US"), YoutubeBonusType.Trailers));
        }

        [Theory]
        [InlineData("blade runner (1982) - Official Trailer [HD]", "Official trailer hd")]
        [InlineData("Blade Runner: the final cut documentary special edition", "The final cut documentary s...")]
        public void ButtonText(string title, string expected)
        {
            // The release date and the lowercase search title are set by hand, so FormatForButton
            // can strip them from the video title. In the first row, removing the title, the year,
            // the dash and the brackets leaves "Official Trailer HD". This becomes "Official
            // trailer hd": first letter upper case, the rest lower case. The second row is cut to
            // 27 characters plus "...".
            var bonus = Bonus(ButtonType.Movie, "Blade Runner");
            Set(bonus, "_releaseDate", (DateTime?)new DateTime(1982, 1, 1));
            ((HashSet<string>)Field(bonus, "_searchTitles").GetValue(bonus)).Add("blade runner");
            Assert.Equal(expected, Call(bonus, "FormatForButton", title));
            // The two symbols are removed but the spaces on both sides stay, hence the double
            // space.
            Assert.Equal("Trailer  HD", Call(typeof(SearchBonusComponent), "RemoveOtherSymbols", "Trailer 🎬★ HD"));
        }

        [Fact]
        public void SearchString()
        {
            var bonus = Bonus(ButtonType.Movie, "Blade Runner");
            var titles = new[] { "fr-FR", "en-US" }.ToDictionary(CultureInfo.CreateSpecificCulture, k => new List<string> { "Blade Runner", "(1982)" });
            // Both cultures carry the same words, and each culture's words are joined by spaces
            // and quoted. The culture phrases are joined with '|', then come a space and the
            // category keywords, one quoted per culture, also joined with '|'.
            Assert.Equal("\"Blade Runner (1982)\"|\"Blade Runner (1982)\" \"bande annonce\"|\"trailer\"",
                Call(bonus, "PrepareYoutubeSearchString", titles, YoutubeBonusType.Trailers));
            // When every culture's list is empty, the search string is null.
            Assert.Null(Call(bonus, "PrepareYoutubeSearchString", titles.ToDictionary(k => k.Key, k => new List<string>()), YoutubeBonusType.Trailers));
        }

        [Theory]
        [InlineData(ButtonType.Movie, YoutubeBonusType.Trailers, "/m/02vxn")]
        [InlineData(ButtonType.TvShow, YoutubeBonusType.Trailers, "/m/0f2f9")]
        [InlineData(ButtonType.TvShow, YoutubeBonusType.OriginalTrailers, "/m/04rlf")]
        public void TopicId(ButtonType type, YoutubeBonusType category, string expected)
        {
            // The topic depends on the source type and the category. The Movie and Trailers row
            // matches the topic AddVideo puts on every video.
            Assert.Equal(expected, Call(Bonus(type, "Blade Runner"), "GetTopicID", category));
        }
    }
}
