/*
 * Runs AbstractPlayerHelper playback and path resolution end to end. A MediaServer on a
 * LoopbackServer holds the library, and Settings.Folders is the very list that AddShare and the
 * path tests modify. The constructor adds the service, controller, AgingPlayerHelper and Android
 * helpers to a scene, then loads an empty main menu through MenuManagerComponent. Tests register
 * network shares on the Device whose local folders live under the test folder, add library media
 * and start playback through a SynopsisVideoLauncherComponent or Helper.PlayVideo. The Device then
 * finishes or stops videos, and the launches, results, bookmarks and logged notifications are
 * asserted. WaitFor and Notified are internal static and are used by MireVideoTests too.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Assets.Scripts.Business;
using Assets.Scripts.Components;
using Assets.Scripts.Components.Menu;
using Assets.Scripts.Components.NavigationHelpers;
using Assets.Scripts.Components.Playback;
using Assets.Scripts.Components.Service;
using Assets.Scripts.Components.Synopsis;
using Assets.Scripts.Controllers;
using Assets.Scripts.Controllers.Applications;
using Assets.Scripts.Helpers.BrowsingHelpers;
using Assets.Scripts.Helpers.PathHelpers;
using Assets.Scripts.Helpers.PlayerHelpers;
using Assets.Scripts.Models.Playback;
using Servers;
using UnityEngine;
using Valvatro.Api.Common;
using Xunit;
using ApiErrorCode = Valvatro.Api.Common.ErrorCode;
using ErrorCode = Assets.Scripts.API.ErrorCode;
using MediaButton = Valvatro.Api.Common.Button;
using static Assets.Scripts.Helpers.PathHelpers.AbstractPathHelper;

namespace Valvatro.Tests
{
    public class PlaybackTests : IDisposable
    {
        /// <summary>
        /// Escaped form of the share path that AddShare configures plus a separator, so Share +
        /// "M.mkv" is a database path that resolves to Nas("M.mkv").
        /// </summary>
        private const string Share = "\\\\nas\\films\\";
        private const string Question = "ContextualViews/PopupWindows/OutlinedSimpleFlexibleQuestionPopup";
        private const string Options = "PlaybackOptions.Resume";

        /// <summary>
        /// Empty behaviour used only as a host for the coroutines these tests start.
        /// </summary>
        public class Runner : MonoBehaviour
        {
        }

        public class AgingPlayerHelper : RvolutionPlayerHelper
        {
            /// <summary>
            /// Moves the protected start time back, so the helper sees the video as played that
            /// many seconds longer; in PlayTrailer_AndAndroidBookmark, 45 seconds gives
            /// VideoCanceled and 0 gives VideoCanceledTooEarly.
            /// </summary>
            public void Age(int seconds) => _startTime = _startTime.AddSeconds(-seconds);
        }

        /// <summary>
        /// Field initializers run in declaration order before the constructor body, so the world is
        /// reset and the folder exists before MakeFile uses it.
        /// </summary>
        private readonly string _folder = TestWorld.Reset();
        private readonly LoopbackServer _server = new();
        private readonly MediaServer _mediaServer;
        private readonly Runner _runner;
        /// <summary>
        /// Assigned to Settings.Folders in the constructor, so adding or editing entries here
        /// changes the configured folders directly.
        /// </summary>
        private readonly List<Folder> _folders = new();
        /// <summary>
        /// Null means no PlayVideo callback yet; Result waits on it.
        /// </summary>
        private PlayErrorCode? _result;

        private static Device.DevicePlugin Player => TestWorld.Device;
        private static AbstractPlayerHelper Helper => AbstractPlayerHelper.Instance;
        private static ValvatroBusiness Business => ValvatroBusiness.Instance;

        public PlaybackTests()
        {
            var library = MakeFile("library.json");
            File.WriteAllText(library, "{}");
            _mediaServer = new MediaServer(library);
            _mediaServer.Register(_server);
            Business.Configuration.Port = _server.Port;
            Business.Settings.Folders = _folders;
            var scene = new GameObject("Scene");
            scene.AddComponent<RootController>().enabled = false;
            foreach (var type in new[] { typeof(ValvatroService), typeof(ValvatroController), typeof(AgingPlayerHelper), typeof(AndroidPlayerPathHelper), typeof(AndroidPlayerBrowsingHelper) })
                scene.AddComponent(type);
            _runner = scene.AddComponent<Runner>();
            scene.AddComponent<MenuManagerComponent>();
            // One frame lets the added components start before the menu is loaded, and a second
            // frame lets the load run.
            EngineHost.RunFrame(0.1f);
            _runner.StartCoroutine(MenuManagerComponent.Instance.LoadMenu(new Menu { Code = MenuCode.CustomGroupMenu, Buttons = new MediaButton[0] }, MenuType.Main));
            EngineHost.RunFrame(0.1f);
        }

        public void Dispose()
        {
            _server.Dispose();
            Directory.Delete(_folder, true);
        }

        /// <summary>
        /// Writes size zero bytes (16 by default) after creating the parent folders; a rooted
        /// relative path such as Nas(file) makes Path.Combine drop _folder.
        /// </summary>
        private string MakeFile(string relative, int size = 16)
        {
            var path = Path.Combine(_folder, relative);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, new byte[size]);
            return path;
        }

        private string Nas(string file) => Path.Combine(_folder, "nas", file);

        private Folder AddShare(params string[] files)
        {
            Directory.CreateDirectory(Nas(""));
            foreach (var file in files)
                MakeFile(Nas(file));
            // The device share maps host nas and share films to the local folder, and the Folder
            // carries the same host and path, so mounting can join the two.
            Player.NetworkShares.Add(new Device.DevicePlugin.NetworkShare { Host = "nas", Name = "films", LocalFolder = Nas(""), UserName = "guest" });
            var folder = new Folder { Host = "nas", Path = "\\\\nas\\films", UserName = "guest" };
            _folders.Add(folder);
            return folder;
        }

        private Media AddMedia(string databasePath, int bookmark = 0)
        {
            var media = new Media { Id = Guid.NewGuid(), Path = databasePath };
            // Only the library entry holds the bookmark; the returned Media shares its Id and
            // path.
            _mediaServer.Library.Media.Add(new LibraryMedia { Id = media.Id, Path = databasePath, BookmarkVideoPosition = bookmark });
            return media;
        }

        /// <summary>
        /// Turns a callback coroutine into a blocking call: the callback stores the value and sets
        /// done, and WaitFor pumps frames until then or fails after the given seconds.
        /// </summary>
        private T Run<T>(Func<Action<T>, IEnumerator> coroutine, float seconds = 5)
        {
            var done = false;
            var result = default(T);
            _runner.StartCoroutine(coroutine(k => { result = k; done = true; }));
            WaitFor(() => done, seconds);
            return result;
        }

        private void Play(string path, Media media = null, PlayBackOptions options = null)
        {
            // Cleared first so Result waits for this run's callback and not a value left by the
            // previous one.
            _result = null;
            _runner.StartCoroutine(Helper.PlayVideo(options ?? new PlayBackOptions(), path, media ?? new Media { Path = path }, k => _result = k));
        }

        private MountResult Contextual(string databasePath) => Run<MountResult>(k => Instance.GetContextualMediaPathCoroutine(databasePath, false, k));

        private PlayErrorCode? Result()
        {
            WaitFor(() => _result != null);
            return _result;
        }

        private static void PlayUntilEnd(string path, int? stopAt = null, int played = 0)
        {
            WaitFor(() => Player.PlayingPath == path);
            ((AgingPlayerHelper)Helper).Age(played);
            if (stopAt == null)
                Player.FinishVideo();
            else
                Player.StopVideo(stopAt.Value);
        }

        internal static void WaitFor(Func<bool> condition, float seconds = 5)
        {
            // Uses wall-clock time; a condition already true returns at once, and a timeout fails
            // through Assert.True.
            var end = DateTime.Now.AddSeconds(seconds);
            while (!condition())
            {
                Assert.True(DateTime.Now < end);
                EngineHost.RunFrame(0.1f);
                // The short sleep gives the server threads wall time between frames.
                System.Threading.Thread.Sleep(1);
            }
        }

        /// <summary>
        /// Only active objects match, so hidden popups are ignored.
        /// </summary>
        private static GameObject FindObject(string name) => EngineHost.AllGameObjects().FirstOrDefault(k => k.name == name && k.activeInHierarchy);

        private static void WaitAndClick(string view, string key)
        {
            WaitFor(() => FindObject(view) != null);
            var label = LocalizationComponent.TranslateText(key);
            // Searches every Button in the scene, not only those under the view, and clicks the
            // first whose text equals the translated label.
            EngineHost.AllGameObjects().SelectMany(k => k.GetComponents<UnityEngine.UI.Button>())
                .First(b => b.GetComponentInChildren<UnityEngine.UI.Text>().text == label).onClick.Invoke();
        }

        /// <summary>
        /// Notifications are recognised from the debug log, by a line that contains "Notification
        /// (" and the text.
        /// </summary>
        internal static bool Notified(string text) => UnityEngine.Debug.Messages.Any(m => m.Contains("Notification (") && m.Contains(text));
        /// <summary>
        /// A null key counts as notified, so theory rows with no expected message pass.
        /// </summary>
        private static bool NotifiedKey(string key, params object[] args) => key == null || Notified(LocalizationComponent.TranslateText(key, args));

        private SynopsisVideoLauncherComponent Launch(Media media, GroupPlaylist playlist = null)
        {
            // Setting the media, button and optional playlist is enough for the launcher to run;
            // tests wait for launcher == null, which Unity's equality reports once the object is
            // destroyed.
            var launcher = new GameObject("Launcher").AddComponent<ViewComponent>().gameObject.AddComponent<SynopsisVideoLauncherComponent>();
            launcher.Media = media;
            launcher.MediaButton = new MediaButton { Id = media.Id };
            launcher.GroupPlaylist = playlist;
            return launcher;
        }

        /// <summary>
        /// With a 3200-second duration, stopping at 3000 saves bookmark 0 and stopping at 1000
        /// saves 1000; the initial 77 is replaced in both rows.
        /// </summary>
        [Theory]
        [InlineData(3000, 0)]
        [InlineData(1000, 1000)]
        public void LocalPlay_MountsTheShare_PlaysAndSendsTheBookmark(int stoppedAt, int expectedBookmark)
        {
            AddShare("M.mkv");
            Player.VideoDurations[Nas("M.mkv")] = 3200;
            var launcher = Launch(AddMedia(Share + "M.mkv", 77));
            PlayUntilEnd(Nas("M.mkv"), stoppedAt, stoppedAt);
            WaitFor(() => launcher == null);
            Assert.Equal(expectedBookmark, _mediaServer.Library.Media.Single().BookmarkVideoPosition);
        }

        [Fact]
        public void LocalPlay_FailedMount_RetriesThenCancels()
        {
            var folder = AddShare();
            // The share is registered for host nas while the folder points at nas2, so the mount
            // fails and the retry popup appears.
            folder.Host = "nas2";
            folder.Path = "\\\\nas2\\films";
            var launcher = Launch(AddMedia("\\\\nas2\\films\\M.mkv"));
            WaitAndClick(Question, "Button.Retry");
            // A named user gets no second try with other credentials: the failure is reported as it is.
            folder.UserName = "bob";
            // A frame lets the retry use the changed user name before the popup is answered again.
            EngineHost.RunFrame(0.1f);
            WaitAndClick(Question, "Button.Cancel");
            WaitFor(() => launcher == null);
            Assert.True(NotifiedKey("MountErrorCode.BadHostName"));
            // After the cancel, the bad host name is notified and nothing was launched.
            Assert.Empty(Player.Launches);
            AddShare();
            File.WriteAllBytes(Nas("O.avi"), DirectOutputTests.Avi(640, 480, 25, 1));
            launcher = Launch(AddMedia(Share + "O.avi"));
            // For this file a confirm box appears first; answering Yes lets the video play, and
            // the later assertion on its content shows the file on the share was rewritten.
            WaitAndClick("ContextualViews/PopupWindows/OutlinedSimpleConfirmBox", "Button.Yes");
            PlayUntilEnd(Nas("O.avi"));
            WaitFor(() => launcher == null);
            Assert.Contains("XVID", File.ReadAllText(Nas("O.avi")));
        }

        [Fact]
        public void Playlist_PlaysInTurn_SkipsFailures_LoopsUntilCanceled()
        {
            AddShare("A.mkv", "B.mkv");
            // X.mkv has no file on the share, so the looping playlist plays A, skips X, plays B
            // and starts A again: three launches in all.
            var medias = new[] { AddMedia(Share + "A.mkv"), AddMedia(Share + "X.mkv"), AddMedia(Share + "B.mkv") };
            var launcher = Launch(medias[0], new GroupPlaylist { IsLooping = true, MediasToPlay = medias.Select(k => new MediaButton { Id = k.Id }).ToList() });
            PlayUntilEnd(Nas("A.mkv"));
            PlayUntilEnd(Nas("B.mkv"));
            WaitFor(() => Player.PlayingPath == Nas("A.mkv"));
            // Notifications stay silent while a playlist is running.
            Assert.Equal(NotificatorMode.Silent, NotificatorComponent.Instance.Mode);
            // Stopping, rather than finishing, ends the loop and destroys the launcher.
            Player.StopVideo(5);
            WaitFor(() => launcher == null);
            Assert.Equal(3, Player.Launches.Count);
        }

        [Theory]
        [InlineData(true, false, true, null)]
        [InlineData(false, false, true, "VirtualRemote.NoPlayerDetected")]
        [InlineData(true, true, true, "VirtualRemote.VideoAlreadyRunning")]
        [InlineData(true, false, false, "VirtualRemote.UnableToStartVideo")]
        public void RemotePlay_StartsOrShowsTheOutcome(bool player, bool alreadyPlaying, bool inLibrary, string message)
        {
            // The remote-control API listens on the same LoopbackServer, so the launcher talks to
            // it.
            Business.Configuration.RemoteControlPort = _server.Port;
            var remote = new RemoteControlApi(_server);
            AddShare("M.mkv");
            // A path outside the configured share gives the "unable to start" row; a null Target
            // gives "no player", and a matching PlayingMediaId gives "already running".
            var media = AddMedia(inLibrary ? Share + "M.mkv" : "\\\\other\\M.mkv");
            remote.PlayingMediaId = alreadyPlaying ? media.Id : Guid.Empty;
            Business.PlayType = PlayType.Remote;
            ValvatroRemoteControlClient.Target = player ? "127.0.0.1" : null;
            var launcher = Launch(media);
            // Up to 25 seconds, because the no-player and failure rows may take longer before the
            // launcher goes away.
            WaitFor(() => launcher == null, 25);
            // Only the successful row records the media as started.
            Assert.Equal(message == null ? new[] { media.Id } : new Guid[0], remote.StartedMedia);
            Assert.True(NotifiedKey(message));
        }

        [Theory]
        [InlineData("http://127.0.0.1/a", null)]
        [InlineData("missing.mkv", "Messages.ErrorMissingMedia")]
        [InlineData("NotBluray", "Messages.ErrorPlayMedia")]
        public void PlayVideo_UrlMissingAndUnknown(string path, string message)
        {
            Directory.CreateDirectory(_folder + "/NotBluray");
            // URLs are played as they are, and other paths are taken under the test folder.
            var full = path.StartsWith("http") ? path : _folder + "/" + path;
            Play(full);
            Assert.Equal(message == null ? PlayErrorCode.Success : PlayErrorCode.Failed, Result());
            // Launch entries read path|first|second; an unbookmarked URL gives "|0|0", and
            // failures launch nothing.
            Assert.Equal(message == null ? new[] { full + "|0|0" } : new string[0], Player.Launches);
            // The full path is passed as the format argument of the expected message.
            Assert.True(NotifiedKey(message, full));
        }

        [Theory]
        [InlineData(null, "|120|0")]
        [InlineData(Options, "|0|0")]
        [InlineData("Button.Cancel", null)]
        public void PlayVideo_OptionsPopup(string choice, string launch)
        {
            var file = MakeFile("M.mkv");
            // The 120-second bookmark is what makes the options popup appear.
            Play(file, new Media { Path = file, BookmarkVideoPosition = 120 });
            WaitFor(() => FindObject(Options) != null);
            if (choice == Options)
                FindObject(choice).GetComponent<UnityEngine.UI.Toggle>().isOn = false;
            WaitAndClick(Options, choice == "Button.Cancel" ? choice : "Button.Play");
            if (launch != null)
                PlayUntilEnd(file);
            Assert.Equal(launch == null ? PlayErrorCode.VideoCanceledTooEarly : PlayErrorCode.Success, Result());
            Assert.Equal(launch == null ? new string[0] : new[] { file + launch }, Player.Launches);
        }

        [Fact]
        public void PlayVideo_BlurayMenu_SceneTimers_Trailers()
        {
            Business.Settings.BluRayMenuLaunchBehaviour = "Always";
            // An index.bdmv under BDMV makes the folder a disc, launched as "menu|" plus the
            // folder with the "Always" setting.
            MakeFile("Disc/BDMV/index.bdmv");
            var disc = _folder + "/Disc";
            Play(disc);
            PlayUntilEnd(disc);
            Result();

            AddShare("Trailer.mkv");
            var file = MakeFile("M.mkv");
            // The scene timers 10 and 20 take precedence over the bookmark 5, giving the launch
            // "|10|20".
            Play(file, new Media { Path = file, BookmarkVideoPosition = 5 }, new PlayBackOptions(true, true, true, new SceneTimers(10, 20)));
            WaitFor(() => FindObject(Options) != null);
            // A trailer added to the popup's playback information before Play is launched from the
            // share ahead of the film.
            FindObject(Options).GetComponentInParent<AskPlaybackOptionsComponent>().CurrentPlayBackInformation.DemoTrailersToPlay.Add(Share + "Trailer.mkv");
            WaitAndClick(Options, "Button.Play");
            PlayUntilEnd(Nas("Trailer.mkv"));
            PlayUntilEnd(file);
            Result();
            Assert.Equal(new[] { "menu|" + disc, Nas("Trailer.mkv") + "|0|0", file + "|10|20" }, Player.Launches);
        }

        [Fact]
        public void PlayTrailer_AndAndroidBookmark()
        {
            Assert.Equal(ErrorCode.EverythingOk, Run<ErrorCode>(k => Helper.PlayTrailer("http://127.0.0.1/t.mp4", k)));
            Assert.Equal("http://127.0.0.1/t.mp4|0|0", Player.Launches.Single());
            Player.FinishVideo();
            var file = MakeFile("M.mkv");
            Player.VideoDurations[file] = 600;
            // Both runs stop at 42; only the one aged 45 seconds counts as a real cancel rather
            // than a too-early one.
            foreach (var played in new[] { 45, 0 })
            {
                Play(file);
                PlayUntilEnd(file, 42, played);
                Assert.Equal(played > 30 ? PlayErrorCode.VideoCanceled : PlayErrorCode.VideoCanceledTooEarly, Result());
            }
            var android = new GameObject("Android").AddComponent<AndroidPlayerHelper>();
            // The Android helper reports the last stop position and the 600-second duration stored
            // for the file.
            Assert.Equal("42|600", android.GetLastVideoBookmarkValues());
            Assert.False(android.NeedsFourCC(file));
        }

        [Theory]
        [InlineData("known", 0, ApiErrorCode.NoError)]
        [InlineData("unknown", 0, ApiErrorCode.Failed)]
        [InlineData("known", 12, ApiErrorCode.ErrorWhileExtractingYoutubeUrl)]
        public void VideoSite_ExtractedUrl(string id, int delaySeconds, ApiErrorCode expected)
        {
            var site = new VideoSite(_server) { WatchPageDelay = TimeSpan.FromSeconds(delaySeconds) };
            // Heights are listed out of order; the expected URL asks for h=1080, the largest.
            site.Streams["known"] = new[] { 360, 1080, 720 };
            var siteUrl = Business.Configuration.VideoSiteUrl = site.Url;
            string url = null;
            // Run waits up to 20 seconds, longer than the 12-second delay of the third row, which
            // must end in ErrorWhileExtractingYoutubeUrl.
            Assert.Equal(expected, Run<ApiErrorCode>(k => Helper.GetYoutubeExtractedLaunchUrl(id, (u, c) => { url = u; k(c); }), 20));
            Assert.Equal(expected == ApiErrorCode.NoError ? siteUrl + "videoplayback?v=known&h=1080" : null, url);
        }

        [Fact]
        public void Paths_RemovableDriveFoundByItsStorageId()
        {
            Player.AmLogic = true;
            // A uniquely named folder under /tmp/mnt/storage, removed in the finally block
            // whatever the outcome.
            var drive = "/tmp/mnt/storage/valvatro-" + Guid.NewGuid();
            var movies = Directory.CreateDirectory(drive + "/Movies").FullName;
            try
            {
                var id = AbstractBrowsingHelper.Instance.GetStorageId(movies, true);
                _folders.Add(new Folder { StorageId = id, Path = "Movies" });
                // The database path "<id>\a.mkv" resolves through the Folder with that StorageId
                // and the path Movies.
                Assert.Equal(movies + "/a.mkv", Contextual($"<{id}>\\a.mkv").MountedPath);
                // Once the storage id file at the drive root is deleted, the same id can no longer
                // be found.
                File.Delete(Path.Combine(drive, AbstractBrowsingHelper.StorageIdFileName));
                Assert.Equal(MountErrorCode.DriveNotFound, Contextual($"<{id}>\\a.mkv").MountErrorCode);
            }
            finally
            {
                Directory.Delete(drive, true);
            }
        }

        [Fact]
        public void Paths_UiPathAndBlurayStructureFile()
        {
            Assert.Equal($"<{LocalizationComponent.TranslateText("FolderSelect.Amovible")}>\\a.mkv", GetUiPath($"<{Guid.Empty}>\\a.mkv"));
            AddShare();
            // "filmsX" only begins with the share name "films", which must not be enough to match
            // the folder.
            Assert.Null(Instance.GetFolderFromDatabasePath("\\\\nas\\filmsX\\a.mkv"));
            _folders[0].UserName = null;
            Player.HDR = true;
            // Still resolves to the share's local folder with no user name and with HDR enabled.
            Assert.Equal(Nas("") + "/a.mkv", Contextual(Share + "a.mkv").MountedPath);
            MakeFile("Disc/BDMV/index.bdmv");
            MakeFile("Disc/BDMV/STREAM/00002.m2ts", 300);
            // The 900-byte 00001.m2ts is expected rather than the 300-byte 00002.m2ts.
            Assert.Equal(MakeFile("Disc/BDMV/STREAM/00001.m2ts", 900), GetFilepathInStructureIso(_folder + "/Disc/BDMV"));
        }
    }
}
