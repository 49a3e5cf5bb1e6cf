/*
 * Checks the direct-output helpers: choosing a TV output system from a video's technical info,
 * reading the XML file that turns the feature on, and switching the device's system before
 * playback. Those helpers keep ConfigurationPath and VerboseMode as static state. For that reason
 * each test instance points the path into its own fresh folder and clears VerboseMode. Dispose
 * clears VerboseMode again and deletes the folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Assets.Scripts.Components.MediaInfo;
using Assets.Scripts.Helpers.ScreenHelpers;
using UnityEngine;
using UnityEngine.UI;
using static Assets.Scripts.Helpers.ScreenHelpers.DirectOutputHelper;
using Xunit;

namespace Valvatro.Tests
{
    public class DirectOutputTests : IDisposable
    {
        /// <summary>
        /// Field initializers run before the constructor body, so the folder already exists when
        /// ConfigurationPath is set to a file inside it.
        /// </summary>
        private readonly string _folder = TestWorld.Reset();
        private readonly BestSystemLogicDirectOutputHelper _systems = new();

        public DirectOutputTests()
        {
            ConfigurationPath = Path.Combine(_folder, "directOutput.xml");
            VerboseMode = false;
        }

        public void Dispose()
        {
            VerboseMode = false;
            Directory.Delete(_folder, true);
        }

        // A headers-only DivX AVI.
        internal static byte[] Avi(int width, int height, int rate, int scale)
        {
            byte[] Ascii(string text) => Encoding.ASCII.GetBytes(text);
            byte[] Chunk(string id, byte[] data) => Ascii(id).Concat(BitConverter.GetBytes(data.Length)).Concat(data).ToArray();
            byte[] List(string kind, params byte[][] items) => Chunk("LIST", Ascii(kind).Concat(items.SelectMany(k => k)).ToArray());
            byte[] Ints(params int[] values) => values.SelectMany(BitConverter.GetBytes).ToArray();
            // (height << 16) | width packs both sizes into one int, so each must fit in 16 bits.
            var strh = Ascii("vidsDIVX").Concat(Ints(0, 0, 0, scale, rate, 0, 1, 0, -1, 0, 0, (height << 16) | width)).ToArray();
            var strf = Ints(40, width, height).Concat(new byte[] { 1, 0, 24, 0 }).Concat(Ascii("DIVX")).Concat(Ints(width * height * 3, 0, 0, 0, 0)).ToArray();
            // The first avih value is microseconds per frame, using integer division: 1000000 ×
            // 1001 / 24000 = 41708. The product 1000000 × scale overflows an int once scale
            // exceeds 2147.
            return Chunk("RIFF", Ascii("AVI ").Concat(List("hdrl", Chunk("avih", Ints(1000000 * scale / rate, 0, 0, 0x10, 1, 0, 1, 0, width, height, 0, 0, 0, 0)), List("strl", Chunk("strh", strh), Chunk("strf", strf))))
                .Concat(List("movi", Chunk("00dc", new byte[64]))).ToArray());
        }

        private void WriteConfiguration(string enabled, int value)
        {
            File.WriteAllText(ConfigurationPath, $"<DirectOutputConfiguration><ForceResolutionBasedOnLaunchedVideo>{enabled}</ForceResolutionBasedOnLaunchedVideo><ForceResolutionValue>{value}</ForceResolutionValue></DirectOutputConfiguration>");
        }

        [Theory]
        [InlineData(3840, 2160, "24", "2160P24")]
        [InlineData(1280, 720, "59.94", "720P59")]
        [InlineData(720, 576, "25", "1080P25")]
        [InlineData(0, 0, "24", "AUTO")]
        [InlineData(1920, 1080, "unknown", "AUTO")]
        public void BestSystem_ForTechnicalInfo(int width, int height, string rate, string expected)
        {
            // 59.94 maps to 720P59, with the rate cut down rather than rounded. 720x576 still maps
            // to 1080P25. A zero size or a rate that cannot be read falls back to AUTO.
            Assert.Equal(_systems.GetSystem(expected), GetBestSytem(new Valvatro.Api.Common.TechnicalInfo { Width = width, Height = height, VideoFramerate = rate }));
        }

        [Fact]
        public void ConfigurationFile_EnabledAndSetBack()
        {
            // With no file the feature is off, and "yes" does not turn it on. SetTVSystemBack then
            // applies ForceResolutionValue to the device.
            Assert.False(IsEnabled());
            WriteConfiguration("yes", 7);
            Assert.False(IsEnabled());
            WriteConfiguration("True", 7);
            Assert.True(IsEnabled());
            SetTVSystemBack();
            Assert.Equal(7, TestWorld.Device.TvSystem);
        }

        [Theory]
        [InlineData(false, "1080P23")]
        [InlineData(true, "AUTO")]
        public void PrepareDirectOutput_AppliesTheSystemOfTheMedia(bool verbose, string expectedSystem)
        {
            WriteConfiguration("true", 0);
            VerboseMode = verbose;
            var file = Path.Combine(_folder, "Movie.avi");
            // 1920x1080 at 24000/1001 frames per second is expected to select 1080P23.
            File.WriteAllBytes(file, Avi(1920, 1080, 24000, 1001));
            var mediaId = Guid.NewGuid();
            bool? canContinue = null;
            new GameObject("Runner").AddComponent<PlaybackTests.Runner>().StartCoroutine(PrepareDirectOutputForVideo(file, mediaId, k => canContinue = k));
            // Media info for a different media id must not release the wait, so canContinue is
            // still unset after a frame.
            MediaInfoObserver.Instance.Observe(file, Guid.NewGuid());
            EngineHost.RunFrame(0.1f);
            Assert.Null(canContinue);
            MediaInfoObserver.Instance.Observe(file, mediaId);
            if (verbose)
            {
                PlaybackTests.WaitFor(() => EngineHost.AllGameObjects().Any(k => k.GetComponent<Button>() != null));
                Assert.Contains(EngineHost.AllGameObjects(), k => k.GetComponent<Text>()?.text.Contains("1920x1080") == true);
                EngineHost.AllGameObjects().Select(k => k.GetComponent<Button>()).Last(b => b?.GetComponentInChildren<Text>().text.Contains("Cancel") == true).onClick.Invoke();
            }
            PlaybackTests.WaitFor(() => canContinue != null);
            Assert.Equal(!verbose, canContinue);
            Assert.Equal(_systems.GetSystem(expectedSystem), TestWorld.Device.TvSystem);
        }
    }
}
