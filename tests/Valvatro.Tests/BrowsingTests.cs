/*
 * Tests for the player browsing helper, the gathering of browsing errors and the firmware check,
 * run against the fake device in TestWorld. Some tests create real directories under fixed device
 * paths such as /storage, /mnt and /tmp, and overwrite real files. MakeDirectory and WriteFile
 * record what existed before, and Dispose restores it. Helper coroutines are run to their callback
 * by Run, which pumps engine frames. Notifications are read back from the game objects the
 * notificator creates.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Assets.Scripts.Business;
using Assets.Scripts.Components;
using Assets.Scripts.Controllers;
using Assets.Scripts.Framework;
using Assets.Scripts.Helpers.BrowsingHelpers;
using Assets.Scripts.Helpers.PathHelpers;
using Device;
using Servers;
using UnityEngine;
using UnityEngine.UI;
using Valvatro.Api.Common;
using Valvatro.Api.Common.Results;
using Xunit;

namespace Valvatro.Tests
{
    public class BrowsingTests : IDisposable
    {
        /// <summary>
        /// An eight-character random tag. It keeps directory names unique, and it marks the only
        /// directories that Dispose is allowed to delete recursively.
        /// </summary>
        private readonly string _id = "vt" + Guid.NewGuid().ToString("N")[..8];
        private readonly string _temp;
        /// <summary>
        /// Holds only directories that did not exist before this test made them.
        /// </summary>
        private readonly List<string> _madeDirectories = new List<string>();
        /// <summary>
        /// Maps each written path to its earlier content, or to null if the file did not exist.
        /// </summary>
        private readonly Dictionary<string, string> _replacedFiles = new Dictionary<string, string>();
        private readonly GameObject _root;
        private AndroidPlayerBrowsingHelper _helper;

        public BrowsingTests()
        {
            // Reset returns a fresh temporary directory, which Dispose deletes.
            _temp = TestWorld.Reset();
            LanguageLoader.LoadRessource();
            LanguageContext.Instance.Culture = CultureInfo.CreateSpecificCulture("en-US");
            // Gathered errors are kept outside this instance, so earlier tests could leave some
            // behind.
            BrowsingErrorMessage.ClearErrorMessages();
            _root = new GameObject("Root");
            _root.AddComponent<NotificatorComponent>();
            _root.AddComponent<AndroidPlayerPathHelper>();
        }

        public void Dispose()
        {
            // Restores every file this test wrote: new files are deleted and overwritten ones get
            // their old text back.
            foreach (var file in _replacedFiles)
            {
                if (file.Value == null)
                    File.Delete(file.Key);
                else
                    File.WriteAllText(file.Key, file.Value);
            }
            // Longer paths go first, so children are removed before their parents. Paths without
            // _id are deleted non-recursively, so a parent that still holds other entries throws
            // an IOException, which is swallowed and leaves it in place.
            foreach (var directory in _madeDirectories.OrderByDescending(k => k.Length))
            {
                try
                {
                    Directory.Delete(directory, directory.Contains(_id));
                }
                catch (IOException)
                {
                }
            }
            Directory.Delete(_temp, true);
        }

        /// <summary>
        /// The component is added on first use, so device settings a test makes before that point
        /// are already in place when it is added.
        /// </summary>
        private AndroidPlayerBrowsingHelper Helper => _helper ?? (_helper = _root.AddComponent<AndroidPlayerBrowsingHelper>());

        private string MakeDirectory(string path)
        {
            // Walks up from the path, recording each missing ancestor until one exists. For
            // example, /tmp/mnt/storage/vt1234abcd with only /tmp present records it,
            // /tmp/mnt/storage and /tmp/mnt.
            for (var parent = path; !Directory.Exists(parent); parent = Path.GetDirectoryName(parent))
                _madeDirectories.Add(parent);
            Directory.CreateDirectory(path);
            return path;
        }

        private void WriteFile(string path, string text)
        {
            MakeDirectory(Path.GetDirectoryName(path));
            // Only the first write records the original, so a second write does not replace the
            // saved content with test text.
            if (!_replacedFiles.ContainsKey(path))
                _replacedFiles[path] = File.Exists(path) ? File.ReadAllText(path) : null;
            File.WriteAllText(path, text);
        }

        /// <summary>
        /// Starts the coroutine with a callback that stores its result, then pumps 0.1 second
        /// frames for up to 30 seconds. Asserting done makes a callback that never fires fail the
        /// test instead of returning default.
        /// </summary>
        private T Run<T>(Func<Action<T>, IEnumerator> call)
        {
            T result = default;
            bool done = false;
            Helper.StartCoroutine(call(k => { result = k; done = true; }));
            var clock = Stopwatch.StartNew();
            while (!done && clock.Elapsed.TotalSeconds < 30)
            {
                EngineHost.RunFrame(0.1f);
                Thread.Sleep(1);
            }
            Assert.True(done);
            return result;
        }

        private static string[] Notifications(NotificationType type) => EngineHost.AllGameObjects().Where(k => k.name == "Notification " + type).Select(k => k.GetComponent<Text>().text).ToArray();

        private FoldersResult Folders(List<FolderInfo> path) => Run<FoldersResult>(k => Helper.GetFolders(path, k));

        private static List<FolderInfo> PathList(params FolderInfo[] folders) => folders.ToList();

        [Fact]
        public void RootEntriesAreThePlayersSharesThenTheLocalDrives()
        {
            // GetLocalDevices is passed as a method group that takes the callback and returns the
            // coroutine.
            var result = Run<FoldersResult>(Helper.GetLocalDevices);
            Assert.Equal(ErrorCode.Ok, result.ErrorCode);
            Assert.Equal(new[] { "Valvatro players", "Local drives" }, result.Folders.Select(k => k.Name));
            Assert.Equal(new[] { FolderInfoType.ValvatroShareDevice, FolderInfoType.LocalDevice }, result.Folders.Select(k => k.FolderInfoType));
        }

        [Theory]
        [InlineData(false, true, "/storage/")]
        [InlineData(false, false, "/mnt/media_rw/")]
        [InlineData(true, false, "/tmp/mnt/storage/")]
        public void LocalDrivesAreListedWithTheirLabelsAndFilesByExtension(bool amLogic, bool player4K, string root)
        {
            // The flags choose the drive root, as the rows show. AmLogic uses /tmp/mnt/storage/, a
            // 4K player uses /storage/, and any other device uses /mnt/media_rw/.
            TestWorld.Device.AmLogic = amLogic;
            TestWorld.Device.Player4K = player4K;
            var drive = MakeDirectory(root + _id);
            // Internal storage is created next to the drive and must not appear in the listing.
            var internalStorage = MakeDirectory("/storage/sdcard" + _id);
            // On AmLogic the label comes from the storage list file, matched by the folder name
            // _id. Other devices take it from UsbVolumes, keyed by the full path.
            if (amLogic)
                WriteFile("/tmp/run/storage_list.xml", "<storage_list><storages><storage><id>1</id><label>Disk " + _id + "</label><name>" + _id + "</name></storage></storages></storage_list>");
            else
                TestWorld.Device.UsbVolumes[drive] = "Disk " + _id;
            MakeDirectory(Path.Combine(drive, "Films"));
            // The hidden .thumbnails folder must be left out, so Films is the only folder listed.
            MakeDirectory(Path.Combine(drive, ".thumbnails"));
            // The extension match ignores case, so b.MKV is returned with a.mkv and c.txt is not.
            foreach (var file in new[] { "a.mkv", "b.MKV", "c.txt" })
                File.WriteAllText(Path.Combine(drive, file), "");
            var local = PathList(FolderInfo.Create("Local drives", "", FolderInfoType.LocalDevice));
            var drives = Folders(local).Folders;
            var entry = Assert.Single(drives, k => k.Path == drive);
            Assert.Equal("Disk " + _id, entry.ToString());
            Assert.DoesNotContain(drives, k => k.Path == internalStorage);
            // The browsing path lists the folders from the root down, so appending the drive
            // browses inside it.
            local.Add(entry);
            Assert.Equal(new[] { "Films" }, Folders(local).Folders.Select(k => k.Name));
            Assert.Equal(new[] { "a.mkv", "b.MKV" }, Run<FilesResult>(k => Helper.GetFiles(local, new[] { ".mkv" }, k)).FilesWithPath.Select(Path.GetFileName));
        }

        [Fact]
        public void SubnetScanReportsNothingBeforeItStartsThenPartialResultsEveryThreeSecondsThenOnceCompleted()
        {
            // Each server takes 2.5 seconds to scan, so the three take 7.5 seconds in all.
            TestWorld.Device.ScanSecondsPerServer = 2.5f;
            foreach (var name in new[] { "nas", "player2", "pc" })
                TestWorld.Device.SubnetServers.Add(new SubnetServer { Name = name, SharesPlayerFolders = name == "player2" });
            // Before a scan has started, GetDevices reports null rather than an empty array.
            Assert.Null(Run<FolderInfo[]>(Helper.GetDevices));
            Helper.StartScanIpAdress();
            Assert.Contains("Looking for servers on the network...", Notifications(NotificationType.Information));
            var counts = new List<int>();
            Helper.StartCoroutine(Helper.GetDevices(k => counts.Add(k.Length)));
            EngineHost.RunFrames(12);
            // Counts of 0 to 3 show one report for each server found, with the last report made
            // once the scan completes.
            Assert.Equal(new[] { 0, 1, 2, 3 }, counts);
            var servers = Run<FolderInfo[]>(Helper.GetDevices);
            Assert.Equal(new[] { "nas", "player2", "pc" }, servers.Select(k => k.Name));
            Assert.All(servers, k => Assert.Equal("WORKGROUP", k.Workgroup));
            // Only player2 shares player folders, so it is the only entry under the players root,
            // and it is typed as a server.
            var player = Assert.Single(Folders(PathList(FolderInfo.Create("Valvatro players", "", FolderInfoType.ValvatroShareDevice))).Folders);
            Assert.Equal(("player2", FolderInfoType.ServerDevice), (player.Name, player.FolderInfoType));
            Assert.True(Helper.IsPlayerSharedFolderAvailable("player2"));
            Assert.False(Helper.IsPlayerSharedFolderAvailable("nas"));
        }

        [Fact]
        public void ServerListsItsSharesThenTheMediaServerOwnFoldersOutsideCloudMode()
        {
            File.WriteAllText(Path.Combine(_temp, "library.json"), "{}");
            // HostName "nas" ties the media server's own folders to the nas server browsed below.
            // Port sends the helper's requests to the loopback server.
            var media = new MediaServer(Path.Combine(_temp, "library.json")) { HostName = "nas" };
            using var server = new LoopbackServer();
            media.Register(server);
            ValvatroBusiness.Instance.Configuration.Port = server.Port;
            var disk = MakeDirectory(Path.Combine(_temp, "disk1"));
            MakeDirectory(Path.Combine(disk, "Series"));
            media.OwnFolders.Add(disk);
            var films = MakeDirectory(Path.Combine(_temp, "nas", "films"));
            var actionFolder = MakeDirectory(Path.Combine(films, "Action"));
            File.WriteAllText(Path.Combine(actionFolder, "movie.mkv"), "");
            File.WriteAllText(Path.Combine(actionFolder, "notes.txt"), "");
            TestWorld.Device.NetworkShares.Add(new DevicePlugin.NetworkShare { Host = "nas", Name = "films", LocalFolder = films, UserName = "bob", CryptedPassword = "secret" });
            var nas = FolderInfo.Create("nas", "\\\\nas", FolderInfoType.ServerDevice);
            nas.Workgroup = "WORKGROUP";
            // A wrong password fails. Until a test succeeds, the share info carries no
            // credentials; after it, they are filled in.
            Assert.False(Run<bool>(k => Helper.TestCredential(nas, "bob", "wrong", k)));
            var share = "\\\\nas\\films";
            var folder = Helper.GetNetworkFolderInfo(share, FolderType.Network, nas);
            // Host and VolumeLabel both come from the server name.
            Assert.Equal(new[] { share, "nas", "nas", null, null }, new[] { folder.Path, folder.Host, folder.VolumeLabel, folder.UserName, folder.UserCryptedPassword });
            Assert.True(Run<bool>(k => Helper.TestCredential(nas, "bob", "secret", k)));
            folder = Helper.GetNetworkFolderInfo(share, FolderType.Network, nas);
            Assert.Equal(("bob", "secret"), (folder.UserName, folder.UserCryptedPassword));
            var folders = Folders(PathList(nas)).Folders;
            // Network shares come first, then the media server's own folders, which are browsed by
            // Smb.
            Assert.Equal(new[] { "films", "disk1" }, folders.Select(k => k.Name));
            Assert.Equal(BrowseStorageMethod.Smb, folders[1].BrowseStorageMethod);
            var sub = Folders(PathList(nas, folders[1]));
            Assert.Equal(ErrorCode.Ok, sub.ErrorCode);
            // An own folder lists its subfolders by local path, while share subfolders below come
            // back as UNC paths.
            Assert.Equal(new[] { Path.Combine(disk, "Series") }, sub.Folders.Select(k => k.Path));
            var path = PathList(nas, folders[0]);
            var action = Folders(path).Folders;
            Assert.Equal(new[] { share + "\\Action" }, action.Select(k => k.Path));
            path.Add(action[0]);
            // The extension is given here without a dot, and earlier with one; both forms match.
            Assert.Equal(new[] { share + "\\Action\\movie.mkv" }, Run<FilesResult>(k => Helper.GetFiles(path, new[] { "mkv" }, k)).FilesWithPath);
            // In cloud mode the media server's own folders are no longer listed, but shares stay
            // browsable. A path built before the switch still returns its files.
            ValvatroBusiness.Instance.IsValvatroCloud = true;
            Assert.Equal(new[] { "films" }, Folders(PathList(nas)).Folders.Select(k => k.Name));
            var music = MakeDirectory(Path.Combine(_temp, "nas", "music"));
            MakeDirectory(Path.Combine(music, "Jazz"));
            TestWorld.Device.NetworkShares.Add(new DevicePlugin.NetworkShare { Host = "nas", Name = "music", LocalFolder = music, UserName = "bob", CryptedPassword = "secret" });
            Assert.Equal(new[] { "\\\\nas\\music\\Jazz" }, Folders(PathList(nas, FolderInfo.Create("music", "\\\\nas\\music", FolderInfoType.SharedFolder))).Folders.Select(k => k.Path));
            Assert.Equal(new[] { share + "\\Action\\movie.mkv" }, Run<FilesResult>(k => Helper.GetFiles(path, new[] { "mkv" }, k)).FilesWithPath);
        }

        [Theory]
        [InlineData("/storage/usb1", "One")]
        [InlineData("/storage/usb1/Films/a.mkv", "One")]
        [InlineData("/storage/usb10", null)]
        [InlineData("/storage/usb2", "Deux")]
        public void VolumeLabelsAreMergedOnReloadAndFoundForPathsBelowAMount(string path, string label)
        {
            var volumes = TestWorld.Device.UsbVolumes;
            volumes["/storage/usb0"] = "";
            volumes["/storage/usb1"] = "One";
            volumes["/storage/usb2"] = "Two";
            // The helper is first created by this call, so the labels it returns are the ones set
            // above.
            Assert.Equal("Two", Helper.GetLabelIfAny("/storage/usb2"));
            volumes.Remove("/storage/usb1");
            volumes["/storage/usb2"] = "Deux";
            Helper.ReloadVolumeLabels();
            Assert.Equal(label, Helper.GetLabelIfAny(path));
        }

        [Fact]
        public void BrowsingErrorsAreGatheredOnceEachAndShownTogetherThenCleared()
        {
            // dynamic picks the overload for each runtime type: ints, a browsing exception,
            // numeric and non-numeric strings, and system exceptions. Seven inputs give six lines,
            // so two of them produce the same message, and it is shown once. "abc" gives code -1,
            // and the Win32 message loses its trailing line break.
            foreach (dynamic error in new object[] { 1, new BrowsingException(BrowsingError.OldFirmware), "0", 42, "abc", new Win32Exception(5, "Access denied\r\n"), new InvalidOperationException("boom") })
                BrowsingErrorMessage.PrepareErrorMessageIfNeeded(error);
            BrowsingErrorMessage.DisplayAllErrorMessages();
            // The second display must add no notification, so the first display also clears what
            // it showed.
            BrowsingErrorMessage.DisplayAllErrorMessages();
            var shown = Assert.Single(Notifications(NotificationType.Error)).Split(Environment.NewLine);
            Assert.Equal(new[] { "The player's firmware is too old, please update it", "The player's firmware could not be found", "Unknown browsing error (42)",
                "Unknown browsing error (-1)", "Access denied" }, shown.Take(5));
            // Only the start is compared, since the rest is the exception's text.
            Assert.StartsWith("Unknown browsing error (System.InvalidOperationException: boom", shown[5]);
        }

        [Theory]
        [InlineData("Renvetec 4K HDR", "", "The player's firmware could not be found")]
        [InlineData("Renvetec 4K HDR", "Android 9", "The player's firmware is too old, please update it")]
        [InlineData("Renvetec 4K HDR", "RENVETEC_OS 2.1", null)]
        [InlineData("VP-4K", "", null)]
        public void FirmwareCheckGathersItsError(string model, string displayName, string error)
        {
            // Rows: a model that needs a firmware name with none gives "not found", a foreign name
            // gives "too old", and a known name gives nothing. Another model is not checked.
            TestWorld.Device.ModelName = model;
            TestWorld.Device.DisplayName = displayName;
            // The check only gathers the error, and DisplayAllErrorMessages turns it into a
            // notification.
            new GameObject("RootController").AddComponent<RootController>().CheckFirmwareVersion();
            BrowsingErrorMessage.DisplayAllErrorMessages();
            Assert.Equal(error == null ? new string[0] : new[] { error }, Notifications(NotificationType.Error));
        }
    }
}
