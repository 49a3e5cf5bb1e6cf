/*
 * Checks core helpers and components inside the in-process engine host: gzip decompression, the
 * synopsis year and duration fields, the folder share popups, path prefix handling, screen
 * scaling, and configuration that persists through a loopback media server. Every test begins with
 * TestWorld.Reset, which also returns a data folder that the file-based tests delete at the end.
 * Private component fields are filled by reflection through Wire. Run drives coroutines to
 * completion by advancing the engine in 0.1 second frames.
 */
using System;
using System.Collections;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Text;
using Assets.Scripts.Business;
using Assets.Scripts.Components.FolderMobile;
using Assets.Scripts.Components.Subtitles;
using Assets.Scripts.Components.Synopsis;
using Assets.Scripts.Helpers.PathHelpers;
using Assets.Scripts.Helpers.ScreenHelpers;
using Servers;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Valvatro.Api.Common;
using Valvatro.Api.Common.Results;
using Xunit;

namespace Valvatro.Tests
{
    public class CoreTests
    {
        /// <summary>
        /// Empty MonoBehaviour that only owns the coroutines started by Run, because StartCoroutine
        /// needs a component instance.
        /// </summary>
        private class Host : MonoBehaviour
        {
        }

        /// <summary>
        /// Looks the field up on the runtime type of target, public or not. An unknown name makes
        /// GetField return null, so the SetValue call then throws instead of silently doing
        /// nothing.
        /// </summary>
        private static void Wire(object target, string field, object value) => target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);

        /// <summary>
        /// Runs a coroutine to its end on a new Host object. It pumps 0.1 second frames, sleeping 1
        /// ms between them, until the completion flag is set or 20 seconds of real time pass. The
        /// final assertion turns a timeout into a test failure.
        /// </summary>
        private static void Run(IEnumerator routine)
        {
            bool done = false;
            // Then wraps the routine, so the flag is set only after the whole nested enumerator
            // has been stepped through.
            new GameObject("Host").AddComponent<Host>().StartCoroutine(Then(routine, () => done = true));
            var clock = System.Diagnostics.Stopwatch.StartNew();
            // The limit is wall-clock time, not a frame count, so a slower machine gets fewer
            // frames before the cutoff.
            while (!done && clock.Elapsed.TotalSeconds < 20)
            {
                EngineHost.RunFrame(0.1f);
                System.Threading.Thread.Sleep(1);
            }
            Assert.True(done);
        }

        /// <summary>
        /// Yielding the inner enumerator lets the engine run it as a nested coroutine, so next runs
        /// only after routine has finished.
        /// </summary>
        private static IEnumerator Then(IEnumerator routine, Action next)
        {
            yield return routine;
            next();
        }

        [Fact]
        public void Decompress_GivesBackTheGzipPayload_AndCorruptInputThrows()
        {
            TestWorld.Reset();
            // One cue is 39 characters, so 400 repetitions give 15,600 bytes of highly repetitive
            // UTF-8 text.
            byte[] original = Encoding.UTF8.GetBytes(string.Concat(Enumerable.Repeat("1\n00:00:01,000 --> 00:00:02,000\nHello\n\n", 400)));
            var packed = new MemoryStream();
            // leaveOpen is true so packed is still usable after the GZipStream is disposed.
            // Disposing is what flushes the last block and the trailer, so ToArray has to come
            // after the using block.
            using (var gzip = new GZipStream(packed, CompressionLevel.Optimal, true))
            {
                gzip.Write(original, 0, original.Length);
            }

            // The bytes returned must equal the original payload exactly, byte for byte.
            Assert.Equal(original, Decompresseur.Decompress(packed.ToArray()));
            // A short, truncated array must make Decompress throw, and any exception type is
            // accepted.
            Assert.ThrowsAny<Exception>(() => Decompresseur.Decompress(new byte[] { 0x1f, 0x8b, 8, 0, 1, 2, 3, 4, 5, 6, 7, 8, 9 }));
        }

        [Fact]
        public void SynopsisFields_ShowDurationYearAndTheSeparatorOnlyWithBoth()
        {
            TestWorld.Reset();
            var yearText = new GameObject("Year").AddComponent<Text>();
            var year = yearText.gameObject.AddComponent<ReleaseYearComponent>();
            // Each field component is linked to its Text through the private _value field, because
            // these objects are built by hand rather than from a prefab.
            Wire(year, "_value", yearText);
            var durationText = new GameObject("Duration").AddComponent<Text>();
            var duration = durationText.gameObject.AddComponent<DurationComponent>();
            Wire(duration, "_value", durationText);
            var separator = new GameObject("Separator");
            var both = new GameObject("YearAndDuration").AddComponent<ReleaseYearAndDurationComponent>();
            Wire(both, "_releaseYear", year);
            Wire(both, "_duration", duration);
            Wire(both, "_separator", separator);

            // 93784 seconds is 26 h 3 min 4 s, and it is expected as "26:03". That shows hours and
            // minutes, drops the seconds and does not wrap the hours at 24. The 1998-05-01 ticks
            // only yield the year.
            both.SetValues(new DateTime(1998, 5, 1).Ticks, 93784);
            Assert.Equal("26:03", durationText.text);
            Assert.Equal("1998", yearText.text);
            // The separator is active only while both a year and a duration are present.
            Assert.True(separator.activeSelf);

            // A null duration must clear the duration text and hide the separator.
            both.SetValues(new DateTime(2004, 1, 1).Ticks, null);
            Assert.True(string.IsNullOrEmpty(durationText.text));
            Assert.False(separator.activeSelf);
            // SetValue(null) called directly on the year field clears its text as well.
            year.SetValue(null);
            Assert.True(string.IsNullOrEmpty(yearText.text));
        }

        /// <summary>
        /// On a 1920x1080 screen the popup is held at 500x350. On a 400x300 screen it takes 85
        /// percent of each side, 0.85 × 400 = 340 and 0.85 × 300 = 255. With IsFromGtk set, the
        /// external choice becomes ExternalFromGtk.
        /// </summary>
        [Theory]
        [InlineData(1920, 1080, 500f, 350f, false, false, FolderShareType.LocalStorage)]
        [InlineData(400, 300, 340f, 255f, true, false, FolderShareType.External)]
        [InlineData(1920, 1080, 500f, 350f, true, true, FolderShareType.ExternalFromGtk)]
        public void FolderSharePopup_IsCappedAndSmallScreensGet85Percent_ChoiceReachesOnConfirm_ThenThePopupIsDestroyed(int width, int height,
            float expectedWidth, float expectedHeight, bool external, bool fromGtk, FolderShareType expected)
        {
            TestWorld.Reset();
            // The simulated screen size and 160 DPI are set before the first frame, when the popup
            // sizes itself.
            Screen.SetHostScreen(width, height, 160f);
            var popup = new GameObject("Popup").AddComponent<PopupFolderInternalOrNetwork>();
            // The popup is created bare, so its rect transform and its confirm event are assigned
            // by hand.
            popup.popupRectTransform = (RectTransform)popup.transform;
            popup.OnConfirm = new UnityEvent();
            popup.IsFromGtk = fromGtk;
            FolderShareType? seen = null;
            // The listener reads FolderShareType at the moment OnConfirm fires, while the popup
            // still exists.
            popup.OnConfirm.AddListener(() => seen = popup.FolderShareType);
            EngineHost.RunFrame(0.1f);
            Assert.Equal(new Vector2(expectedWidth, expectedHeight), popup.popupRectTransform.sizeDelta);

            (external ? (Action)popup.OnExternalPress : popup.OnInternalPress)();
            // This second frame lets the engine carry out the destroy that the button press
            // requested.
            EngineHost.RunFrame(0.1f);

            Assert.Equal(expected, seen);
            // popup == null goes through the engine's overloaded equality, which is true for a
            // destroyed object even though the C# reference is still held.
            Assert.True(popup == null);
        }

        [Fact]
        public void OsxShareWizardPopup_ConfirmRaisesOnConfirmAndCloses_BackCloses()
        {
            TestWorld.Reset();
            var confirmed = new GameObject("Wizard").AddComponent<OutlinedOSXShareFolderWizzardPopupComponent>();
            int confirmations = 0;
            confirmed.OnConfirm += () => confirmations++;
            // The second wizard adds 10 per confirm, so any confirm it raised would push the total
            // to 11 or more.
            var back = new GameObject("Wizard").AddComponent<OutlinedOSXShareFolderWizzardPopupComponent>();
            back.OnConfirm += () => confirmations += 10;

            confirmed.OnValidatePress();
            back.OnBack();
            EngineHost.RunFrame(0.1f);

            // A total of exactly 1 shows that validate raised OnConfirm once and Back raised
            // nothing. Both wizards are destroyed after a single frame.
            Assert.Equal(1, confirmations);
            Assert.True(confirmed == null);
            Assert.True(back == null);
        }

        /// <summary>
        /// Each platform's removable-media mount root is removed together with its volume folder,
        /// and a drive letter is removed too. The rest is returned in backslash form, while a UNC
        /// share path is returned unchanged.
        /// </summary>
        [Theory]
        [InlineData("/mnt/media_rw/ABCD/Movies/a.mkv", "Movies\\a.mkv")]
        [InlineData("/Volumes/Disk/Movies/a.mkv", "Movies\\a.mkv")]
        [InlineData("/tmp/mnt/storage/usb1/Movies/a.mkv", "Movies\\a.mkv")]
        [InlineData("E:\\Movies\\a.mkv", "Movies\\a.mkv")]
        [InlineData("\\\\nas\\share\\a.mkv", "\\\\nas\\share\\a.mkv")]
        public void ConvertAmoviblePathToDatabasePath_StripsEachPlatformsMountPrefix(string path, string expected)
        {
            Assert.Equal(expected, AbstractPathHelper.ConvertAmoviblePathToDatabasePath(path));
        }

        [Fact]
        public void PathPrefixesFakePathsHiddenFoldersAndMountResults()
        {
            string dataPath = TestWorld.Reset();
            var storageId = Guid.NewGuid();
            // A folder with a StorageId gets its id in angle brackets as its prefix. A folder
            // without one uses its own path as the prefix.
            Assert.Equal("<" + storageId + ">", AbstractPathHelper.CalcPrefix(new Folder { StorageId = storageId, Path = "/x" }));
            Assert.Equal("\\\\nas\\share", AbstractPathHelper.CalcPrefix(new Folder { Path = "\\\\nas\\share" }));
            // GetFakePath removes a leading bracketed tag. A string that is only a tag is returned
            // unchanged, and null gives null.
            Assert.Equal("Movies\\a.mkv", AbstractPathHelper.GetFakePath("<" + storageId + ">Movies\\a.mkv"));
            Assert.Equal("<only-a-tag>", AbstractPathHelper.GetFakePath("<only-a-tag>"));
            Assert.Null(AbstractPathHelper.GetFakePath(null));

            var pathHelper = new GameObject("Paths").AddComponent<AndroidPlayerPathHelper>();
            Directory.CreateDirectory(Path.Combine(dataPath, ".hidden"));
            Directory.CreateDirectory(Path.Combine(dataPath, "visible"));
            // A directory whose name starts with a dot counts as hidden.
            Assert.True(pathHelper.IsDirectoryHidden(Path.Combine(dataPath, ".hidden")));
            Assert.False(pathHelper.IsDirectoryHidden(Path.Combine(dataPath, "visible")));

            int releases = 0;
            // OnDispose counts how often the mount release runs.
            var source = new MountResult { MountErrorCode = MountErrorCode.Mounted, MountedPath = "/mnt/share", OnDispose = () => releases++ };
            var copy = new MountResult();
            copy.CopyFrom(source);
            source.Dispose();
            copy.Dispose();
            Assert.Equal(MountErrorCode.Mounted, copy.MountErrorCode);
            Assert.Equal("/mnt/share", copy.MountedPath);
            // Across source and copy, the release callback ran exactly once, even though both were
            // disposed. The copied code and path survive the disposal of the source.
            Assert.Equal(1, releases);
            // Copying from null sets the error code to Failed but keeps the previous MountedPath.
            copy.CopyFrom(null);
            Assert.Equal(MountErrorCode.Failed, copy.MountErrorCode);
            Assert.Equal("/mnt/share", copy.MountedPath);
            Directory.Delete(dataPath, true);
        }

        [Fact]
        public void ScreenSizes_ScaleFromTheReference_AndDpiComesFromTheMeasuredDevice()
        {
            TestWorld.Reset();
            Screen.SetHostScreen(1280, 720, 160f);
            // Sizes are scaled from a 1920x1080 reference. On 1280x720, 100 gives 66.667 and 200
            // gives 133.333, checked to 3 decimal places.
            var size = ScreenHelper.AjustWidthHeightToCurrentScreenSize(100, 200);
            Assert.Equal(100f * 1280 / 1920, size.x, 3);
            Assert.Equal(200f * 720 / 1080, size.y, 3);

            Screen.SetHostScreen(1920, 1080, 160f);
            ScreenHelper.ScreenDpi = 240;
            // With no current device set, the result is the stored ScreenDpi of 240, not the
            // host's 160.
            ScreenHelper.CurrentDevice = null;
            Assert.Equal(240f, ScreenHelper.GetDpiFromResolutionAndScreenDiag(), 2);
        }

        [Fact]
        public void Configuration_IsSavedAndReloaded_SettingsReachTheMediaServer()
        {
            string dataPath = TestWorld.Reset();
            string library = Path.Combine(dataPath, "library.json");
            // A minimal library with empty Menus and Media lists is enough for the media server to
            // start.
            File.WriteAllText(library, "{ \"Menus\": [], \"Media\": [] }");
            using (var server = new LoopbackServer())
            {
                var media = new MediaServer(library);
                media.Register(server);
                ValvatroBusiness.Instance.Configuration.Port = server.Port;
                ValvatroBusiness.Instance.Configuration.LastCultureUsed = "fr-FR";
                // Saving and then resetting forces the configuration to be reloaded from disk.
                ValvatroBusiness.Instance.SaveConfiguration();
                ValvatroBusiness.Reset();
                Assert.Equal("fr-FR", ValvatroBusiness.Instance.Configuration.LastCultureUsed);
                // Both the content language and the interface language are derived from the saved
                // culture.
                Assert.Equal(("fr-FR", "fr-FR"), (ValvatroBusiness.Instance.Settings.Language, ValvatroBusiness.Instance.Settings.InterfaceLanguage));

                // The newline has to survive a round trip. The server stores it JSON-escaped, and
                // after another reset it comes back as a real newline.
                ValvatroBusiness.Instance.Settings.ArticlesFilters = "The\nLes";
                ErrorCodeResult result = null;
                Run(ValvatroClient.SaveSettings(r => result = r));
                Assert.Equal(ErrorCode.NoError, result.ErrorCode);
                Assert.Contains("The\\nLes", media.Settings);
                ValvatroBusiness.Reset();
                Assert.Equal("The\nLes", ValvatroBusiness.Instance.Settings.ArticlesFilters);

                server.Dispose();
                // result is preset to a non-null value. A null afterwards therefore shows that the
                // callback ran and received null once the server was gone.
                result = new ErrorCodeResult();
                Run(ValvatroClient.SaveSettings(r => result = r));
                Assert.Null(result);
            }
            // The data folder from TestWorld.Reset is removed so later tests start without these
            // files.
            Directory.Delete(dataPath, true);
        }
    }
}
