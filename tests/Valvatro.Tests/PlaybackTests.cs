using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Assets.Scripts.API;
using Assets.Scripts.Business;
using Assets.Scripts.Components;
using Assets.Scripts.Components.Background;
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

namespace Valvatro.Tests
{
    public class PlaybackTests : IDisposable
    {
        private const string Share = "\\\\nas\\films\\";
        private const string Usb = "<11111111-1111-1111-1111-111111111111>\\a.mkv";
        private const string Question = "ContextualViews/PopupWindows/OutlinedSimpleFlexibleQuestionPopup";
        private const string Options = "PlaybackOptions.Resume";

        public class Runner : MonoBehaviour
        {
        }

        public class AgingPlayerHelper : RvolutionPlayerHelper
        {
            public void Age(int seconds) => _startTime = _startTime.AddSeconds(-seconds);
        }

        private readonly string _folder = TestWorld.Reset();
        private readonly LoopbackServer _server = new LoopbackServer();
        private readonly MediaServer _mediaServer;
        private readonly Runner _runner;
        private readonly List<Folder> _folders = new List<Folder>();
        private PlayErrorCode _result;

        private static Device.DevicePlugin Player => TestWorld.Device;

        private static AbstractPlayerHelper Helper => AbstractPlayerHelper.Instance;

        public PlaybackTests()
        {
            var library = MakeFile("library.json");
            File.WriteAllText(library, "{}");
            _mediaServer = new MediaServer(library);
            _mediaServer.Register(_server);
            var configuration = ValvatroBusiness.Instance.Configuration;
            configuration.Port = _server.Port;
            configuration.VideoSiteUrl = _server.BaseUrl + "video/";
            ValvatroBusiness.Instance.Settings.Folders = _folders;
            var scene = new GameObject("Scene");
            scene.AddComponent<RootController>().enabled = false;
            new GameObject("Watermark").AddComponent<WatermarkComponent>();
            foreach (var type in new[] { typeof(ValvatroService), typeof(BackgroundsSwapperComponent), typeof(ValvatroController), typeof(AgingPlayerHelper), typeof(AndroidPlayerPathHelper), typeof(AndroidPlayerBrowsingHelper) })
                scene.AddComponent(type);
            _runner = scene.AddComponent<Runner>();
            scene.AddComponent<MenuManagerComponent>();
            EngineHost.RunFrame(0.1f);
            _runner.StartCoroutine(MenuManagerComponent.Instance.LoadMenu(new Valvatro.Api.Common.Menu { Code = MenuCode.CustomGroupMenu, Buttons = new MediaButton[0] }, MenuType.Main));
            EngineHost.RunFrame(0.1f);
        }

        public void Dispose()
        {
            _server.Dispose();
            Directory.Delete(_folder, true);
        }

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
            Player.NetworkShares.Add(new Device.DevicePlugin.NetworkShare { Host = "nas", Name = "films", LocalFolder = Nas(""), UserName = "guest" });
            var folder = new Folder { Host = "nas", Path = "\\\\nas\\films", UserName = "guest", VolumeLabel = "films" };
            _folders.Add(folder);
            return folder;
        }

        private Media AddMedia(string databasePath, int bookmark = 0)
        {
            var media = new Media { Id = Guid.NewGuid(), Path = databasePath };
            _mediaServer.Library.Media.Add(new LibraryMedia { Id = media.Id, Path = databasePath, BookmarkVideoPosition = bookmark });
            return media;
        }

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
            _result = PlayErrorCode.None;
            _runner.StartCoroutine(Helper.PlayVideo(options ?? new PlayBackOptions(), path, media ?? new Media { Path = path }, k => _result = k));
        }

        private PlayErrorCode Result()
        {
            WaitFor(() => _result != PlayErrorCode.None);
            return _result;
        }

        private static void Stop(string path, int position, int played)
        {
            WaitFor(() => Player.PlayingPath == path);
            ((AgingPlayerHelper)Helper).Age(played);
            Player.StopVideo(position);
        }

        private static void PlayUntilEnd(string path)
        {
            WaitFor(() => Player.PlayingPath == path);
            Player.FinishVideo();
        }

        internal static void WaitFor(Func<bool> condition, float seconds = 5)
        {
            var clock = System.Diagnostics.Stopwatch.StartNew();
            while (!condition())
            {
                Assert.True(clock.Elapsed.TotalSeconds < seconds, string.Join("\n", UnityEngine.Debug.Messages.TakeLast(12)));
                EngineHost.RunFrame(0.1f);
                System.Threading.Thread.Sleep(1);
            }
        }

        private static GameObject FindObject(string name) => EngineHost.AllGameObjects().FirstOrDefault(k => k.name == name && k.activeInHierarchy);

        private static void WaitAndClick(string view, string key)
        {
            WaitFor(() => FindObject(view) != null);
            var label = LocalizationComponent.TranslateText(key);
            EngineHost.AllGameObjects().SelectMany(k => k.GetComponents<UnityEngine.UI.Button>())
                .First(b => b.GetComponentInChildren<UnityEngine.UI.Text>().text == label).onClick.Invoke();
        }

        internal static bool Notified(string text) => UnityEngine.Debug.Messages.Any(m => m.Contains("Notification (") && m.Contains(text));

        private static bool NotifiedKey(string key, params object[] args) => key == null || Notified(LocalizationComponent.TranslateText(key, args));

        private SynopsisVideoLauncherComponent Launch(Media media, GroupPlaylist playlist = null)
        {
            var launcher = new GameObject("Launcher").AddComponent<ViewComponent>().gameObject.AddComponent<SynopsisVideoLauncherComponent>();
            launcher.Media = media;
            launcher.MediaButton = new MediaButton { Id = media.Id };
            launcher.GroupPlaylist = playlist;
            return launcher;
        }

        [Theory]
        [InlineData(3000, 0)]
        [InlineData(1000, 1000)]
        public void LocalPlay_MountsTheShare_PlaysAndSendsTheBookmark(int stoppedAt, int expectedBookmark)
        {
            AddShare("Movie.mkv");
            Player.VideoDurations[Nas("Movie.mkv")] = 3200;
            var launcher = Launch(AddMedia(Share + "Movie.mkv", 77));
            Stop(Nas("Movie.mkv"), stoppedAt, stoppedAt);
            WaitFor(() => launcher == null);
            Assert.Equal(expectedBookmark, _mediaServer.Library.Media.Single().BookmarkVideoPosition);
        }

        [Fact]
        public void LocalPlay_FailedMount_RetriesThenCancels()
        {
            var folder = AddShare("Movie.mkv");
            folder.Host = "nas2";
            folder.Path = "\\\\nas2\\films";
            var launcher = Launch(AddMedia("\\\\nas2\\films\\Movie.mkv"));
            WaitAndClick(Question, "Button.Retry");
            EngineHost.RunFrame(0.1f);
            WaitAndClick(Question, "Button.Cancel");
            WaitFor(() => launcher == null);
            Assert.True(NotifiedKey("MountErrorCode.BadHostName"));
            Assert.Empty(Player.Launches);
        }

        [Fact]
        public void Playlist_PlaysInTurn_SkipsFailures_LoopsUntilCanceled()
        {
            AddShare("A.mkv", "B.mkv");
            var a = AddMedia(Share + "A.mkv");
            var medias = new[] { a, AddMedia(Share + "Missing.mkv"), AddMedia(Share + "B.mkv") };
            var launcher = Launch(a, new GroupPlaylist { IsLooping = true, MediasToPlay = medias.Select(k => new MediaButton { Id = k.Id }).ToList() });
            PlayUntilEnd(Nas("A.mkv"));
            PlayUntilEnd(Nas("B.mkv"));
            WaitFor(() => Player.PlayingPath == Nas("A.mkv"));
            Assert.Equal(NotificatorMode.Silent, NotificatorComponent.Instance.Mode);
            Player.StopVideo(5);
            WaitFor(() => launcher == null);
            Assert.Equal(3, Player.Launches.Count);
            Assert.Equal(NotificatorMode.Verbose, NotificatorComponent.Instance.Mode);
        }

        [Theory]
        [InlineData(true, false, true, null)]
        [InlineData(false, false, true, "VirtualRemote.NoPlayerDetected")]
        [InlineData(true, true, true, "VirtualRemote.VideoAlreadyRunning")]
        [InlineData(true, false, false, "VirtualRemote.UnableToStartVideo")]
        public void RemotePlay_StartsOrShowsTheOutcome(bool player, bool alreadyPlaying, bool inLibrary, string message)
        {
            using var remoteServer = new LoopbackServer(ValvatroBusiness.Instance.Configuration.RemoteControlPort);
            var remote = new RemoteControlApi(remoteServer);
            AddShare("Movie.mkv");
            var media = AddMedia(inLibrary ? Share + "Movie.mkv" : "\\\\other\\Movie.mkv");
            remote.PlayingMediaId = alreadyPlaying ? media.Id : Guid.Empty;
            ValvatroBusiness.Instance.PlayType = PlayType.Remote;
            ValvatroRemoteControlClient.Target = player ? "127.0.0.1" : null;
            var launcher = Launch(media);
            WaitFor(() => launcher == null, 25);
            Assert.Equal(message == null ? new[] { media.Id } : new Guid[0], remote.StartedMedia);
            Assert.True(NotifiedKey(message));
        }

        [Theory]
        [InlineData("http://127.0.0.1/clip.mp4", PlayErrorCode.Success, null)]
        [InlineData("missing.mkv", PlayErrorCode.Failed, "Messages.ErrorMissingMedia")]
        [InlineData("NotBluray", PlayErrorCode.Failed, "Messages.ErrorPlayMedia")]
        public void PlayVideo_UrlMissingAndUnknown(string path, PlayErrorCode expected, string message)
        {
            Directory.CreateDirectory(Path.Combine(_folder, "NotBluray"));
            var full = path.StartsWith("http") ? path : Path.Combine(_folder, path);
            Play(full);
            Assert.Equal(expected, Result());
            Assert.Equal(message == null ? new[] { full + "|0|0" } : new string[0], Player.Launches);
            Assert.True(NotifiedKey(message, full));
        }

        [Theory]
        [InlineData(null, "|120|0", PlayErrorCode.Success)]
        [InlineData(Options, "|0|0", PlayErrorCode.Success)]
        [InlineData("Button.Cancel", null, PlayErrorCode.VideoCanceledTooEarly)]
        public void PlayVideo_OptionsPopup(string choice, string launch, PlayErrorCode expected)
        {
            var file = MakeFile("Movie.mkv");
            Play(file, new Media { Path = file, BookmarkVideoPosition = 120 });
            WaitFor(() => FindObject(Options) != null);
            if (choice == Options)
                FindObject(choice).GetComponent<UnityEngine.UI.Toggle>().isOn = false;
            WaitAndClick(Options, choice == "Button.Cancel" ? choice : "Button.Play");
            if (launch != null)
                PlayUntilEnd(file);
            Assert.Equal(expected, Result());
            Assert.Equal(launch == null ? new string[0] : new[] { file + launch }, Player.Launches);
        }

        [Fact]
        public void PlayVideo_BlurayMenu_SceneTimers_Trailers()
        {
            ValvatroBusiness.Instance.Settings.BluRayMenuLaunchBehaviour = nameof(BluRayLaunchMenuBehaviourEnum.Always);
            var disc = Path.GetDirectoryName(Path.GetDirectoryName(MakeFile("Disc/BDMV/index.bdmv")));
            Play(disc);
            PlayUntilEnd(disc);
            Result();

            AddShare("Trailer.mkv");
            var file = MakeFile("Movie.mkv");
            Play(file, new Media { Path = file, BookmarkVideoPosition = 5 }, new PlayBackOptions(true, true, true, new SceneTimers(10, 20)));
            WaitFor(() => FindObject(Options) != null);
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
            Assert.Equal(ErrorCode.Failed, Run<ErrorCode>(k => Helper.PlayTrailer("http://127.0.0.1/t.mp4", k)));
            var file = MakeFile("Movie.mkv");
            Player.VideoDurations[file] = 600;
            foreach (var played in new[] { 45, 0 })
            {
                Play(file);
                Stop(file, 42, played);
                Assert.Equal(played > 30 ? PlayErrorCode.VideoCanceled : PlayErrorCode.VideoCanceledTooEarly, Result());
            }
            Assert.Equal("42|600", Helper.GetLastVideoBookmarkValues());
            var android = new GameObject("Android").AddComponent<AndroidPlayerHelper>();
            Assert.Equal("42|600", android.GetLastVideoBookmarkValues());
            Assert.False(android.NeedsFourCC(file));
        }

        [Theory]
        [InlineData("known", 0, "videoplayback?v=known&h=1080", ApiErrorCode.NoError)]
        [InlineData("unknown", 0, null, ApiErrorCode.Failed)]
        [InlineData("known", 12, null, ApiErrorCode.ErrorWhileExtractingYoutubeUrl)]
        public void VideoSite_ExtractedUrl(string id, int delaySeconds, string address, ApiErrorCode expected)
        {
            var site = new VideoSite { WatchPageDelay = TimeSpan.FromSeconds(delaySeconds) };
            site.Streams["known"] = new[] { 360, 1080, 720 };
            var siteUrl = ValvatroBusiness.Instance.Configuration.VideoSiteUrl;
            _server.Register("video/watch", r => site.WatchPage(r, siteUrl));
            Assert.Equal("https://www.youtube.com/watch?v=" + id, Run<string>(k => Helper.GetYoutubeLaunchUrl(id, k)));
            string url = null;
            Assert.Equal(expected, Run<ApiErrorCode>(k => Helper.GetYoutubeExtractedLaunchUrl(id, (u, c) => { url = u; k(c); }), 20));
            Assert.Equal(address == null ? null : siteUrl + address, url);
        }

        [Fact]
        public void LocalPlay_AsksForTheFourCCPatch()
        {
            AddShare();
            var local = Nas("Old.avi");
            File.WriteAllBytes(local, DirectOutputTests.Avi(640, 480, 25, 1));
            Assert.True(Helper.NeedsFourCC(local));
            var launcher = Launch(AddMedia(Share + "Old.avi"));
            WaitAndClick("ContextualViews/PopupWindows/OutlinedSimpleConfirmBox", "Button.Yes");
            PlayUntilEnd(local);
            WaitFor(() => launcher == null);
            Assert.True(ValvatroBusiness.Instance.Configuration.AutoUseFourCC);
            Assert.False(Helper.NeedsFourCC(local));
            Assert.Contains("XVID", System.Text.Encoding.ASCII.GetString(File.ReadAllBytes(local)));
        }

        private MountResult Contextual(string databasePath)
        {
            MountResult result = null;
            var done = false;
            IEnumerator Then()
            {
                yield return AbstractPathHelper.Instance.GetContextualMediaPathCoroutine(databasePath, false, k => result = k);
                done = true;
            }
            _runner.StartCoroutine(Then());
            WaitFor(() => done);
            return result;
        }

        [Fact]
        public void Paths_RemovableDriveFoundByItsStorageId()
        {
            Player.AmLogic = true;
            var drive = "/tmp/mnt/storage/valvatro-" + Guid.NewGuid().ToString("N");
            var movies = Directory.CreateDirectory(drive + "/Movies").FullName;
            try
            {
                var id = AbstractBrowsingHelper.Instance.GetStorageId(movies, true);
                Assert.Equal(id, AbstractBrowsingHelper.Instance.GetStorageId(movies + "/a.mkv", false));
                _folders.Add(new Folder { StorageId = id, Path = "Movies" });
                Assert.Equal(movies, AbstractPathHelper.Instance.LookForRemovableDevice("Movies", id));
                var found = Contextual($"<{id}>\\a.mkv");
                Assert.Equal(MountErrorCode.Mounted, found.MountErrorCode);
                Assert.Equal(movies + "/a.mkv", found.MountedPath);
                Assert.Equal(MountErrorCode.BadDatabasePath, Contextual($"<{id}>").MountErrorCode);
                File.Delete(Path.Combine(drive, AbstractBrowsingHelper.StorageIdFileName));
                Assert.Equal(MountErrorCode.DriveNotFound, Contextual($"<{id}>\\a.mkv").MountErrorCode);
            }
            finally
            {
                Directory.Delete(drive, true);
            }
        }

        [Theory]
        [InlineData(true, MountErrorCode.Mounted)]
        [InlineData(false, null)]
        public void Paths_AlternativeCredentialsOnHdrPlayers(bool hdr, MountErrorCode? expected)
        {
            AddShare("a.mkv").UserName = null;
            Player.HDR = hdr;
            var result = Contextual(Share + "a.mkv");
            Assert.Equal(expected, result?.MountErrorCode);
            Assert.Equal(hdr ? Nas("") + "/a.mkv" : null, result?.MountedPath);
        }

        [Fact]
        public void Paths_UiPathAndBlurayStructureFile()
        {
            Assert.Equal($"<{LocalizationComponent.TranslateText("FolderSelect.Amovible")}>\\a.mkv", AbstractPathHelper.GetUiPath(Usb));
            Assert.Equal("\\\\nas\\a.mkv", AbstractPathHelper.GetUiPath("\\\\nas\\a.mkv"));
            AddShare();
            foreach (var path in new[] { "\\\\nas\\filmsX\\a.mkv", "<2>\\a.mkv", "C:\\a.mkv" })
                Assert.Null(AbstractPathHelper.Instance.GetFolderFromDatabasePath(path));
            MakeFile("Disc/BDMV/index.bdmv", 10);
            MakeFile("Disc/BDMV/STREAM/00002.m2ts", 300);
            var main = MakeFile("Disc/BDMV/STREAM/00001.m2ts", 900);
            Assert.Equal(main, AbstractPathHelper.GetFilepathInStructureIso(Path.Combine(_folder, "Disc/BDMV")));
            Assert.Equal(main, AbstractPathHelper.GetFilepathInStructureIso(main));
        }
    }
}
