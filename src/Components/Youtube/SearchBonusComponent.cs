/*
 * Finds YouTube videos for the item in Source, sorts them by YoutubeBonusType category, and shows
 * them in a bonus menu with one button per category whose label carries a running count. Start
 * builds the per-category stores and the category menu, shuffles the category order, then runs
 * three coroutines side by side. SearchCoroutine resolves the media and its titles, loads statuses
 * the server already holds into _tempFinalResults or _bannedResults, and queues rated YouTube
 * search hits in _ratedResults. ValidationCoroutineWorker dequeues those hits, promotes the ones
 * the server already knew and checks the others with the player's URL extractor, while
 * SyncToCloudCoroutine sends the new statuses back in batches. All three share this component's
 * dictionaries and flags, and Unity runs them on the main thread, so shared state only changes
 * between their yields.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Assets.Scripts.Business;
using Assets.Scripts.Business.Youtube.Api;
using Assets.Scripts.Business.Youtube.Api.Results;
using Assets.Scripts.Components.Menu;
using Assets.Scripts.Helpers;
using Assets.Scripts.Helpers.PlayerHelpers;
using Valvatro.Api.Common;
using Valvatro.Api.Common.Results;
using UnityEngine;
using Button = Valvatro.Api.Common.Button;

namespace Assets.Scripts.Components.Youtube
{
    using Menu = Valvatro.Api.Common.Menu;

    /// <summary>
    /// The user opens a category's videos through GoToCategoryResults, and the owner of the menus
    /// calls CategoryMenuGotFocusBack when the category list is shown again.
    /// </summary>
    public class SearchBonusComponent : MonoBehaviour
    {
        /// <summary>
        /// Result count asked of YoutubeApiClient.SearchRequest; exactly one request is made per
        /// category.
        /// </summary>
        private const int NbYoutubeResultsPerRequest = 50;
        /// <summary>
        /// Largest batch sent in one SaveYoutubeSearch call; any remaining statuses wait for the
        /// next cycle.
        /// </summary>
        private const int MaxStatusToSyncToCloud = 50;

        /// <summary>
        /// Seconds SyncToCloudCoroutine waits before each batch.
        /// </summary>
        private readonly float _waitBetweenEachCloudSync = 5;
        /// <summary>
        /// Titles used for the search, gathered from every culture. CalculateRating counts their
        /// words in a video title and FormatForButton strips them from the label.
        /// </summary>
        private readonly HashSet<string> _searchTitles = new HashSet<string>();
        /// <summary>
        /// One button per category. The same instances sit in the category menu, so
        /// AddThisAsFinalResult changes their Text and then asks the menu to redraw them.
        /// </summary>
        private readonly Dictionary<YoutubeBonusType, Button> _buttons = new Dictionary<YoutubeBonusType, Button>();
        /// <summary>
        /// Statuses set by the extractor and waiting to be sent. ProcessWithYoutubeExtractor
        /// appends to the end, SyncToCloudCoroutine removes from the front.
        /// </summary>
        private readonly List<YoutubeVideoStatus> _updatedElements = new List<YoutubeVideoStatus>();


        /// <summary>
        /// The item searched for: its Id, Type, Text and ReleaseDate drive the media lookup, the
        /// choice of titles and the topic id.
        /// </summary>
        public Button Source;

        //PRIVATE VARIABLES : INIT
        private Menu _categoryMenu;
        /// <summary>
        /// Set only when GetMedia returns a media with a non-empty Id; its Id keys every later
        /// server call.
        /// </summary>
        private Media _media;
        /// <summary>
        /// Its year feeds the "(year)" title part, the rating bonus and the label cleanup.
        /// </summary>
        private DateTime? _releaseDate;
        /// <summary>
        /// Every enum value. It is shuffled after the menu is built, so the menu keeps enum order
        /// while searching and validation follow the shuffled order.
        /// </summary>
        private List<YoutubeBonusType> _categories;
        /// <summary>
        /// True while one category's videos are on screen. The searching indicator is then hidden
        /// and category buttons are not redrawn.
        /// </summary>
        private bool _isLookingAtACategory;

        //PRIVATE VARIABLES : WORKING
        private Dictionary<YoutubeBonusType, Queue<VideoItem>> _ratedResults;
        /// <summary>
        /// Per category, video id to button for videos judged unplayable, either by the server or
        /// by the extractor.
        /// </summary>
        private Dictionary<YoutubeBonusType, Dictionary<string, Button>> _bannedResults;
        /// <summary>
        /// Per category, playable videos the server already knew. They stay hidden until the
        /// YouTube search returns the same video, then move to _finalResults without extraction.
        /// </summary>
        private Dictionary<YoutubeBonusType, Dictionary<string, Button>> _tempFinalResults;
        /// <summary>
        /// Per category, the videos the user can open; their count is appended to the category
        /// label.
        /// </summary>
        private Dictionary<YoutubeBonusType, Dictionary<string, Button>> _finalResults;
        /// <summary>
        /// True from Start until SearchCoroutine has either failed to get a media or finished every
        /// category search.
        /// </summary>
        private bool _youtubeSearchRunning;
        /// <summary>
        /// Set by OnDestroy. It stops the validation loop and lets the sync loop exit once nothing
        /// is pending.
        /// </summary>
        private bool _cancelledByUser;

        //PRIVATE VARIABLES : OBJECTS
        private GameObject _visualSearching;
        /// <summary>
        /// The menu showing the category buttons, captured right after ShowBonusMenu.
        /// </summary>
        private BaseMenuComponent _currentMenu;

        /// <summary>
        /// Work remains while the search runs or while any category queue still holds hits to
        /// validate. Update and both background loops test it.
        /// </summary>
        private bool IsWorking
        {
            get
            {
                if (!_youtubeSearchRunning)
                {
                    return _ratedResults.Values.Any(category => category.Any());
                }

                return true;
            }
        }

        /// <summary>
        /// Every category gets an entry in all four stores before any coroutine starts, so later
        /// code indexes them without checks. The menu is shown first, so _currentMenu is set before
        /// AddThisAsFinalResult can redraw a button.
        /// </summary>
        private IEnumerator Start()
        {
            _ratedResults = new Dictionary<YoutubeBonusType, Queue<VideoItem>>();
            _tempFinalResults = new Dictionary<YoutubeBonusType, Dictionary<string, Button>>();
            _finalResults = new Dictionary<YoutubeBonusType, Dictionary<string, Button>>();
            _bannedResults = new Dictionary<YoutubeBonusType, Dictionary<string, Button>>();
            _youtubeSearchRunning = true;
            _cancelledByUser = false;
            _isLookingAtACategory = false;

            _categories = Enum.GetValues(typeof(YoutubeBonusType)).Cast<YoutubeBonusType>().ToList();

            foreach (var category in _categories)
            {
                _ratedResults.Add(category, new Queue<VideoItem>());
                _tempFinalResults.Add(category, new Dictionary<string, Button>());
                _finalResults.Add(category, new Dictionary<string, Button>());
                _bannedResults.Add(category, new Dictionary<string, Button>());
            }

            // Source.ReleaseDate is read as ticks; a release date already set on this component is
            // kept.
            if (Source.ReleaseDate.HasValue && !_releaseDate.HasValue)
            {
                _releaseDate = new DateTime(Source.ReleaseDate.Value);
            }

            yield return PrepareCategoryMenuAndStart();

            // Shuffle reorders this same list in place.
            _categories = Shuffle(_categories);

            // The worker starts before the search, so it is already waiting when the first hits
            // are queued; the three loops interleave at their yields.
            StartCoroutine(ValidationCoroutineWorker());
            StartCoroutine(SearchCoroutine());
            StartCoroutine(SyncToCloudCoroutine());
        }

        /// <summary>
        /// Each cycle waits, then takes up to MaxStatusToSyncToCloud statuses from the front of
        /// _updatedElements. For example, 120 pending statuses go out as 50, 50 and 20 over three
        /// cycles.
        /// </summary>
        private IEnumerator SyncToCloudCoroutine()
        {
            while (IsWorking || _updatedElements.Any() || _ratedResults.Count > 0)
            {
                yield return new WaitForSeconds(_waitBetweenEachCloudSync);

                // After OnDestroy the loop ends as soon as no status is pending.
                if (_cancelledByUser && !_updatedElements.Any())
                {
                    yield break;
                }

                YoutubeVideoStatus[] arrayUpdatedElements = _updatedElements.Take(MaxStatusToSyncToCloud).ToArray();
                // With nothing pending there is nothing to save, nor a media when its lookup failed.
                if (arrayUpdatedElements.Length == 0)
                {
                    continue;
                }
                // The batch leaves the list before the call. A failed save is only logged, and the
                // batch is not added back.
                _updatedElements.RemoveRange(0, arrayUpdatedElements.Length);

                SaveYoutubeSearchResult saveResult = null;
                yield return ValvatroClient.SaveYoutubeSearch(ValvatroBusiness.Instance.AuthKey, _media.Id,
                    arrayUpdatedElements, r => { saveResult = r; });

                if (saveResult == null || saveResult.ErrorCode != ErrorCode.Success)
                {
                    Debug.LogError("Save has failed");
                }
            }
        }

        /// <summary>
        /// Keeps the searching indicator visible only while the category list is in view, and
        /// destroys it once IsWorking turns false.
        /// </summary>
        private void Update()
        {
            if (_visualSearching != null && _visualSearching.activeSelf == _isLookingAtACategory)
            {
                _visualSearching.SetActive(!_isLookingAtACategory);
            }

            if (!IsWorking && _visualSearching != null)
            {
                Destroy(_visualSearching);
            }
        }

        /// <summary>
        /// Labels come from the "Bonus.{category}" localization key and icons from a per-category
        /// theme path. The click handler is attached after ShowBonusMenu, so LastMenuComponent is
        /// the menu just shown.
        /// </summary>
        private IEnumerator PrepareCategoryMenuAndStart()
        {
            // Lets init and fill menu with BonusType categories
            foreach (var category in _categories)
            {
                _buttons.Add(category, new Button()
                {
                    Id = Guid.NewGuid(),
                    Text = LocalizationComponent.TranslateText($"Bonus.{category}"),
                    Type = ButtonType.YoutubeCategory,
                    Icon = $"component/Themes/Bonus/{category}"
                });
            }

            _categoryMenu = new Menu()
            {
                Id = Guid.NewGuid(),
                Buttons = _buttons.Values.ToArray(),
                Code = MenuCode.BonusCategory
            };

            yield return MenuManagerComponent.Instance.FadeOutLastMenu(false);
            yield return MenuManagerComponent.Instance.ShowBonusMenu(_categoryMenu);
            _currentMenu = MenuManagerComponent.Instance.LastMenuComponent;
            _currentMenu.OnButtonClick = button => StartCoroutine(GoToCategoryResults(button));
        }

        private IEnumerator SearchCoroutine()
        {
            // The user's language is the main culture; en-US is added as a second culture when it
            // differs.
            var cultureScrap = CultureInfo.CreateSpecificCulture(ValvatroBusiness.Instance.Settings.Language);
            var cultureEnglish = CultureInfo.CreateSpecificCulture("en-US");

            string releaseDate = null;
            // For a 1994 release this gives "(1994)". It stays null when the date's text equals
            // the minimum-date text shown here.
            if (_releaseDate.HasValue && _releaseDate.ToString() != "01/01/0001 00:00:00")
            {
                releaseDate = $"({_releaseDate.Value.Year})";
            }

            MediaResult mediaResult = null;
            yield return ValvatroClient.GetMedia(Source.Id, (result) => { mediaResult = result; });

            // Without a media, or with an empty Id, nothing is searched and _media stays null.
            if (mediaResult == null || mediaResult.MediaInfo == null)
            {
                _youtubeSearchRunning = false;
            }
            else if (mediaResult.MediaInfo.Id == Guid.Empty)
            {
                _youtubeSearchRunning = false;
            }
            else
            {
                _media = mediaResult.MediaInfo;

                // Title parts per culture. A culture is absent when its title lookup ended without
                // calling back.
                var TitlesByCulture = new Dictionary<CultureInfo, List<string>>();

                yield return GetTitleForScrapCulture(cultureScrap, releaseDate,
                    k => { TitlesByCulture.Add(cultureScrap, k); });

                // Skipped when the user's language is en-US; adding the same culture twice would
                // throw on the duplicate key.
                if (cultureScrap.Name != cultureEnglish.Name)
                {
                    yield return GetTitleForOtherCulture(cultureEnglish, releaseDate,
                        k => { TitlesByCulture.Add(cultureEnglish, k); });
                }

                // Runs after the titles are fetched, so _searchTitles is filled when the server's
                // statuses are rated.
                yield return EarlySearchRequest();

                // Categories are searched one after another in shuffled order, while the worker
                // validates hits from the categories already searched.
                foreach (var category in _categories)
                {
                    yield return GetResults(category, TitlesByCulture);
                }

                _youtubeSearchRunning = false;
            }
        }

        /// <summary>
        /// Asks the server for statuses it already stores for this media: once in the user's
        /// language, and once in en-US when that differs. Failed or empty answers are dropped;
        /// admin users get a warning naming the first check that failed.
        /// </summary>
        private IEnumerator EarlySearchRequest()
        {
            var langs = new List<string>();

            langs.Add(ValvatroBusiness.Instance.Settings.Language);
            if (ValvatroBusiness.Instance.Settings.Language != "en-US")
            {
                langs.Add("en-US");
            }

            var youtubeVideoStatus = new List<YoutubeVideoStatus>();

            foreach (var lang in langs)
            {
                YoutubeStartSearchResult youtubeStartSearchResult = null;

                yield return ValvatroClient.YoutubeStartSearchRequest(ValvatroBusiness.Instance.AuthKey, _media.Id,
                    lang, result => { youtubeStartSearchResult = result; });

                if (IsResultFromMutualizationValid(youtubeStartSearchResult))
                {
                    youtubeVideoStatus.AddRange(youtubeStartSearchResult.Status);
                }
                else if (ValvatroBusiness.Instance.IsAdminUser)
                {
                    if (youtubeStartSearchResult == null)
                    {
                        NotificatorComponent.Instance.Show("1: youtubeStartSearchResult == null",
                            NotificationType.Warning);
                    }
                    else if (youtubeStartSearchResult.ErrorCode != ErrorCode.Success)
                    {
                        NotificatorComponent.Instance.Show(
                            "2: youtubeStartSearchResult.ErrorCode est " + youtubeStartSearchResult.ErrorCode,
                            NotificationType.Warning);
                    }
                    else if (youtubeStartSearchResult.Status == null)
                    {
                        NotificatorComponent.Instance.Show("3: youtubeStartSearchResult.Status == null",
                            NotificationType.Warning);
                    }
                    else if (youtubeStartSearchResult.Status.Length == 0)
                    {
                        NotificatorComponent.Instance.Show("4: youtubeStartSearchResult.Status.Length == 0",
                            NotificationType.Warning);
                    }
                }
            }

            // Runs once both answers are in, with their statuses merged in request order.
            EarlyPopulateCategories(youtubeVideoStatus);
        }

        private bool IsResultFromMutualizationValid(YoutubeStartSearchResult youtubeStartSearchResult)
        {
            return (youtubeStartSearchResult != null &&
                    youtubeStartSearchResult.ErrorCode == ErrorCode.Success &&
                    youtubeStartSearchResult.Status != null &&
                    youtubeStartSearchResult.Status.Length > 0);
        }

        /// <summary>
        /// Statuses marked OK go to _tempFinalResults and wait for the YouTube search to return the
        /// same video. Any other readability goes straight to _bannedResults, so the worker skips
        /// that video. A status that throws, such as one with an unknown language name or a video
        /// id already banned in its category, is logged and skipped without stopping the loop.
        /// </summary>
        private void EarlyPopulateCategories(IEnumerable<YoutubeVideoStatus> youtubeVideoStatus)
        {
            foreach (var videoInfo in youtubeVideoStatus)
            {
                try
                {
                    var culture = CultureInfo.CreateSpecificCulture(videoInfo.Language);
                    var result = new Button()
                    {
                        Id = Guid.NewGuid(),
                        Icon = videoInfo.ThumbnailUrl,
                        Rating100 =
                            CalculateRating(_searchTitles, _releaseDate, videoInfo.VideoTitle, culture,
                                videoInfo.Category),
                        Text = FormatForButton(videoInfo.VideoTitle),
                        YoutubeVideoId = videoInfo.VideoId,
                        Type = ButtonType.YoutubeResult,
                        IsAllowedForChildren = false
                    };

                    if (videoInfo.Readability == YoutubeVideoReadability.OK)
                    {
                        AddThisAsTempFinalResult(result, videoInfo.Category);
                    }
                    else
                    {
                        _bannedResults[videoInfo.Category].Add(videoInfo.VideoId, result);
                    }
                }
                catch (Exception exception)
                {
                    Debug.LogError(exception);
                }
            }
        }

        /// <summary>
        /// The clicked button is matched by reference against the category buttons. The menu gets a
        /// copy of that category's buttons as they are now, so videos found later do not appear in
        /// the open menu. Setting _isLookingAtACategory stops label redraws until
        /// CategoryMenuGotFocusBack.
        /// </summary>
        public IEnumerator GoToCategoryResults(Button buttonSource)
        {
            // Youtube category
            YoutubeBonusType? categoryAsked = _buttons.Where(p => p.Value == buttonSource).Select(p => p.Key).FirstOrDefault();

            var category = new Menu()
            {
                Id = Guid.NewGuid(),
                Buttons = _finalResults[categoryAsked.Value].Values.ToArray(),
                Code = MenuCode.BonusResult
            };

            _isLookingAtACategory = true;
            yield return MenuManagerComponent.Instance.LoadMenu(category, MenuType.Bonus);
        }

        /// <summary>
        /// Each pass takes at most one hit from each category queue, in _categories order, so
        /// categories advance evenly. Extraction is awaited, so only one video is checked at a
        /// time. A hit already final or banned in any category is dropped, so a video lands in one
        /// category only.
        /// </summary>
        private IEnumerator ValidationCoroutineWorker()
        {
            while (IsWorking && !_cancelledByUser)
            {
                yield return
                    new WaitUntil(
                        () => _ratedResults.Values.Any(category => category.Any()));
                foreach (var category in _categories)
                {
                    if (_ratedResults[category].Count != 0)
                    {
                        var item = _ratedResults[category].Dequeue();
                        if (!IsAlreadyChecked(category, item))
                        {
                            // We can find unreadable videos from mutualisation servers
                            if (IsVideoAlreadyMutualized(category, item))
                            {
                                // Reuses the button built from the server status; no extractor
                                // call is made and no status is sent back.
                                AddThisAsFinalResult(
                                    _tempFinalResults[category][item.Item.id.videoId], category);
                            }
                            else
                            {
                                // We didn't find the video, so we must extract
                                yield return ProcessWithYoutubeExtractor(category, item);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The status starts NotDefined and becomes Ban or OK from the extractor result. Only those
        /// two outcomes are queued for sync.
        /// </summary>
        private IEnumerator ProcessWithYoutubeExtractor(YoutubeBonusType category, VideoItem videoToValidate)
        {
            // Is a playable url
            var youtubeVideoStatus = BuildVideoStatuseFromResult(videoToValidate, category);

            string url = null;
            var error = ErrorCode.Error;

            yield return AbstractPlayerHelper.Instance.GetYoutubeExtractedLaunchUrl(youtubeVideoStatus.VideoId,
                (launchUrl, errorCode) =>
                {
                    url = launchUrl;
                    error = errorCode;
                });

            // When extraction reports an error, the video is neither stored nor reported, so later
            // duplicates of it can be checked again. The player helper reports a playable video as
            // NoError and a page with no playable stream as Failed (empty URL).
            if (error != ErrorCode.NoError && error != ErrorCode.Failed)
            {
                yield break;
            }

            // An empty URL bans the video in this category. Any URL makes it a final result with a
            // freshly built button.
            if (string.IsNullOrEmpty(url))
            {
                youtubeVideoStatus.Readability = YoutubeVideoReadability.Ban;
                _bannedResults[category].Add(videoToValidate.Item.id.videoId,
                    ItemToButton(videoToValidate, category));
            }
            else
            {
                youtubeVideoStatus.Readability = YoutubeVideoReadability.OK;
                AddThisAsFinalResult(
                    ItemToButton(videoToValidate, category),
                    category
                );
            }

            _updatedElements.Add(youtubeVideoStatus);
        }

        /// <summary>
        /// Searches every category's final and banned stores, not only the given category.
        /// </summary>
        private bool IsAlreadyChecked(YoutubeBonusType category, VideoItem videoToValidate)
        {
            return _finalResults[category].ContainsKey(videoToValidate.Item.id.videoId) ||
                   _bannedResults[category].ContainsKey(videoToValidate.Item.id.videoId) ||
                   _finalResults.Values.Any(k => k.ContainsKey(videoToValidate.Item.id.videoId)) ||
                   _bannedResults.Values.Any(k => k.ContainsKey(videoToValidate.Item.id.videoId));
        }

        /// <summary>
        /// Only OK server statuses are stored here; banned ones are already caught by
        /// IsAlreadyChecked.
        /// </summary>
        private bool IsVideoAlreadyMutualized(YoutubeBonusType category, VideoItem videoToValidate)
        {
            return _tempFinalResults[category].ContainsKey(videoToValidate.Item.id.videoId);
        }

        /// <summary>
        /// An id already in the category is ignored. Otherwise the label becomes the translated
        /// name plus " : " and the count, as in "… : 3". The button is redrawn only while the
        /// category list is in view.
        /// </summary>
        private void AddThisAsFinalResult(Button result, YoutubeBonusType category)
        {
            if (_finalResults[category].ContainsKey(result.YoutubeVideoId))
            {
                return;
            }

            result.Text = RemoveOtherSymbols(result.Text);

            _finalResults[category].Add(result.YoutubeVideoId, result);
            _buttons[category].Text = LocalizationComponent.TranslateText($"Bonus.{category}") + " : " +
                                      _finalResults[category].Count;

            if (!_isLookingAtACategory)
            {
                StartCoroutine(_currentMenu.AskToRefreshButtonCoroutine(_buttons[category]));
            }
        }

        /// <summary>
        /// Keeps the first server status seen for a video id in a category.
        /// </summary>
        private void AddThisAsTempFinalResult(Button result, YoutubeBonusType category)
        {
            if (_tempFinalResults[category].ContainsKey(result.YoutubeVideoId))
            {
                return;
            }

            _tempFinalResults[category].Add(result.YoutubeVideoId, result);
        }

        /// <summary>
        /// Walks the text by code point, so a surrogate pair is kept or dropped as a whole two-char
        /// step. It drops OtherSymbol characters such as ★ (U+2605) and unassigned code points.
        /// "Trailer ★ HD" becomes "Trailer  HD"; the double space stays.
        /// </summary>
        private static string RemoveOtherSymbols(string text)
        {
            var builder = new StringBuilder();
            for (int i = 0; i < text.Length; i += char.IsSurrogate(text, i) ? 2 : 1)
            {
                int currentCodePoint = char.ConvertToUtf32(text, i);
                var unicodeCategory = char.GetUnicodeCategory(text, i);
                if (unicodeCategory != UnicodeCategory.OtherSymbol &&
                    unicodeCategory != UnicodeCategory.OtherNotAssigned &&
                    unicodeCategory != UnicodeCategory.Surrogate)
                {
                    builder.Append(text, i, char.IsSurrogate(text, i) ? 2 : 1);
                }
            }

            return builder.ToString();
        }

        /// <summary>
        /// Redraws every category button, so the labels show counts that grew while a category was
        /// open.
        /// </summary>
        public void CategoryMenuGotFocusBack()
        {
            _isLookingAtACategory = false;
            foreach (var category in _categories)
            {
                StartCoroutine(_currentMenu.AskToRefreshButtonCoroutine(_buttons[category]));
            }
        }

        /// <summary>
        /// True while a category's videos are open, false while the category list is in view.
        /// </summary>
        public bool IsCategoryMenuFocused()
        {
            return _isLookingAtACategory;
        }


        /// <summary>
        /// Copies the id, title, high thumbnail URL, culture name and category. Readability starts
        /// NotDefined, for the caller to set.
        /// </summary>
        private YoutubeVideoStatus BuildVideoStatuseFromResult(VideoItem videoItem,
            YoutubeBonusType youtubeBonusType)
        {
            var youtubeVideoStatus = new YoutubeVideoStatus();
            youtubeVideoStatus.VideoId = videoItem.Item.id.videoId;
            youtubeVideoStatus.VideoTitle = videoItem.Item.snippet.title;
            youtubeVideoStatus.ThumbnailUrl = videoItem.Item.snippet.thumbnails.high.url;
            youtubeVideoStatus.Readability = YoutubeVideoReadability.NotDefined;
            youtubeVideoStatus.Language = videoItem.Language;
            youtubeVideoStatus.Category = youtubeBonusType;
            return youtubeVideoStatus;
        }


        /// <summary>
        /// Fisher–Yates shuffle in place; the same list instance is returned. With three items: n=2
        /// swaps a random index 0..2 into the last slot, then n=1 swaps a random index 0..1 into
        /// slot 1.
        /// </summary>
        private List<YoutubeBonusType> Shuffle(List<YoutubeBonusType> list)
        {
            var n = list.Count;
            var random = new System.Random();
            while (n > 1)
            {
                n--;
                var k = random.Next(n + 1);
                var value = list[k];
                list[k] = list[n];
                list[n] = value;
            }

            return list;
        }

        /// <summary>
        /// Rated with the culture the hit was found under, so excluded terms and category terms
        /// match that language.
        /// </summary>
        private Button ItemToButton(VideoItem videoItem, YoutubeBonusType category)
        {
            var culture = CultureInfo.CreateSpecificCulture(videoItem.Language);
            return new Button()
            {
                Id = Guid.NewGuid(),
                Icon = videoItem.Item.snippet.thumbnails.high.url,
                Rating100 =
                    CalculateRating(_searchTitles, _releaseDate, videoItem.Item.snippet.title, culture, category),
                Text = FormatForButton(videoItem.Item.snippet.title),
                YoutubeVideoId = videoItem.Item.id.videoId,
                Type = ButtonType.YoutubeResult,
                IsAllowedForChildren = false
            };
        }

        /// <summary>
        /// Example: search title "Alien", category terms "trailer,teaser", video "Alien - Official
        /// Trailer 1979". The title reads "alien   official trailer 1979"; "trailer" gives 1, the
        /// word "alien" gives 1 and the year 1979 gives 1, for a total of 3.
        /// </summary>
        private static int CalculateRating(IEnumerable<string> titles, DateTime? releaseDate, string titleToRate,
            CultureInfo culture, YoutubeBonusType category)
        {
            var rating = 0;
            // Dashes become spaces, so hyphenated titles match spaced terms.
            var rawTitle = titleToRate.ToLowerInvariant().Replace('-', ' ');

            var excludedTerms = GetExcludedTerms(culture);

            // Any of the culture's excluded terms rejects the video with 0.
            foreach (var excluded in excludedTerms)
            {
                if (!string.IsNullOrWhiteSpace(excluded) && rawTitle.Contains(excluded.ToLowerInvariant()))
                {
                    return 0;
                }
            }

            #region Specific category rating

            var searchTerms = GetSearchTerms(category, culture);

            foreach (string searchTerm in searchTerms)
            {
                if (!string.IsNullOrWhiteSpace(searchTerm) && rawTitle.Contains(searchTerm.ToLowerInvariant()))
                {
                    rating++;
                }
            }

            // Without a category term, the video does not belong to this category. Because this
            // gate and the title gate each need a match, any non-zero rating is at least 2.
            if (rating == 0)
            {
                return rating;
            }

            #endregion

            #region title terms rating

            var titleRating = 0;

            foreach (var title in titles)
            {
                if (string.IsNullOrWhiteSpace(title))
                {
                    continue;
                }

                // Each space-separated word of each search title counts once if it is a substring
                // of the video title; the same word in two search titles counts twice.
                var titleSplit = title.ToLowerInvariant().Split(' ');
                titleRating += titleSplit.Count(token => rawTitle.Contains(token));
            }

            if (titleRating == 0)
            {
                return 0;
            }

            rating += titleRating;

            #endregion

            // The release year adds one point.
            if (releaseDate.HasValue && rawTitle.Contains(releaseDate.Value.Year.ToString()))
            {
                rating += 1;
            }

            return rating;
        }

        /// <summary>
        /// Example: "Alien - Official Trailer (1979)" with search title "Alien" and year 1979 loses
        /// "alien" and "1979", then its punctuation. After spaces are collapsed and trimmed, it
        /// becomes "Official trailer".
        /// </summary>
        private string FormatForButton(string title)
        {
            // Search titles are lowercased too, so they are stripped whatever their case.
            title = title.ToLowerInvariant();

            foreach (var searchTitle in _searchTitles)
            {
                title = title.Replace(searchTitle.ToLowerInvariant(), string.Empty);
            }

            if (_releaseDate.HasValue)
            {
                title = title.Replace(_releaseDate.Value.Year.ToString(), string.Empty);
            }

            // Removes quotes, brackets, parentheses, colons, semicolons, dots, commas, equal
            // signs, pipes and dashes.
            title = System.Text.RegularExpressions.Regex.Replace(title, @"[""'\[\]():;.,()=|-]+", "");
            title = System.Text.RegularExpressions.Regex.Replace(title, @"\ {2,}", " ").Trim();

            // A video title made only of the film title, the year and punctuation leaves no label.
            if (title.Length == 0)
            {
                return title;
            }

            var first = title.First();
            title = first.ToString().ToUpper() + title.Substring(1);

            // Labels of 30 chars or more are cut to 27 plus "...", 30 in all.
            return title.Length < 30 ? title : $"{title.Substring(0, 27)}...";
        }

        /// <summary>
        /// With no usable search string, no request is made. Each hit is rated once per culture, so
        /// a hit that passes for two cultures is queued twice with different languages, and the
        /// worker keeps the first.
        /// </summary>
        private IEnumerator GetResults(YoutubeBonusType categorie, Dictionary<CultureInfo, List<string>> titlesByCulture)
        {
            var searchString = PrepareYoutubeSearchString(titlesByCulture, categorie);

            if (searchString == null)
            {
                yield break;
            }

            var topicId = GetTopicID(categorie);

            YoutubeSearchResult searchResult = null;
            yield return YoutubeApiClient.SearchRequest(searchString, topicId, NbYoutubeResultsPerRequest,
                (result) => { searchResult = result; });

            if (searchResult == null || searchResult.items == null || !searchResult.items.Any())
            {
                yield break;
            }

            foreach (var item in searchResult.items)
            {
                foreach (var c in titlesByCulture)
                {
                    // Greater than 1 holds for every non-zero rating.
                    if (CalculateRating(_searchTitles, _releaseDate, item.snippet.title, c.Key, categorie) > 1)
                    {
                        AddToSearchResult(item, categorie, c.Key.Name);
                    }
                }
            }
        }

        private string GetTopicID(YoutubeBonusType categorie)
        {
            // Movies use one topic id and every other source type another; OriginalTrailers
            // replaces either.
            var topicId = Source.Type == ButtonType.Movie ? "/m/02vxn" : "/m/0f2f9";

            switch (categorie)
            {
                case YoutubeBonusType.OriginalTrailers:
                    topicId = "/m/04rlf";
                    break;
            }

            return topicId;
        }

        /// <summary>
        /// Builds the quoted titles joined by "|", a space, then the quoted terms joined by "|".
        /// For ["Alien","movie","(1979)"] with terms "trailer,teaser" this gives "\"Alien movie
        /// (1979)\" \"trailer\"|\"teaser\"".
        /// </summary>
        private string PrepareYoutubeSearchString(Dictionary<CultureInfo, List<string>> titlesByCulture,
            YoutubeBonusType categorie)
        {
            var titles = new List<string>();
            var mandatoryTerms = new List<string>();
            var searchTerms = new List<string>();

            // Prepare search string
            foreach (var c in titlesByCulture)
            {
                var moreSearchTerms = GetSearchTerms(categorie, c.Key);
                if (moreSearchTerms == null || !moreSearchTerms.Any())
                {
                    continue;
                }

                // Only cultures that have category terms contribute titles; terms from several
                // cultures are all kept, duplicates included.
                mandatoryTerms.AddRange(moreSearchTerms.ToList());

                if (c.Value.Any() && !string.IsNullOrEmpty(c.Value.ToString()))
                {
                    titles.Add("\"" + string.Join(" ", c.Value) + "\"");
                }
            }

            if (!mandatoryTerms.Any() || !titles.Any())
            {
                return null;
            }

            var moreText = "";
            if (titles.Count > 1)
            {
                moreText = string.Join("|", titles);
            }
            else
            {
                moreText = titles.First();
            }

            foreach (var searchTerm in mandatoryTerms)
            {
                if (!string.IsNullOrWhiteSpace(searchTerm))
                {
                    searchTerms.Add("\"" + searchTerm + "\"");
                }
            }

            if (!searchTerms.Any())
            {
                return null;
            }

            return moreText + " " + string.Join("|", searchTerms);
        }

        /// <summary>
        /// Reads the localized "BonusSearchTerms.{category}" list and splits it on ',', ';' or '|'.
        /// A translation that is empty or equal to the key counts as missing and gives an empty
        /// array, which makes CalculateRating return 0 and PrepareYoutubeSearchString skip that
        /// culture.
        /// </summary>
        private static string[] GetSearchTerms(YoutubeBonusType categorie, CultureInfo culture)
        {
            var resourceKey = $"BonusSearchTerms.{categorie}";
            var mandatoryTermsSplitter = new[] { ',', ';', '|' };
            var words = LocalizationComponent.TranslateText(resourceKey, culture);

            return string.IsNullOrEmpty(words) || words == resourceKey
                ? new string[] { }
                : words.Split(mandatoryTermsSplitter);
        }

        /// <summary>
        /// Same format as GetSearchTerms, one excluded list per culture for every category.
        /// </summary>
        private static string[] GetExcludedTerms(CultureInfo culture)
        {
            var resourceKey = $"BonusSearchTerms.ExcludedTerms";
            var excludedTermsSplitter = new[] { ',', ';', '|' };
            var words = LocalizationComponent.TranslateText(resourceKey, culture);

            return string.IsNullOrEmpty(words) || words == resourceKey
                ? new string[] { }
                : words.Split(excludedTermsSplitter);
        }


        /// <summary>
        /// The culture name stored here is parsed again with CreateSpecificCulture when the button
        /// is built.
        /// </summary>
        private void AddToSearchResult(Item item, YoutubeBonusType category, string language)
        {
            _ratedResults[category].Enqueue(new VideoItem
            {
                Item = item,
                Language = language
            });
        }

        /// <summary>
        /// Picks the title for the user's culture by Source type: the show name for shows,
        /// Source.Text for seasons and movies, and the server title for episodes. A movie whose
        /// title is one word also gets "movie", plus the "(year)" part when known. Each title also
        /// goes into _searchTitles.
        /// </summary>
        private IEnumerator GetTitleForScrapCulture(CultureInfo culture, string releaseDate,
            Action<List<string>> onCompleted)
        {
            TitleByItemIdResult titleByItemIdResult = null;
            yield return ValvatroClient.GetTitleByItemId(ValvatroBusiness.Instance.AuthKey, _media.Id, culture.Name,
                k => { titleByItemIdResult = k; });

            var clientSearchTitles = new List<string>();

            switch (Source.Type)
            {
                case ButtonType.TvShow:
                    AddTitleToList(_media.TvShowName);
                    clientSearchTitles.Add(_media.TvShowName);
                    break;
                case ButtonType.TvShowSeason:
                    AddTitleToList(Source.Text);
                    clientSearchTitles.Add(Source.Text);
                    break;
                case ButtonType.TvShowEpisode:
                    // Episode titles come from the server result; without one, this culture has no
                    // title, as in GetTitleForOtherCulture.
                    if (titleByItemIdResult == null || titleByItemIdResult.Title == null)
                    {
                        break;
                    }
                    AddTitleToList(titleByItemIdResult.Title);
                    clientSearchTitles.Add(titleByItemIdResult.Title);
                    break;
                case ButtonType.Movie:
                    AddTitleToList(Source.Text);
                    clientSearchTitles.Add(Source.Text);
                    if (Source.Text.Split(' ').Length < 2)
                    {
                        clientSearchTitles.Add("movie");
                    }

                    if (releaseDate != null)
                    {
                        clientSearchTitles.Add(releaseDate);
                    }

                    break;
                default:
                    // Other source types end without calling back, so this culture gets no entry
                    // in the titles dictionary.
                    yield break;
            }

            onCompleted?.Invoke(clientSearchTitles);
        }

        /// <summary>
        /// Uses only the server's title for this culture. Without one, the callback gets an empty
        /// list, which PrepareYoutubeSearchString ignores.
        /// </summary>
        private IEnumerator GetTitleForOtherCulture(CultureInfo culture, string releaseDate,
            Action<List<string>> onCompleted)
        {
            var titleParts = new List<string>();

            // Different from scrapCulture: more prudent
            TitleByItemIdResult titleByItemIdResult = null;
            yield return ValvatroClient.GetTitleByItemId(ValvatroBusiness.Instance.AuthKey, _media.Id, culture.Name,
                k => { titleByItemIdResult = k; });

            if (titleByItemIdResult != null && titleByItemIdResult.Title != null)
            {
                AddTitleToList(titleByItemIdResult.Title);

                switch (Source.Type)
                {
                    case ButtonType.TvShow:
                        titleParts.Add(titleByItemIdResult.Title);
                        break;
                    case ButtonType.TvShowSeason:
                    case ButtonType.TvShowEpisode:
                        titleParts.Add(titleByItemIdResult.Title);
                        break;
                    case ButtonType.Movie:
                        titleParts.Add(titleByItemIdResult.Title);
                        if (titleByItemIdResult.Title.Split(' ').Length < 2)
                        {
                            titleParts.Add("movie");
                        }

                        if (releaseDate != null)
                        {
                            titleParts.Add(releaseDate);
                        }

                        break;
                    default:
                        yield break;
                }
            }

            onCompleted?.Invoke(titleParts);
        }

        /// <summary>
        /// Collects titles from every culture, ignoring repeats.
        /// </summary>
        private void AddTitleToList(string title)
        {
            if (_searchTitles.Contains(title))
            {
                return;
            }

            _searchTitles.Add(title);
        }

        /// <summary>
        /// Read by the validation and sync loops at their next check.
        /// </summary>
        private void OnDestroy()
        {
            _cancelledByUser = true;
        }

        /// <summary>
        /// A search hit paired with the culture name it was rated under; as a struct it is copied
        /// into the queue.
        /// </summary>
        private struct VideoItem
        {
            public string Language;
            public Item Item;
        }
    }
}
