using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Assets.Scripts.Business;
using Assets.Scripts.Components;
using Assets.Scripts.Components.Menu;
using Assets.Scripts.Components.ScrollList;
using Assets.Scripts.Components.Search;
using Assets.Scripts.Components.Youtube;
using Assets.Scripts.Controllers.Downloads;
using Assets.Scripts.Framework;
using Assets.Scripts.Helpers.PlayerHelpers;
using Assets.Scripts.Models.MenuBar;
using Servers;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Valvatro.Api.Common;
using Xunit;
using Button = Valvatro.Api.Common.Button;

namespace Valvatro.Tests
{
    /// <summary>
    /// Issue 8: bonus videos of a film or series, and the search views.
    /// </summary>
    public class BonusTests : IDisposable
    {
        private const string MovieTopic = "/m/02vxn";

        private class Runner : MonoBehaviour
        {
        }

        private readonly LoopbackServer _server = new LoopbackServer();
        private readonly MediaServer _mediaServer;
        private readonly VideoSite _site = new VideoSite();
        private readonly Guid _mediaId = Guid.NewGuid();
        private readonly GameObject _scene;

        public BonusTests()
        {
            var library = Path.Combine(TestWorld.Reset(), "library.json");
            File.WriteAllText(library, "{\"Media\":[{\"Id\":\"" + _mediaId + "\",\"Path\":\"/films/blade runner.mkv\",\"TvShowName\":\"Twin Peaks\"," +
                "\"Titles\":{\"en-US\":\"Blade Runner\",\"fr-FR\":\"Le Pilote\"}}],\"Pictures\":[{\"Hash\":\"poster\",\"Width\":600,\"Height\":900}]}");
            _mediaServer = new MediaServer(library);
            _mediaServer.Register(_server);
            var configuration = ValvatroBusiness.Instance.Configuration;
            configuration.Ip = "127.0.0.1";
            configuration.Port = _server.Port;
            configuration.VideoSiteUrl = _server.BaseUrl + "video/";
            var siteUrl = configuration.VideoSiteUrl;
            _server.Register("video/search", _site.Search);
            _server.Register("video/watch", r => _site.WatchPage(r, siteUrl));
            ValvatroBusiness.Instance.Settings.Language = "fr-FR";
            LanguageLoader.LoadRessource();
            LanguageLoader.SetCultureInfo(CultureInfo.CreateSpecificCulture("fr-FR"));

            _scene = new GameObject("Scene");
            _scene.AddComponent<RvolutionPlayerHelper>();
            _scene.AddComponent<ValvatroPictureDownloadManager>();
            _scene.AddComponent<MenuManagerComponent>();
            EngineHost.RunFrame(0.1f);
        }

        public void Dispose()
        {
            _server.Dispose();
        }

        private void AddVideo(string id, string title, bool playable, string topic = MovieTopic)
        {
            _site.Catalogue.Add(new VideoSite.Video { Id = id, Title = title, Thumbnail = "http://127.0.0.1/" + id + ".jpg", Topics = new[] { topic } });
            if (playable)
            {
                _site.Streams[id] = new[] { 720 };
            }
        }

        private static object Call(object target, string method, params object[] args)
        {
            var type = target as Type ?? target.GetType();
            return type.GetMethod(method, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static | BindingFlags.Instance)
                .Invoke(target is Type ? null : target, args);
        }

        private static void Set(object target, string field, object value)
        {
            target.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(target, value);
        }

        private static bool Wait(Func<bool> condition, double seconds = 20)
        {
            var clock = System.Diagnostics.Stopwatch.StartNew();
            while (!condition())
            {
                if (clock.Elapsed.TotalSeconds > seconds)
                {
                    return false;
                }
                EngineHost.RunFrame(0.05f);
                System.Threading.Thread.Sleep(10);
            }
            return true;
        }

        /// <summary>A bonus search of the media; a disabled one does not start.</summary>
        private SearchBonusComponent Bonus(ButtonType type, string text, bool enabled = false)
        {
            var bonus = new GameObject("Bonus").AddComponent<SearchBonusComponent>();
            bonus.enabled = enabled;
            bonus.Source = new Button { Id = _mediaId, Type = type, Text = text, ReleaseDate = new DateTime(1982, 6, 25).Ticks };
            return bonus;
        }

        // Job 1: the bar starts the search for the selected film; statuses shared first, results rated,
        // checked through the extractor, counted on the category labels and sent to the server.
        [Fact]
        public void FilmBonus_SearchesChecksAndSharesStatuses()
        {
            _mediaServer.VideoStatuses[_mediaId] = new List<MediaServer.VideoStatus>
            {
                new MediaServer.VideoStatus { VideoId = "shared", VideoTitle = "Blade Runner 1982 bande annonce 2", Language = "fr-FR", Category = "Trailers", Readability = "OK" },
                new MediaServer.VideoStatus { VideoId = "notfound", VideoTitle = "Blade Runner 1982 bande annonce 4", Language = "fr-FR", Category = "Trailers", Readability = "OK" },
                new MediaServer.VideoStatus { VideoId = "banned", VideoTitle = "Blade Runner 1982 bande annonce 3", Language = "fr-FR", Category = "Trailers", Readability = "Ban" },
            };
            AddVideo("fr", "Blade Runner (1982) - Bande-Annonce VF", true);
            AddVideo("en", "Blade Runner 1982 Official Trailer", true);
            AddVideo("shared", "Blade Runner 1982 bande annonce 2", false);
            AddVideo("banned", "Blade Runner 1982 bande annonce 3", true);
            AddVideo("reaction", "Blade Runner 1982 trailer reaction", true);
            AddVideo("dead", "Blade Runner 1982 teaser", false);

            var bar = _scene.AddComponent<Assets.Scripts.Components.Crossbar.CrossBarComponent>();
            bar.Context = new MenuBarContext { Source = new Button { Id = _mediaId, Type = ButtonType.Movie, Text = "Blade Runner", ReleaseDate = new DateTime(1982, 6, 25).Ticks } };
            bar.ShowYoutubeBonus();

            Func<MediaServer.VideoStatus[]> saved = () => _mediaServer.VideoStatuses[_mediaId].Where(s =>  s.VideoId != "shared" && s.VideoId != "notfound" && s.VideoId != "banned").ToArray();
            Assert.True(Wait(() => saved().Length == 3));

            var menu = MenuManagerComponent.Instance.LastMenuComponent.MenuModel;
            Assert.Equal(MenuCode.BonusCategory, menu.Code);
            Assert.Equal(Enum.GetValues(typeof(YoutubeBonusType)).Length, menu.Buttons.Length);
            Assert.Contains(menu.Buttons, b => b.Text == "Bandes-annonces : 3");
            Assert.DoesNotContain(menu.Buttons, b => b.Text.StartsWith("Teasers :"));
            Assert.Equal(new[] { "dead:Teasers:Ban", "en:Trailers:OK", "fr:Trailers:OK" },
                saved().Select(s => $"{s.VideoId}:{s.Category}:{s.Readability}").OrderBy(s => s));

            // Destroying the component stops the work: statuses found later are not sent.
            UnityEngine.Object.Destroy(UnityEngine.Object.FindObjectOfType<SearchBonusComponent>().gameObject);
            EngineHost.RunFrame(0.1f);
            _mediaServer.VideoStatuses[_mediaId].Clear();
            Wait(() => false, 2);
            Assert.Empty(_mediaServer.VideoStatuses[_mediaId]);
        }

        // Job 2: the titles that each kind of source searches with, in the user's language.
        [Theory]
        [InlineData(ButtonType.TvShow, "Saison 1", new[] { "Twin Peaks" })]
        [InlineData(ButtonType.TvShowSeason, "Saison 1", new[] { "Saison 1" })]
        [InlineData(ButtonType.TvShowEpisode, "Saison 1", new[] { "Le Pilote" })]
        [InlineData(ButtonType.Movie, "Alien", new[] { "Alien", "movie", "(1982)" })]
        [InlineData(ButtonType.Folder, "Saison 1", null)]
        public void SourceTypes_GiveTheirTitles(ButtonType type, string text, string[] expected)
        {
            var bonus = Bonus(type, text);
            Set(bonus, "_media", new Media { Id = _mediaId, TvShowName = "Twin Peaks" });
            List<string> titles = null;
            var done = false;
            bonus.gameObject.AddComponent<Runner>().StartCoroutine(Run((IEnumerator)Call(bonus, "GetTitleForScrapCulture",
                CultureInfo.CreateSpecificCulture("fr-FR"), "(1982)", (Action<List<string>>)(k => titles = k)), () => done = true));
            Assert.True(Wait(() => done));
            Assert.Equal(expected, titles?.ToArray());
        }

        private static IEnumerator Run(IEnumerator inner, Action onEnd)
        {
            yield return inner;
            onEnd();
        }

        // Job 3: a category shows its accepted videos; coming back refreshes the category labels.
        [Fact]
        public void Category_ShowsItsVideosAndRefreshesOnReturn()
        {
            AddVideo("fr", "Blade Runner (1982) Bande Annonce", true);
            var bonus = Bonus(ButtonType.Movie, "Blade Runner", true);
            Assert.True(Wait(() => MenuManagerComponent.Instance.LastMenuComponent?.MenuModel?.Buttons?.Any(b => b.Text.EndsWith(": 1")) == true));
            var categories = MenuManagerComponent.Instance.LastMenuComponent;
            var trailers = categories.MenuModel.Buttons.First(b => b.Text.EndsWith(": 1"));

            bonus.StartCoroutine(bonus.GoToCategoryResults(trailers));
            EngineHost.RunFrames(1);
            Assert.True(bonus.IsCategoryMenuFocused());
            var results = MenuManagerComponent.Instance.LastMenuComponent.MenuModel;
            Assert.Equal(MenuCode.BonusResult, results.Code);
            Assert.Equal(new[] { "fr" }, results.Buttons.Select(b => b.YoutubeVideoId));

            bonus.CategoryMenuGotFocusBack();
            EngineHost.RunFrames(1);
            Assert.False(bonus.IsCategoryMenuFocused());
        }

        // Job 4: a result shows its title and poster at the picture's size; the list shows "no
        // results" for none; the search field tells whether the user types in it.
        [Fact]
        public void SearchViews_ShowResultsAndTyping()
        {
            var result = new GameObject("Result").AddComponent<SearchResultComponent>();
            result.Title = new GameObject("Title").AddComponent<Text>();
            var poster = new GameObject("Poster", typeof(RectTransform));
            poster.GetComponent<RectTransform>().sizeDelta = new Vector2(200, 400);
            result.Poster = poster.AddComponent<Image>();
            result.PosterRatioFitter = poster.AddComponent<AspectRatioFitter>();
            result.Item = new SearchItem { Title = "Alien", BackgroundHash = "poster" };
            Assert.True(Wait(() => result.Poster.sprite != null));
            Assert.Equal("Alien", result.Title.text);
            Assert.Equal(new Vector2(200, 300), result.Poster.rectTransform.sizeDelta);
            Assert.Equal(200f / 300f, result.PosterRatioFitter.aspectRatio, 3);

            var list = new GameObject("List").AddComponent<VerticalSearchResultsComponent>();
            var scroll = new GameObject("Scroll").AddComponent<ScrollListVerticalSearchResults>();
            var row = new GameObject("Row");
            row.AddComponent<Text>();
            Set(list, "_resultsList", scroll);
            Set(list, "_verticalSearchResultElementPrefab", row);
            list.Init(null);
            foreach (var empty in new[] { null, new List<VerticalSearchResultModel>() })
            {
                list.Replace(empty);
                EngineHost.RunFrame(0.1f);
                Assert.Equal(new[] { "Aucun résultat" }, scroll.GetComponentsInChildren<Text>().Select(t => t.text));
            }
            list.Replace(new List<VerticalSearchResultModel> { new VerticalSearchResultModel { Name = "Alien" }, new VerticalSearchResultModel { Name = "Aliens" } });
            EngineHost.RunFrame(0.1f);
            Assert.Equal(new[] { "Alien", "Aliens" }, scroll.GetComponentsInChildren<Text>().Select(t => t.text));

            var search = new GameObject("Search").AddComponent<SearchComponent>();
            search.SearchInput = new GameObject("Input").AddComponent<InputField>();
            new GameObject("EventSystem").AddComponent<EventSystem>();
            EngineHost.RunFrame(0.1f);
            Assert.False(search.IsUserTypingOnSearchField());
            search.SearchInput.Select();
            Assert.True(search.IsUserTypingOnSearchField());
        }

        // Job 5, rating: excluded terms, category terms, title words, year.
        [Theory]
        [InlineData("Blade-Runner trailer 1982", "en-US", YoutubeBonusType.Trailers, 4)]
        [InlineData("Blade Runner Bande-Annonce", "fr-FR", YoutubeBonusType.Trailers, 3)]
        [InlineData("Blade Runner trailer reaction", "en-US", YoutubeBonusType.Trailers, 0)]
        [InlineData("Blade Runner 1982 interview", "en-US", YoutubeBonusType.Trailers, 0)]
        [InlineData("Alien 1982 trailer", "en-US", YoutubeBonusType.Trailers, 0)]
        public void Rating(string title, string culture, YoutubeBonusType category, int expected)
        {
            Assert.Equal(expected, Call(typeof(SearchBonusComponent), "CalculateRating", new[] { "Blade Runner" },
                (DateTime?)new DateTime(1982, 1, 1), title, CultureInfo.CreateSpecificCulture(culture), category));
        }

        // Job 5, button text: titles and year removed, punctuation dropped, 29-character cap, symbols removed.
        [Theory]
        [InlineData("blade runner (1982) - Official Trailer [HD]", "Official trailer hd")]
        [InlineData("Blade Runner: the final cut documentary special edition", "The final cut documentary s...")]
        public void ButtonText(string title, string expected)
        {
            var bonus = Bonus(ButtonType.Movie, "Blade Runner");
            Set(bonus, "_releaseDate", (DateTime?)new DateTime(1982, 1, 1));
            ((HashSet<string>)typeof(SearchBonusComponent).GetField("_searchTitles", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(bonus)).Add("blade runner");
            Assert.Equal(expected, Call(bonus, "FormatForButton", title));
            Assert.Equal("Trailer  HD", Call(typeof(SearchBonusComponent), "RemoveOtherSymbols", "Trailer 🎬★ HD"));
        }

        // Job 5, search string: quoted titles per culture, then the category terms of every culture;
        // no titles or no terms gives no search.
        [Fact]
        public void SearchString()
        {
            var bonus = Bonus(ButtonType.Movie, "Blade Runner");
            var fr = CultureInfo.CreateSpecificCulture("fr-FR");
            var en = CultureInfo.CreateSpecificCulture("en-US");
            var titles = new Dictionary<CultureInfo, List<string>>
            {
                { fr, new List<string> { "Blade Runner", "(1982)" } },
                { en, new List<string> { "Blade Runner", "(1982)" } },
            };
            Assert.Equal("\"Blade Runner (1982)\"|\"Blade Runner (1982)\" \"bande annonce\"|\"trailer\"",
                Call(bonus, "PrepareYoutubeSearchString", titles, YoutubeBonusType.Trailers));
            Assert.Equal("\"Blade Runner (1982)\" \"making of\"|\"behind the scenes\"",
                Call(bonus, "PrepareYoutubeSearchString", new Dictionary<CultureInfo, List<string>> { { en, titles[en] } }, YoutubeBonusType.MakingOf));
            Assert.Null(Call(bonus, "PrepareYoutubeSearchString", new Dictionary<CultureInfo, List<string>> { { en, new List<string>() } }, YoutubeBonusType.Trailers));
        }

        // Job 5, topic id: by the source's type, and the original trailers' own topic.
        [Theory]
        [InlineData(ButtonType.Movie, YoutubeBonusType.Trailers, "/m/02vxn")]
        [InlineData(ButtonType.TvShow, YoutubeBonusType.Trailers, "/m/0f2f9")]
        [InlineData(ButtonType.TvShow, YoutubeBonusType.OriginalTrailers, "/m/04rlf")]
        public void TopicId(ButtonType type, YoutubeBonusType category, string expected)
        {
            Assert.Equal(expected, Call(Bonus(type, "Blade Runner"), "GetTopicID", category));
        }
    }
}
