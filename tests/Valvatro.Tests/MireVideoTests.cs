using System;
using System.IO;
using System.Linq;
using Assets.Scripts.Business;
using Assets.Scripts.Components;
using Assets.Scripts.Components.Background;
using Assets.Scripts.Components.Menu;
using Assets.Scripts.Components.MireVideo;
using Assets.Scripts.Controllers.Applications;
using Assets.Scripts.Helpers.PathHelpers;
using Assets.Scripts.Helpers.PlayerHelpers;
using Assets.Scripts.Helpers.ScreenHelpers;
using Servers;
using UnityEngine;
using UnityEngine.UI;
using Valvatro.Api.Common;
using Xunit;

namespace Valvatro.Tests
{
    /// <summary>
    /// Test patterns: the media storage holds a catalogue (root: a folder, a video, an image, a node
    /// without a name; the folder: an image); the main menu has a button to the test-pattern menu.
    /// </summary>
    public class MireVideoTests : IDisposable
    {
        private readonly MenusWorld _world;
        private readonly Menu _main;
        private readonly string _storage;
        private readonly string _data;
        private readonly MediaStorage _mediaStorage;
        private readonly MireVideoComponent _mire;
        private readonly ExternalAssetDownloader _downloader;
        private readonly Slider _slider;
        private readonly string _directOutputPath = DirectOutputHelper.ConfigurationPath;

        public MireVideoTests()
        {
            var patterns = MenusWorld.Menu(MenuCode.MireVideo);
            _main = MenusWorld.Menu(MenuCode.Standard, MenusWorld.Button("Test patterns", ButtonType.Folder, patterns.Id));
            _world = MenusWorld.Create(_main, patterns);
            _data = Application.persistentDataPath;
            _storage = Path.Combine(_data, "storage");
            Write("mire/index.xml", "<root><folder name=\"hdr\" displayName=\"MireVideo.Hdr\" icon=\"folder.png\" />" +
                "<video name=\"bars.ts\" icon=\"video.png\" /><image name=\"ramp.png\" displayName=\"MireVideo.GreyRamp\" />" +
                "<image displayName=\"MireVideo.WhiteClipping\" /></root>");
            Write("mire/hdr/index.xml", "<root><image name=\"clip.png\" /></root>");
            Write("mire/ramp.png", new byte[] { 1, 2, 3 });
            Write("mire/bars.ts", Enumerable.Range(0, 300000).Select(i => (byte)i).ToArray());
            _mediaStorage = new MediaStorage(_world.Server, _storage);
            ValvatroBusiness.Instance.Configuration.MediaStorageUrl = _mediaStorage.Url;

            _world.Root.gameObject.AddComponent<NotificatorComponent>();
            _world.Root.gameObject.AddComponent<RvolutionPlayerHelper>();
            _world.Root.gameObject.AddComponent<AndroidPlayerPathHelper>();
            ValvatroController.Instance.BackgroundManager = _world.Root.gameObject.AddComponent<BackgroundsSwapperComponent>();
            var scene = new GameObject("MireVideo");
            _mire = scene.AddComponent<MireVideoComponent>();
            _downloader = scene.AddComponent<ExternalAssetDownloader>();
            _slider = new GameObject("DownloadSlider").AddComponent<Slider>();
            typeof(ExternalAssetDownloader).GetField("_downloadSlider", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(_downloader, _slider);
        }

        public void Dispose()
        {
            DirectOutputHelper.ConfigurationPath = _directOutputPath;
            _world.Dispose();
            Directory.Delete(_data, true);
        }

        private void Write(string path, object content)
        {
            path = Path.Combine(_storage, path);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            if (content is string text)
                File.WriteAllText(path, text);
            else
                File.WriteAllBytes(path, (byte[])content);
        }

        private string Local(string name)
        {
            return Path.Combine(_data, "MireVideo", name);
        }

        /// <summary>The main menu, then a click on its test-pattern button: the root folder's menu.</summary>
        private BaseMenuComponent OpenTestPatterns()
        {
            MenusWorld.Click(_world.Open(_main), "Test patterns");
            PlaybackTests.WaitFor(() => _world.Manager.LastMenuComponent.MenuType == MenuType.MireVideo);
            return _world.Manager.LastMenuComponent;
        }

        private void Click(string text)
        {
            _world.Manager.LastMenuComponent.GetComponentsInChildren<UnityEngine.UI.Button>()
                .Single(b => b.GetComponentInChildren<Text>().text == text).onClick.Invoke();
        }

        private void Back()
        {
            EngineHost.PressKey(KeyCode.Escape);
            EngineHost.RunFrame(0.1f);
        }

        // Job 1: the catalogue read from the index.xml files as folder menus; Back goes up to the main menu.
        [Fact]
        public void Catalogue_RootAndSubFolderMenus_BackToTheMainMenu()
        {
            var root = OpenTestPatterns();

            Assert.Equal(new[] { LocalizationComponent.TranslateText("MireVideo.Hdr"), "bars.ts", LocalizationComponent.TranslateText("MireVideo.GreyRamp") }, MenusWorld.Texts(root));
            Assert.NotEqual("MireVideo.GreyRamp", MenusWorld.Texts(root)[2]);
            Assert.Equal(new[] { ButtonType.Folder, ButtonType.List, ButtonType.Image }, root.MenuModel.Buttons.Select(b => b.Type));
            Assert.Equal("component/MireVideo/folder.png", root.MenuModel.Buttons[0].Icon);
            Assert.True(_mire.IsOnMainMenu());

            Click(LocalizationComponent.TranslateText("MireVideo.Hdr"));
            PlaybackTests.WaitFor(() => _world.Manager.LastMenuComponent != root);
            Assert.Equal(new[] { "clip.png" }, MenusWorld.Texts(_world.Manager.LastMenuComponent));
            Assert.False(root.gameObject.activeSelf);
            Assert.False(_mire.IsOnMainMenu());

            Back();
            Assert.Same(root, _world.Manager.LastMenuComponent);
            Assert.True(root.gameObject.activeSelf);
            Assert.True(_mire.IsOnMainMenu());

            Back();
            Assert.Single(_world.Manager.Menus);
            Assert.Equal(MenuType.Main, _world.Manager.LastMenuComponent.MenuType);
            Assert.True(_world.Manager.LastMenuComponent.gameObject.activeSelf);
        }

        // Job 2: an image opens in the device's viewer; coming back restores the TV system when direct
        // output is on, and shows the menu again.
        [Theory]
        [InlineData(true, 7)]
        [InlineData(false, 0)]
        public void Image_OpensInTheViewer_ReturnRestoresTheTvSystemAndTheMenu(bool directOutput, int tvSystem)
        {
            DirectOutputHelper.ConfigurationPath = Path.Combine(_data, "directOutput.xml");
            File.WriteAllText(DirectOutputHelper.ConfigurationPath, "<DirectOutputConfiguration><ForceResolutionBasedOnLaunchedVideo>" +
                directOutput.ToString().ToLowerInvariant() + "</ForceResolutionBasedOnLaunchedVideo><ForceResolutionValue>7</ForceResolutionValue></DirectOutputConfiguration>");
            var root = OpenTestPatterns();

            // A focus change that no viewer caused leaves the TV system alone.
            EngineHost.SendApplicationFocus(true);
            Assert.Equal(0, TestWorld.Device.TvSystem);

            Click(LocalizationComponent.TranslateText("MireVideo.GreyRamp"));
            Assert.Equal(_mediaStorage.Url + "mire/ramp.png", TestWorld.Device.ShownImage);
            Assert.Equal(new byte[] { 1, 2, 3 }, TestWorld.Device.ShownImageData);
            root.GetComponent<CanvasGroup>().alpha = 0;

            TestWorld.Device.CloseImage();
            Assert.Equal(tvSystem, TestWorld.Device.TvSystem);
            Assert.Equal(1, root.GetComponent<CanvasGroup>().alpha);
            Assert.True(root.gameObject.activeSelf);
        }

        // Job 3: a video is downloaded once (progress on the slider, a temporary name, then moved) and played.
        [Fact]
        public void Video_DownloadedOnceThenPlayed()
        {
            OpenTestPatterns();
            Click("bars.ts");
            PlaybackTests.WaitFor(() => TestWorld.Device.PlayingPath != null);

            Assert.Equal(Local("bars.ts"), TestWorld.Device.PlayingPath);
            Assert.Equal(File.ReadAllBytes(Path.Combine(_storage, "mire/bars.ts")), File.ReadAllBytes(Local("bars.ts")));
            Assert.False(File.Exists(Local("bars.ts") + "tmp"));
            Assert.Equal(1f, _slider.value);
            TestWorld.Device.FinishVideo();
            EngineHost.RunFrames(0.5f);

            // Gone from the storage: the copy on the player is played without a download.
            File.Delete(Path.Combine(_storage, "mire/bars.ts"));
            Click("bars.ts");
            PlaybackTests.WaitFor(() => TestWorld.Device.Launches.Count == 2);
            Assert.Equal(Local("bars.ts"), TestWorld.Device.PlayingPath);
        }

        private void Download(string name)
        {
            _downloader.StartCoroutine(_downloader.DownloadVideo(_mediaStorage.Url + "mire/" + name, Local(name)));
        }

        private void WaitForDownload()
        {
            bool done = false;
            _downloader.StartCoroutine(Wait(() => done = true));
            PlaybackTests.WaitFor(() => done);
        }

        private System.Collections.IEnumerator Wait(Action done)
        {
            yield return _downloader.WaitUntilDownloadFinished();
            done();
        }

        // Not enough space, a missing Content-Length and a download error each notify and cancel.
        [Theory]
        [InlineData("space", "MireVideo.NotEnoughSpace")]
        [InlineData("length", "MireVideo.Error")]
        [InlineData("missing", "MireVideo.Error")]
        public void Download_Failures_NotifyAndCancel(string failure, string message)
        {
            _mire.CreateMireVideoFolderOnPlayerIfNeeded();
            if (failure == "space")
                TestWorld.Device.StorageSize = new DirectoryInfo(_data).EnumerateFiles("*", SearchOption.AllDirectories).Sum(f => f.Length) + 299999;
            _mediaStorage.SendsLength = failure != "length";

            Download(failure == "missing" ? "none.ts" : "bars.ts");
            WaitForDownload();

            Assert.True(_downloader.IsCanceled());
            Assert.True(PlaybackTests.Notified(LocalizationComponent.TranslateText(message)));
            Assert.Empty(Directory.GetFiles(Path.Combine(_data, "MireVideo")));
        }

        // A new download cancels the running one, whose file is then neither kept nor moved.
        [Fact]
        public void Download_ANewOneCancelsTheRunningOne()
        {
            Write("mire/big.ts", new byte[20000000]);
            _mire.CreateMireVideoFolderOnPlayerIfNeeded();

            Download("big.ts");
            Download("bars.ts");
            WaitForDownload();
            System.Threading.Thread.Sleep(300);
            EngineHost.RunFrame(0.1f);

            Assert.False(_downloader.IsCanceled());
            Assert.Equal(new[] { Local("bars.ts") }, Directory.GetFiles(Path.Combine(_data, "MireVideo")));
            Assert.True(_mire.IsVideoOnLocalStorage("bars.ts"));
        }

        [Theory]
        [InlineData(1024, false)]
        [InlineData(1025, true)]
        [InlineData(-1, false)]
        public void IsVideoOnLocalStorage_OnlyOver1KB(int size, bool expected)
        {
            _mire.CreateMireVideoFolderOnPlayerIfNeeded();
            if (size >= 0)
                File.WriteAllBytes(Local("clip.ts"), new byte[size]);
            Assert.Equal(expected, _mire.IsVideoOnLocalStorage("clip.ts"));
        }
    }
}
