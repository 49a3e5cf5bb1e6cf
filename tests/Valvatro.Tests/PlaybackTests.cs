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
using Assets.Scripts.Helpers.AnalyseHelpers;
using Assets.Scripts.Helpers.BrowsingHelpers;
using Assets.Scripts.Helpers.PathHelpers;
using Assets.Scripts.Helpers.PlayerHelpers;
using Assets.Scripts.Models.Playback;
using Servers;
using UnityEngine;
using Valvatro.Api.Common;
using Xunit;
using ErrorCode = Assets.Scripts.API.ErrorCode;
using MediaButton = Valvatro.Api.Common.Button;

namespace Valvatro.Tests
{
    /// <summary>
    /// Playback (issue 6): launcher, player helpers, mounts and paths, remote play.
    /// </summary>
    public class PlaybackTests : IDisposable
    {
        public class Runner : MonoBehaviour
        {
        }

        /// <summary>Lets a test move the launch time back, as if the video had played a while.</summary>
        public class AgingPlayerHelper : RvolutionPlayerHelper
        {
            public void Age(int seconds)
            {
                _startTime = _startTime.AddSeconds(-seconds);
            }
        }

        private readonly string _folder;
        private readonly LoopbackServer _server = new LoopbackServer();
        private readonly MediaServer _mediaServer;
        private readonly Runner _runner;
        private readonly GameObject _scene;

        public PlaybackTests()
        {
            TestWorld.Reset();
            _folder = Path.Combine(Path.GetTempPath(), "valvatro-play-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(_folder);
            File.WriteAllText(Path.Combine(_folder, "library.json"), "{}");
            _mediaServer = new MediaServer(Path.Combine(_folder, "library.json"));
            _mediaServer.Register(_server);
            var configuration = ValvatroBusiness.Instance.Configuration;
            configuration.Ip = "127.0.0.1";
            configuration.Port = _server.Port;
            configuration.VideoSiteUrl = _server.BaseUrl + "video/";
            ValvatroBusiness.Instance.Settings.Folders = new List<Folder>();

            _scene = new GameObject("Scene");
            _scene.AddComponent<RootController>().enabled = false;
            _scene.AddComponent<ValvatroService>();
            new GameObject("Watermark").AddComponent<WatermarkComponent>();
            _scene.AddComponent<BackgroundsSwapperComponent>();
            _scene.AddComponent<ValvatroController>();
            _scene.AddComponent<AgingPlayerHelper>();
            _scene.AddComponent<AndroidPlayerPathHelper>();
            _scene.AddComponent<AndroidPlayerBrowsingHelper>();
            _runner = _scene.AddComponent<Runner>();
            _scene.AddComponent<MenuManagerComponent>();
            EngineHost.RunFrame(0.1f);
            _runner.StartCoroutine(MenuManagerComponent.Instance.LoadMenu(new Valvatro.Api.Common.Menu { Code = MenuCode.CustomGroupMenu, Buttons = new MediaButton[0] }, (MenuType)Enum.Parse(typeof(MenuType), "Main")));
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

        /// <summary>A share \\nas\films of the device, open to guest, holding the given files.</summary>
        private Folder AddShare(params string[] files)
        {
            Directory.CreateDirectory(Path.Combine(_folder, "nas"));
            foreach (var file in files)
                MakeFile(Path.Combine("nas", file));
            TestWorld.Device.NetworkShares.Add(new Device.DevicePlugin.NetworkShare { Host = "nas", Name = "films", LocalFolder = Path.Combine(_folder, "nas"), UserName = "guest" });
            var folder = new Folder { Host = "nas", Path = "\\\\nas\\films", UserName = "guest", VolumeLabel = "films" };
            ((List<Folder>)ValvatroBusiness.Instance.Settings.Folders).Add(folder);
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

        /// <summary>Runs frames until the condition holds, for at most that many real seconds.</summary>
        internal static void WaitFor(Func<bool> condition, float seconds = 5)
        {
            var clock = System.Diagnostics.Stopwatch.StartNew();
            while (!condition())
            {
                Assert.True(clock.Elapsed.TotalSeconds < seconds, "condition not reached; log: " + string.Join("\n", UnityEngine.Debug.Messages.TakeLast(12)));
                EngineHost.RunFrame(0.1f);
                System.Threading.Thread.Sleep(1);
            }
        }

        private static GameObject FindObject(string name)
        {
            return EngineHost.AllGameObjects().FirstOrDefault(k => k.name == name && k.activeInHierarchy);
        }

        private static void Click(string key)
        {
            var label = LocalizationComponent.TranslateText(key);
            var button = EngineHost.AllGameObjects().SelectMany(k => k.GetComponents<UnityEngine.UI.Button>())
                .First(b => b.GetComponentInChildren<UnityEngine.UI.Text>().text == label);
            button.onClick.Invoke();
        }

        /// <summary>An error or information notification holding that (translated) text was shown.</summary>
        internal static bool Notified(string text)
        {
            return UnityEngine.Debug.Messages.Any(m => m.Contains("Notification (") && m.Contains(text));
        }

        private SynopsisVideoLauncherComponent Launch(Media media, GroupPlaylist playlist = null)
        {
            var go = new GameObject("Launcher");
            go.AddComponent<ViewComponent>();
            var launcher = go.AddComponent<SynopsisVideoLauncherComponent>();
            launcher.Media = media;
            launcher.MediaButton = new MediaButton { Id = media?.Id ?? Guid.Empty };
            launcher.GroupPlaylist = playlist;
            return launcher;
        }

        // Job 1: a media on a network share is mounted and played; the bookmark goes back to the server.
        [Theory]
        [InlineData(3000, 0)]
        [InlineData(1000, 1000)]
        public void LocalPlay_MountsTheShare_PlaysAndSendsTheBookmark(int stoppedAt, int expectedBookmark)
        {
            AddShare("Movie.mkv");
            var media = AddMedia("\\\\nas\\films\\Movie.mkv", 77);
            var local = Path.Combine(_folder, "nas", "Movie.mkv");
            TestWorld.Device.VideoDurations[local] = 3200;
            var launcher = Launch(media);

            WaitFor(() => TestWorld.Device.PlayingPath == local);
            ((AgingPlayerHelper)AbstractPlayerHelper.Instance).Age(stoppedAt);
            TestWorld.Device.StopVideo(stoppedAt);
            WaitFor(() => launcher == null);

            Assert.Equal(expectedBookmark, _mediaServer.Library.Media.Single().BookmarkVideoPosition);
        }

        // Job 1: a failed mount asks to retry; Retry mounts again, Cancel stops with the error notification.
        [Fact]
        public void LocalPlay_FailedMount_RetriesThenCancels()
        {
            var folder = AddShare("Movie.mkv");
            folder.Host = "nas2";
            folder.Path = "\\\\nas2\\films";
            var media = AddMedia("\\\\nas2\\films\\Movie.mkv");
            var launcher = Launch(media);

            WaitFor(() => FindObject("ContextualViews/PopupWindows/OutlinedSimpleFlexibleQuestionPopup") != null);
            Click("Button.Retry");
            EngineHost.RunFrame(0.1f);
            WaitFor(() => FindObject("ContextualViews/PopupWindows/OutlinedSimpleFlexibleQuestionPopup") != null);
            Click("Button.Cancel");
            WaitFor(() => launcher == null);

            Assert.True(Notified(LocalizationComponent.TranslateText("MountErrorCode.BadHostName")));
            Assert.Empty(TestWorld.Device.Launches);
        }

        // Job 2: each media of the group plays in turn, a failing one is skipped, a cancel ends the loop.
        [Fact]
        public void Playlist_PlaysInTurn_SkipsFailures_LoopsUntilCanceled()
        {
            AddShare("A.mkv", "B.mkv");
            var a = AddMedia("\\\\nas\\films\\A.mkv");
            var missing = AddMedia("\\\\nas\\films\\Missing.mkv");
            var b = AddMedia("\\\\nas\\films\\B.mkv");
            var playlist = new GroupPlaylist { IsLooping = true, MediasToPlay = new[] { a, missing, b }.Select(k => new MediaButton { Id = k.Id }).ToList() };
            var launcher = Launch(a, playlist);

            foreach (var name in new[] { "A.mkv", "B.mkv", "A.mkv" })
            {
                WaitFor(() => TestWorld.Device.PlayingPath == Path.Combine(_folder, "nas", name));
                if (TestWorld.Device.Launches.Count < 3)
                    TestWorld.Device.FinishVideo();
            }
            Assert.Equal(NotificatorMode.Silent, NotificatorComponent.Instance.Mode);
            TestWorld.Device.StopVideo(5);
            WaitFor(() => launcher == null);

            Assert.Equal(3, TestWorld.Device.Launches.Count);
            Assert.Equal(NotificatorMode.Verbose, NotificatorComponent.Instance.Mode);
        }

        // Job 3: StartVideo is posted to the remote player; each outcome but a start shows its message.
        [Theory]
        [InlineData(true, false, true, null)]
        [InlineData(false, false, true, "VirtualRemote.NoPlayerDetected")]
        [InlineData(true, true, true, "VirtualRemote.VideoAlreadyRunning")]
        [InlineData(true, false, false, "VirtualRemote.UnableToStartVideo")]
        public void RemotePlay_StartsOrShowsTheOutcome(bool player, bool alreadyPlaying, bool inLibrary, string message)
        {
            using (var remoteServer = new LoopbackServer(ValvatroBusiness.Instance.Configuration.RemoteControlPort))
            {
                var remote = new RemoteControlApi(remoteServer);
                AddShare("Movie.mkv");
                var media = AddMedia(inLibrary ? "\\\\nas\\films\\Movie.mkv" : "\\\\other\\Movie.mkv");
                remote.PlayingMediaId = alreadyPlaying ? media.Id : Guid.Empty;
                ValvatroBusiness.Instance.PlayType = PlayType.Remote;
                ValvatroRemoteControlClient.Target = player ? "127.0.0.1" : null;
                var launcher = Launch(media);
                WaitFor(() => launcher == null, 25);

                Assert.Equal(message == null ? new[] { media.Id } : new Guid[0], remote.StartedMedia);
                if (message != null)
                    Assert.True(Notified(LocalizationComponent.TranslateText(message)));
            }
        }

        private PlayErrorCode PlayVideo(string path, Media media, PlayBackOptions options = null)
        {
            return Run<PlayErrorCode>(k => AbstractPlayerHelper.Instance.PlayVideo(options ?? new PlayBackOptions(), path, media, k));
        }

        // Job 4: a URL plays at once, a missing file or an unknown type fails with its message.
        [Theory]
        [InlineData("http://127.0.0.1/clip.mp4", PlayErrorCode.Success, null)]
        [InlineData("missing.mkv", PlayErrorCode.Failed, "Messages.ErrorMissingMedia")]
        [InlineData("NotBluray", PlayErrorCode.Failed, "Messages.ErrorPlayMedia")]
        public void PlayVideo_UrlMissingAndUnknown(string path, PlayErrorCode expected, string message)
        {
            Directory.CreateDirectory(Path.Combine(_folder, "NotBluray"));
            var full = path.StartsWith("http") ? path : Path.Combine(_folder, path);
            var media = new Media { Path = full };
            Assert.Equal(expected, PlayVideo(full, media));
            Assert.True(message == null ? TestWorld.Device.Launches.SequenceEqual(new[] { full + "|0|0" }) : TestWorld.Device.Launches.Count == 0);
            if (message != null)
                Assert.True(Notified(LocalizationComponent.TranslateText(message, full)));
        }

        // Job 4: the options popup resumes from the bookmark, plays from zero, or cancels too early.
        [Theory]
        [InlineData(null, "|120|0", PlayErrorCode.Success)]
        [InlineData("PlaybackOptions.Resume", "|0|0", PlayErrorCode.Success)]
        [InlineData("Button.Cancel", null, PlayErrorCode.VideoCanceledTooEarly)]
        public void PlayVideo_OptionsPopup(string choice, string launch, PlayErrorCode expected)
        {
            var file = MakeFile("Movie.mkv");
            var media = new Media { Path = file, BookmarkVideoPosition = 120 };
            var done = false;
            var result = PlayErrorCode.None;
            _runner.StartCoroutine(AbstractPlayerHelper.Instance.PlayVideo(new PlayBackOptions(), file, media, k => { result = k; done = true; }));
            WaitFor(() => FindObject("PlaybackOptions.Resume") != null);
            if (choice == "PlaybackOptions.Resume")
                FindObject(choice).GetComponent<UnityEngine.UI.Toggle>().isOn = false;
            Click(choice == "Button.Cancel" ? choice : "Button.Play");
            if (launch != null)
            {
                WaitFor(() => TestWorld.Device.PlayingPath != null);
                TestWorld.Device.FinishVideo();
            }
            WaitFor(() => done);

            Assert.Equal(expected, result);
            Assert.Equal(launch == null ? new string[0] : new[] { file + launch }, TestWorld.Device.Launches);
        }

        // Job 4: the Blu-ray menu wins over scene timers, which win over the bookmark; trailers play first.
        [Fact]
        public void PlayVideo_BlurayMenu_SceneTimers_Trailers()
        {
            ValvatroBusiness.Instance.Settings.BluRayMenuLaunchBehaviour = nameof(BluRayLaunchMenuBehaviourEnum.Always);
            var disc = Path.GetDirectoryName(MakeFile(Path.Combine("Disc", "BDMV", "index.bdmv")));
            disc = Path.GetDirectoryName(disc);
            var media = new Media { Path = disc };
            var result = PlayErrorCode.None;
            _runner.StartCoroutine(AbstractPlayerHelper.Instance.PlayVideo(new PlayBackOptions(), disc, media, k => result = k));
            WaitFor(() => TestWorld.Device.PlayingPath == disc);
            TestWorld.Device.FinishVideo();
            WaitFor(() => result != PlayErrorCode.None);
            Assert.Equal(new[] { "menu|" + disc }, TestWorld.Device.Launches);

            AddShare("Trailer.mkv");
            var trailer = Path.Combine(_folder, "nas", "Trailer.mkv");
            var file = MakeFile("Movie.mkv");
            result = PlayErrorCode.None;
            _runner.StartCoroutine(AbstractPlayerHelper.Instance.PlayVideo(new PlayBackOptions(true, true, true, new SceneTimers(10, 20)), file, new Media { Path = file, BookmarkVideoPosition = 5 }, k => result = k));
            WaitFor(() => FindObject("PlaybackOptions.Resume") != null);
            FindObject("PlaybackOptions.Resume").GetComponentInParent<AskPlaybackOptionsComponent>().CurrentPlayBackInformation.DemoTrailersToPlay.Add("\\\\nas\\films\\Trailer.mkv");
            Click("Button.Play");
            WaitFor(() => TestWorld.Device.PlayingPath == trailer);
            TestWorld.Device.FinishVideo();
            WaitFor(() => TestWorld.Device.PlayingPath == file);
            TestWorld.Device.FinishVideo();
            WaitFor(() => result != PlayErrorCode.None);

            Assert.Equal(new[] { "menu|" + disc, trailer + "|0|0", file + "|10|20" }, TestWorld.Device.Launches);
        }

        // Job 4: a stop within 30 s of a good start is canceled too early, later it is canceled.
        [Theory]
        [InlineData(0, PlayErrorCode.VideoCanceledTooEarly)]
        [InlineData(45, PlayErrorCode.VideoCanceled)]
        public void PlayVideo_StopEarlyOrLate(int playedSeconds, PlayErrorCode expected)
        {
            var file = MakeFile("Movie.mkv");
            var result = PlayErrorCode.None;
            _runner.StartCoroutine(AbstractPlayerHelper.Instance.PlayVideo(new PlayBackOptions(), file, new Media { Path = file }, k => result = k));
            WaitFor(() => TestWorld.Device.PlayingPath == file);
            ((AgingPlayerHelper)AbstractPlayerHelper.Instance).Age(playedSeconds);
            TestWorld.Device.StopVideo(playedSeconds);
            WaitFor(() => result != PlayErrorCode.None);
            Assert.Equal(expected, result);
        }

        // Job 4: PlayTrailer on this player plays nothing; the Android helper reads the last video's bookmark.
        [Fact]
        public void PlayTrailer_AndAndroidBookmark()
        {
            Assert.Equal(ErrorCode.Failed, Run<ErrorCode>(k => AbstractPlayerHelper.Instance.PlayTrailer("http://127.0.0.1/t.mp4", k)));
            var file = MakeFile("Movie.mkv");
            TestWorld.Device.VideoDurations[file] = 600;
            _runner.StartCoroutine(AbstractPlayerHelper.Instance.PlayVideo(new PlayBackOptions(), file, new Media { Path = file }, null));
            WaitFor(() => TestWorld.Device.PlayingPath == file);
            TestWorld.Device.StopVideo(42);
            Assert.Equal("42|600", AbstractPlayerHelper.Instance.GetLastVideoBookmarkValues());
            var android = _scene.AddComponent<AndroidPlayerHelper>();
            Assert.Equal("42|600", android.GetLastVideoBookmarkValues());
            Assert.False(android.NeedsFourCC(file));
        }

        // Job 5: the video site's launch URL and the playable address read from its watch page.
        [Theory]
        [InlineData("known", 0, "videoplayback?v=known&h=1080", Valvatro.Api.Common.ErrorCode.NoError)]
        [InlineData("unknown", 0, null, Valvatro.Api.Common.ErrorCode.Failed)]
        [InlineData("known", 12, null, Valvatro.Api.Common.ErrorCode.ErrorWhileExtractingYoutubeUrl)]
        public void VideoSite_ExtractedUrl(string id, int delaySeconds, string address, Valvatro.Api.Common.ErrorCode expected)
        {
            var site = new VideoSite();
            site.Streams["known"] = new[] { 360, 1080, 720 };
            site.WatchPageDelay = TimeSpan.FromSeconds(delaySeconds);
            var siteUrl = ValvatroBusiness.Instance.Configuration.VideoSiteUrl;
            _server.Register("video/watch", r => site.WatchPage(r, siteUrl));

            Assert.Equal("https://www.youtube.com/watch?v=" + id, Run<string>(k => AbstractPlayerHelper.Instance.GetYoutubeLaunchUrl(id, k)));
            string url = null;
            var code = Run<Valvatro.Api.Common.ErrorCode>(k => AbstractPlayerHelper.Instance.GetYoutubeExtractedLaunchUrl(id, (u, c) => { url = u; k(c); }), 20);
            Assert.Equal(expected, code);
            Assert.Equal(address == null ? null : siteUrl + address, url);
        }

        // Job 1: a DivX AVI needs the FourCC patch; once allowed, the file is patched and played.
        [Fact]
        public void LocalPlay_AsksForTheFourCCPatch()
        {
            AddShare();
            var local = Path.Combine(_folder, "nas", "Old.avi");
            File.WriteAllBytes(local, DirectOutputTests.Avi(640, 480, 25, 1));
            Assert.True(AbstractPlayerHelper.Instance.NeedsFourCC(local));
            var launcher = Launch(AddMedia("\\\\nas\\films\\Old.avi"));

            WaitFor(() => FindObject("ContextualViews/PopupWindows/OutlinedSimpleConfirmBox") != null);
            Click("Button.Yes");
            WaitFor(() => TestWorld.Device.PlayingPath == local);
            TestWorld.Device.FinishVideo();
            WaitFor(() => launcher == null);

            Assert.True(ValvatroBusiness.Instance.Configuration.AutoUseFourCC);
            Assert.False(AbstractPlayerHelper.Instance.NeedsFourCC(local));
            Assert.Contains("XVID", System.Text.Encoding.ASCII.GetString(File.ReadAllBytes(local)));
        }

        // Job 6: the library folder of a database path: removable by storage id, network by path prefix.
        [Theory]
        [InlineData("<11111111-1111-1111-1111-111111111111>\\a.mkv", "usb")]
        [InlineData("\\\\nas\\films\\a.mkv", "films")]
        [InlineData("\\\\nas\\filmsX\\a.mkv", null)]
        [InlineData("<22222222-2222-2222-2222-222222222222>\\a.mkv", null)]
        [InlineData("C:\\a.mkv", null)]
        public void Paths_FolderFromDatabasePath(string databasePath, string expectedLabel)
        {
            AddShare();
            ((List<Folder>)ValvatroBusiness.Instance.Settings.Folders).Add(new Folder { StorageId = new Guid("11111111-1111-1111-1111-111111111111"), Path = "Movies", VolumeLabel = "usb" });
            Assert.Equal(expectedLabel, AbstractPathHelper.Instance.GetFolderFromDatabasePath(databasePath)?.VolumeLabel);
        }

        private MountResult Contextual(string databasePath)
        {
            MountResult result = null;
            var done = false;
            _runner.StartCoroutine(Then(AbstractPathHelper.Instance.GetContextualMediaPathCoroutine(databasePath, false, k => result = k), () => done = true));
            WaitFor(() => done);
            return result;
        }

        private static IEnumerator Then(IEnumerator coroutine, Action after)
        {
            yield return coroutine;
            after();
        }

        // Job 6: a removable drive is found by the storage id read from it; "<id>rest" maps below its folder.
        [Fact]
        public void Paths_RemovableDriveFoundByItsStorageId()
        {
            TestWorld.Device.AmLogic = true;
            var drive = "/tmp/mnt/storage/valvatro-" + Guid.NewGuid().ToString("N");
            Directory.CreateDirectory(drive + "/Movies");
            try
            {
                var id = AbstractBrowsingHelper.Instance.GetStorageId(drive + "/Movies", true);
                Assert.Equal(id, AbstractBrowsingHelper.Instance.GetStorageId(drive + "/Movies/a.mkv", false));
                ((List<Folder>)ValvatroBusiness.Instance.Settings.Folders).Add(new Folder { StorageId = id, Path = "Movies" });
                Assert.Equal(drive + "/Movies", AbstractPathHelper.Instance.LookForRemovableDevice("Movies", id));

                var found = Contextual($"<{id}>\\a.mkv");
                Assert.Equal(MountErrorCode.Mounted, found.MountErrorCode);
                Assert.Equal(drive + "/Movies/a.mkv", found.MountedPath);
                Assert.Equal(MountErrorCode.BadDatabasePath, Contextual($"<{id}>").MountErrorCode);
                File.Delete(Path.Combine(drive, AbstractBrowsingHelper.StorageIdFileName));
                Assert.Equal(MountErrorCode.DriveNotFound, Contextual($"<{id}>\\a.mkv").MountErrorCode);
            }
            finally
            {
                Directory.Delete(drive, true);
            }
        }

        // Job 6: a guest share refusing the empty user name is mounted with "guest" on HDR players only.
        [Theory]
        [InlineData(true, MountErrorCode.Mounted)]
        [InlineData(false, null)]
        public void Paths_AlternativeCredentialsOnHdrPlayers(bool hdr, MountErrorCode? expected)
        {
            var folder = AddShare("a.mkv");
            folder.UserName = null;
            TestWorld.Device.HDR = hdr;
            var result = Contextual("\\\\nas\\films\\a.mkv");
            Assert.Equal(expected, result?.MountErrorCode);
            if (hdr)
                Assert.Equal(Path.Combine(_folder, "nas") + "/a.mkv", result.MountedPath);
        }

        // Job 6: paths shown to the user, and the largest file of a Blu-ray structure.
        [Fact]
        public void Paths_UiPathAndBlurayStructureFile()
        {
            Assert.Equal($"<{LocalizationComponent.TranslateText("FolderSelect.Amovible")}>\\a.mkv", AbstractPathHelper.GetUiPath("<11111111-1111-1111-1111-111111111111>\\a.mkv"));
            Assert.Equal("\\\\nas\\a.mkv", AbstractPathHelper.GetUiPath("\\\\nas\\a.mkv"));
            MakeFile(Path.Combine("Disc", "BDMV", "index.bdmv"), 10);
            MakeFile(Path.Combine("Disc", "BDMV", "STREAM", "00002.m2ts"), 300);
            var main = MakeFile(Path.Combine("Disc", "BDMV", "STREAM", "00001.m2ts"), 900);
            var bdmv = Path.Combine(_folder, "Disc", "BDMV");
            Assert.Equal(MediaFileType.StructureBluray, AnalyseHelper.GetMediaFileTypeFromFolder(Path.Combine(_folder, "Disc")));
            Assert.Equal(main, AbstractPathHelper.GetFilepathInStructureIso(bdmv));
            Assert.Equal(main, AbstractPathHelper.GetFilepathInStructureIso(main));
        }
    }
}
