/*
 * Checks the test-pattern ("mire") menu, its image viewer and its video downloads, all fed by a
 * MediaStorage that serves files under persistentDataPath/storage. The constructor builds a main
 * menu whose "Mire" folder button targets a MireVideo menu. It then writes an index.xml catalogue
 * with its media, points MediaStorageUrl at the storage, and adds the player helpers, a
 * MireVideoComponent and an ExternalAssetDownloader whose private slider is set by reflection.
 * Tests open the menu with OpenTestPatterns, click buttons by their visible text and pump frames
 * through WaitFor from PlaybackTests. Dispose puts back the direct-output path and deletes the
 * whole data folder.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using Assets.Scripts.Business;
using Assets.Scripts.Components;
using Assets.Scripts.Components.Menu;
using Assets.Scripts.Components.MireVideo;
using Assets.Scripts.Helpers.PathHelpers;
using Assets.Scripts.Helpers.PlayerHelpers;
using Assets.Scripts.Helpers.ScreenHelpers;
using Servers;
using UnityEngine;
using UnityEngine.UI;
using Valvatro.Api.Common;
using Xunit;
using static Valvatro.Tests.PlaybackTests;

namespace Valvatro.Tests
{
    /// <summary>
    /// xUnit builds a new instance for every test, so each test gets a fresh world and catalogue,
    /// and Dispose runs after each one.
    /// </summary>
    public class MireVideoTests : IDisposable
    {
        private readonly MenusWorld _world;
        private readonly Menu _main;
        private readonly string _data;
        private readonly MediaStorage _mediaStorage;
        private readonly MireVideoComponent _mire;
        private readonly ExternalAssetDownloader _downloader;
        private readonly Slider _slider;
        /// <summary>
        /// Captured here because the image test overwrites this static path, and Dispose must put
        /// it back for the other test classes.
        /// </summary>
        private readonly string _directOutputPath = DirectOutputHelper.ConfigurationPath;

        private static Device.DevicePlugin Player => TestWorld.Device;

        private BaseMenuComponent Last => _world.Manager.LastMenuComponent;

        public MireVideoTests()
        {
            // The patterns menu is built first so that its Id can be the target of the main menu's
            // folder button.
            var patterns = MenusWorld.Menu(MenuCode.MireVideo);
            _main = MenusWorld.Menu(MenuCode.Standard, MenusWorld.Button("Mire", ButtonType.Folder, patterns.Id));
            _world = MenusWorld.Create(_main, patterns);
            _data = Application.persistentDataPath;
            Directory.CreateDirectory(Stored("hdr"));
            // The catalogue holds a folder with a display name and icon, a folder "old" with no
            // index.xml, a video, a named image and an image with no name; the first test expects
            // exactly four buttons, so the nameless entry produces none.
            File.WriteAllText(Stored("index.xml"), "<root><folder name=\"hdr\" displayName=\"MireVideo.Hdr\" icon=\"folder.png\" /><folder name=\"old\" /><video name=\"bars.ts\" />" +
                "<image name=\"ramp.png\" displayName=\"MireVideo.GreyRamp\" /><image /></root>");
            File.WriteAllText(Stored("hdr/index.xml"), "<root><image name=\"clip.png\" /></root>");
            File.WriteAllBytes(Stored("ramp.png"), new byte[] { 1, 2, 3 });
            // 300000 bytes whose values cycle 0..255, so a truncated or reordered copy fails the
            // byte comparison; the space test leaves 299999 spare bytes, one fewer than this file.
            File.WriteAllBytes(Stored("bars.ts"), Enumerable.Range(0, 300000).Select(i => (byte)i).ToArray());
            _mediaStorage = new MediaStorage(_world.Server, Path.Combine(_data, "storage"));
            // Components build their URLs from this value, e.g. Url + "mire/ramp.png" for the grey
            // ramp image.
            ValvatroBusiness.Instance.Configuration.MediaStorageUrl = _mediaStorage.Url;
            var root = _world.Root.gameObject;
            root.AddComponent<NotificatorComponent>();
            root.AddComponent<RvolutionPlayerHelper>();
            root.AddComponent<AndroidPlayerPathHelper>();
            var scene = new GameObject("MireVideo");
            _mire = scene.AddComponent<MireVideoComponent>();
            _downloader = scene.AddComponent<ExternalAssetDownloader>();
            _slider = new GameObject("DownloadSlider").AddComponent<Slider>();
            // The slider field is private and is injected by name; if it is renamed, GetField
            // returns null and setup throws at this call.
            typeof(ExternalAssetDownloader).GetField("_downloadSlider", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(_downloader, _slider);
        }

        public void Dispose()
        {
            DirectOutputHelper.ConfigurationPath = _directOutputPath;
            _world.Dispose();
            Directory.Delete(_data, true);
        }

        /// <summary>
        /// Stored is the server side of the catalogue; Local is where the player's downloaded copy
        /// lands.
        /// </summary>
        private string Stored(string name) => Path.Combine(_data, "storage", "mire", name);

        private static string Ramp => LocalizationComponent.TranslateText("MireVideo.GreyRamp");

        private string Local(string name) => Path.Combine(_data, "MireVideo", name);

        private BaseMenuComponent OpenTestPatterns()
        {
            MenusWorld.Click(_world.Open(_main), "Mire");
            // The click's result is not immediate, so frames are pumped until the newest menu is
            // the MireVideo one.
            WaitFor(() => Last.MenuType == MenuType.MireVideo);
            return Last;
        }

        private void Click(string text) => MenusWorld.Click(Last, text);

        private void Back()
        {
            EngineHost.PressKey(KeyCode.Escape);
            // One frame lets the menu manager handle the Escape key before the caller asserts.
            EngineHost.RunFrame(0.1f);
        }

        [Fact]
        public void Catalogue_RootAndSubFolderMenus_BackToTheMainMenu()
        {
            var root = OpenTestPatterns();
            // "old" has no index: it stays empty, and the rest of the catalogue is shown.
            Assert.Equal(new[] { "HDR", "old", "bars.ts", Ramp }, MenusWorld.Texts(root));
            Assert.Equal(new[] { ButtonType.Folder, ButtonType.Folder, ButtonType.List, ButtonType.Image }, root.MenuModel.Buttons.Select(b => b.Type));
            Assert.Equal("component/MireVideo/folder.png", root.MenuModel.Buttons[0].Icon);
            Assert.True(_mire.IsOnMainMenu());
            Click("HDR");
            WaitFor(() => Last != root);
            Assert.Equal(new[] { "clip.png" }, MenusWorld.Texts(Last));
            // Opening a sub-folder only deactivates the root menu, so Back can show the very same
            // instance again, as Assert.Same checks.
            Assert.False(root.gameObject.activeSelf);
            Assert.False(_mire.IsOnMainMenu());
            Back();
            Assert.Same(root, Last);
            Assert.True(root.gameObject.activeSelf);
            Assert.True(_mire.IsOnMainMenu());
            // A second Back leaves the mire menus completely, leaving only the active main menu.
            Back();
            Assert.Single(_world.Manager.Menus);
            Assert.Equal(MenuType.Main, Last.MenuType);
            Assert.True(Last.gameObject.activeSelf);
        }

        [Theory]
        [InlineData(true, 7)]
        [InlineData(false, 0)]
        public void Image_OpensInTheViewer_ReturnRestoresTheTvSystemAndTheMenu(bool directOutput, int tvSystem)
        {
            // ForceResolutionBasedOnLaunchedVideo follows the theory row while
            // ForceResolutionValue is 7, so closing the image leaves TvSystem at 7 when true and
            // at 0 when false.
            DirectOutputHelper.ConfigurationPath = Path.Combine(_data, "directOutput.xml");
            File.WriteAllText(DirectOutputHelper.ConfigurationPath, $"<DirectOutputConfiguration><ForceResolutionBasedOnLaunchedVideo>{directOutput}</ForceResolutionBasedOnLaunchedVideo><ForceResolutionValue>7</ForceResolutionValue></DirectOutputConfiguration>");
            var root = OpenTestPatterns();
            EngineHost.SendApplicationFocus(true);
            Assert.Equal(0, Player.TvSystem);
            Click(Ramp);
            Assert.Equal(_mediaStorage.Url + "mire/ramp.png", Player.ShownImage);
            var canvas = root.GetComponent<CanvasGroup>();
            // The alpha is forced to 0 so that reading 1 afterwards proves CloseImage restored the
            // menu canvas.
            canvas.alpha = 0;
            Player.CloseImage();
            Assert.Equal(tvSystem, Player.TvSystem);
            Assert.Equal(1, canvas.alpha);
        }

        [Fact]
        public void Video_DownloadedOnceThenPlayed()
        {
            OpenTestPatterns();
            Click("bars.ts");
            WaitFor(() => Player.PlayingPath != null);
            Assert.Equal(Local("bars.ts"), Player.PlayingPath);
            Assert.Equal(File.ReadAllBytes(Stored("bars.ts")), File.ReadAllBytes(Local("bars.ts")));
            // Neither a leftover temporary file with the "tmp" suffix nor a partial slider may
            // remain after a finished download.
            Assert.False(File.Exists(Local("bars.ts") + "tmp"));
            Assert.Equal(1f, _slider.value);
            Player.FinishVideo();
            EngineHost.RunFrames(0.5f);
            // Deleting the source proves that the second click plays the local copy without
            // downloading again.
            File.Delete(Stored("bars.ts"));
            Click("bars.ts");
            WaitFor(() => Player.Launches.Count == 2);
            Assert.Equal(Local("bars.ts"), Player.PlayingPath);
        }

        /// <summary>
        /// Starts one DownloadVideo coroutine per name in the given order, then a waiter coroutine
        /// that sets done once WaitUntilDownloadFinished completes; with two names the second
        /// starts immediately after the first.
        /// </summary>
        private void Download(params string[] names)
        {
            foreach (var name in names)
                _downloader.StartCoroutine(_downloader.DownloadVideo(_mediaStorage.Url + "mire/" + name, Local(name)));
            var done = false;
            IEnumerator Wait()
            {
                yield return _downloader.WaitUntilDownloadFinished();
                done = true;
            }
            _downloader.StartCoroutine(Wait());
            WaitFor(() => done);
        }

        [Theory]
        [InlineData("space", "MireVideo.NotEnoughSpace")]
        [InlineData("length", "MireVideo.Error")]
        [InlineData("missing", "MireVideo.Error")]
        public void Download_Failures_NotifyAndCancel(string failure, string message)
        {
            // Creates the local folder first, so Directory.GetFiles on it succeeds even when
            // nothing was downloaded.
            _mire.CreateMireVideoFolderOnPlayerIfNeeded();
            if (failure == "space")
                Player.StorageSize = new DirectoryInfo(_data).EnumerateFiles("*", SearchOption.AllDirectories).Sum(f => f.Length) + 299999;
            // In the "length" row the storage omits the content length, which must end in the
            // generic error.
            _mediaStorage.SendsLength = failure != "length";
            Download(failure == "missing" ? "none.ts" : "bars.ts");
            Assert.True(_downloader.IsCanceled());
            Assert.True(Notified(LocalizationComponent.TranslateText(message)));
            // Each failure must leave the local folder empty, with no partial file behind.
            Assert.Empty(Directory.GetFiles(Local("")));
        }

        [Fact]
        public void Download_ANewOneCancelsTheRunningOne()
        {
            // A 20000000-byte file keeps the first download running when the second one starts.
            File.WriteAllBytes(Stored("big.ts"), new byte[20000000]);
            _mire.CreateMireVideoFolderOnPlayerIfNeeded();
            Download("big.ts", "bars.ts");
            // Real time passes first so the storage threads can finish, then one frame lets the
            // downloader react.
            System.Threading.Thread.Sleep(300);
            EngineHost.RunFrame(0.1f);
            Assert.False(_downloader.IsCanceled());
            // Only bars.ts survives: the cancelled big.ts leaves no file, and IsCanceled is false
            // because the last download succeeded.
            Assert.Equal(new[] { Local("bars.ts") }, Directory.GetFiles(Local("")));
            Assert.True(_mire.IsVideoOnLocalStorage("bars.ts"));
            Assert.False(_mire.IsVideoOnLocalStorage("big.ts"));
            // A file that merely exists under the name is not enough for IsVideoOnLocalStorage to
            // report it.
            File.WriteAllBytes(Local("big.ts"), new byte[1024]);
            Assert.False(_mire.IsVideoOnLocalStorage("big.ts"));
        }
    }
}
