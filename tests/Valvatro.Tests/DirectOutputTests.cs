using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Text;
using Assets.Scripts.Components.MediaInfo;
using Assets.Scripts.Helpers.ScreenHelpers;
using UnityEngine;
using Valvatro.Api.Common;
using Xunit;

namespace Valvatro.Tests
{
    /// <summary>
    /// Direct output (issue 6, job 7): the TV system chosen for a video, and the configuration file.
    /// </summary>
    public class DirectOutputTests : IDisposable
    {
        private readonly string _folder;
        private readonly BestSystemLogicDirectOutputHelper _systems = new BestSystemLogicDirectOutputHelper();

        public DirectOutputTests()
        {
            _folder = TestWorld.Reset();
            DirectOutputHelper.ConfigurationPath = Path.Combine(_folder, "directOutputConfiguration.xml");
            DirectOutputHelper.VerboseMode = false;
        }

        public void Dispose()
        {
            DirectOutputHelper.VerboseMode = false;
            Directory.Delete(_folder, true);
        }

        /// <summary>
        /// A headers-only AVI (RIFF, avih, one DivX video stream header and format, a movi list).
        /// </summary>
        internal static byte[] Avi(int width, int height, int rate, int scale)
        {
            byte[] Chunk(string id, byte[] data) => Encoding.ASCII.GetBytes(id).Concat(BitConverter.GetBytes(data.Length)).Concat(data).Concat(new byte[data.Length % 2]).ToArray();
            byte[] List(string kind, params byte[][] items) => Chunk("LIST", Encoding.ASCII.GetBytes(kind).Concat(items.SelectMany(k => k)).ToArray());
            byte[] Ints(params int[] values) => values.SelectMany(BitConverter.GetBytes).ToArray();
            var avih = Ints(1000000 * scale / rate, 0, 0, 0x10, 1, 0, 1, 0, width, height, 0, 0, 0, 0);
            var strh = Encoding.ASCII.GetBytes("vidsDIVX").Concat(Ints(0, 0, 0, scale, rate, 0, 1, 0, -1, 0, 0, (height << 16) | width)).ToArray();
            var strf = Ints(40, width, height).Concat(BitConverter.GetBytes((short)1)).Concat(BitConverter.GetBytes((short)24))
                .Concat(Encoding.ASCII.GetBytes("DIVX")).Concat(Ints(width * height * 3, 0, 0, 0, 0)).ToArray();
            var body = Encoding.ASCII.GetBytes("AVI ").Concat(List("hdrl", Chunk("avih", avih), List("strl", Chunk("strh", strh), Chunk("strf", strf))))
                .Concat(List("movi", Chunk("00dc", new byte[64]))).ToArray();
            return Chunk("RIFF", body);
        }

        private void WriteConfiguration(string enabled, int value)
        {
            File.WriteAllText(DirectOutputHelper.ConfigurationPath,
                $"<DirectOutputConfiguration><ForceResolutionBasedOnLaunchedVideo>{enabled}</ForceResolutionBasedOnLaunchedVideo><ForceResolutionValue>{value}</ForceResolutionValue></DirectOutputConfiguration>");
        }

        [Theory]
        [InlineData(1920, 1080, "23.976", "1080P23")]
        [InlineData(3840, 2160, "24", "2160P24")]
        [InlineData(1280, 720, "59.94", "720P59")]
        [InlineData(720, 576, "25", "1080P25")]
        [InlineData(1920, 1080, "26", "AUTO")]
        [InlineData(0, 0, "24", "AUTO")]
        [InlineData(1920, 1080, "unknown", "AUTO")]
        public void BestSystem_ForTechnicalInfo(int width, int height, string rate, string expected)
        {
            var info = new TechnicalInfo { Width = width, Height = height, VideoFramerate = rate };
            Assert.Equal(_systems.GetSystem(expected), DirectOutputHelper.GetBestSytem(info));
        }

        // The configuration file: enabled flag, system set back, emergency fallback writing 0 back.
        [Fact]
        public void ConfigurationFile_EnabledSetBackAndFallback()
        {
            Assert.False(DirectOutputHelper.IsEnabled());
            WriteConfiguration("yes", 7);
            Assert.False(DirectOutputHelper.IsEnabled());
            WriteConfiguration("True", 7);
            Assert.True(DirectOutputHelper.IsEnabled());

            DirectOutputHelper.SetTVSystemBack();
            Assert.Equal(7, TestWorld.Device.TvSystem);

            DirectOutputHelper.SetTVSystemEmergencyFallback();
            Assert.Equal(0, TestWorld.Device.TvSystem);
            Assert.Contains("<ForceResolutionValue>0</ForceResolutionValue>", File.ReadAllText(DirectOutputHelper.ConfigurationPath));
        }

        // PrepareDirectOutputForVideo waits for that media's infos (read by MediaInfo) and applies the system;
        // in verbose mode the user may cancel instead.
        [Theory]
        [InlineData(false, true, "1080P23")]
        [InlineData(true, false, null)]
        public void PrepareDirectOutput_AppliesTheSystemOfTheMedia(bool verbose, bool expectedContinue, string expectedSystem)
        {
            WriteConfiguration("true", 0);
            DirectOutputHelper.VerboseMode = verbose;
            var file = Path.Combine(_folder, "Movie.avi");
            File.WriteAllBytes(file, Avi(1920, 1080, 24000, 1001));
            var mediaId = Guid.NewGuid();
            bool? canContinue = null;
            var runner = new GameObject("Runner").AddComponent<PlaybackTests.Runner>();
            runner.StartCoroutine(DirectOutputHelper.PrepareDirectOutputForVideo(file, mediaId, k => canContinue = k));

            MediaInfoObserver.Instance.Observe(file, Guid.NewGuid());
            EngineHost.RunFrame(0.1f);
            Assert.Null(canContinue);
            MediaInfoObserver.Instance.Observe(file, mediaId);
            if (verbose)
            {
                PlaybackTests.WaitFor(() => EngineHost.AllGameObjects().Any(k => k.GetComponent<UnityEngine.UI.Button>() != null));
                Assert.Contains(EngineHost.AllGameObjects(), k => k.GetComponent<UnityEngine.UI.Text>()?.text.Contains("1920x1080") == true);
                EngineHost.AllGameObjects().Select(k => k.GetComponent<UnityEngine.UI.Button>())
                    .Last(b => b != null && b.GetComponentInChildren<UnityEngine.UI.Text>().text.Contains("Cancel")).onClick.Invoke();
            }
            PlaybackTests.WaitFor(() => canContinue != null);

            Assert.Equal(expectedContinue, canContinue);
            Assert.Equal(expectedSystem == null ? 0 : _systems.GetSystem(expectedSystem), TestWorld.Device.TvSystem);
        }
    }
}
