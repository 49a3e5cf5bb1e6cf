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
    /// <summary>
    /// Issue 7: browsing drives and network shares through AndroidPlayerBrowsingHelper.
    /// </summary>
    public class BrowsingTests : IDisposable
    {
        private readonly string _id = "vt" + Guid.NewGuid().ToString("N").Substring(0, 8);
        private readonly string _temp;
        private readonly List<string> _madeDirectories = new List<string>();
        private readonly Dictionary<string, string> _replacedFiles = new Dictionary<string, string>();
        private readonly GameObject _root;
        private LoopbackServer _server;
        private AndroidPlayerBrowsingHelper _helper;

        public BrowsingTests()
        {
            _temp = TestWorld.Reset();
            LanguageLoader.LoadRessource();
            LanguageContext.Instance.Culture = CultureInfo.CreateSpecificCulture("en-US");
            BrowsingErrorMessage.ClearErrorMessages();
            _root = new GameObject("Root");
            _root.AddComponent<NotificatorComponent>();
            _root.AddComponent<AndroidPlayerPathHelper>();
        }

        public void Dispose()
        {
            if (_server != null)
                _server.Dispose();
            foreach (var file in _replacedFiles)
            {
                if (file.Value == null)
                    File.Delete(file.Key);
                else
                    File.WriteAllText(file.Key, file.Value);
            }
            // Unique folders go with their content, shared roots only when left empty.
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

        private AndroidPlayerBrowsingHelper Helper
        {
            get { return _helper ?? (_helper = _root.AddComponent<AndroidPlayerBrowsingHelper>()); }
        }

        private string MakeDirectory(string path)
        {
            for (var parent = path; Directory.Exists(parent) == false; parent = Path.GetDirectoryName(parent))
                _madeDirectories.Add(parent);
            Directory.CreateDirectory(path);
            return path;
        }

        private void WriteFile(string path, string text)
        {
            MakeDirectory(Path.GetDirectoryName(path));
            if (_replacedFiles.ContainsKey(path) == false)
                _replacedFiles[path] = File.Exists(path) ? File.ReadAllText(path) : null;
            File.WriteAllText(path, text);
        }

        private T Run<T>(Func<Action<T>, IEnumerator> call)
        {
            T result = default(T);
            bool done = false;
            Helper.StartCoroutine(call(k => { result = k; done = true; }));
            // Requests to the media server run on a thread: frames go on in real time meanwhile.
            var clock = Stopwatch.StartNew();
            while (done == false && clock.Elapsed.TotalSeconds < 30)
            {
                EngineHost.RunFrame(0.1f);
                Thread.Sleep(1);
            }
            Assert.True(done);
            return result;
        }

        private static string[] Notifications(NotificationType type)
        {
            return EngineHost.AllGameObjects().Where(k => k.name == "Notification " + type).Select(k => k.GetComponent<Text>().text).ToArray();
        }

        private static List<FolderInfo> PathList(params FolderInfo[] folders)
        {
            return folders.ToList();
        }

        private static FolderInfo Server(string name)
        {
            var server = FolderInfo.Create(name, "\\\\" + name, FolderInfoType.ServerDevice);
            server.Workgroup = "WORKGROUP";
            return server;
        }

        /// <summary>
        /// A share "films" of the host, for bob's account, holding Action/movie.mkv and notes.txt.
        /// </summary>
        private void AddShare(string host)
        {
            string films = MakeDirectory(Path.Combine(_temp, host, "films"));
            MakeDirectory(Path.Combine(films, "Action"));
            File.WriteAllText(Path.Combine(films, "Action", "movie.mkv"), "");
            File.WriteAllText(Path.Combine(films, "Action", "notes.txt"), "");
            TestWorld.Device.NetworkShares.Add(new DevicePlugin.NetworkShare { Host = host, Name = "films", LocalFolder = films, UserName = "bob", CryptedPassword = "secret" });
        }

        // Job 1
        [Fact]
        public void RootEntriesAreThePlayersSharesThenTheLocalDrives()
        {
            var result = Run<FoldersResult>(k => Helper.GetLocalDevices(k));

            Assert.Equal(ErrorCode.Ok, result.ErrorCode);
            Assert.Equal(new[] { "Valvatro players", "Local drives" }, result.Folders.Select(k => k.Name));
            Assert.Equal(new[] { FolderInfoType.ValvatroShareDevice, FolderInfoType.LocalDevice }, result.Folders.Select(k => k.FolderInfoType));
        }

        // Job 2
        [Theory]
        [InlineData(false, true, "/storage/")]
        [InlineData(false, false, "/mnt/media_rw/")]
        [InlineData(true, false, "/tmp/mnt/storage/")]
        public void LocalDrivesAreListedWithTheirLabelsAndFilesByExtension(bool amLogic, bool player4K, string root)
        {
            TestWorld.Device.AmLogic = amLogic;
            TestWorld.Device.Player4K = player4K;
            string drive = MakeDirectory(root + _id);
            string internalStorage = MakeDirectory("/storage/sdcard" + _id);
            if (amLogic)
                WriteFile("/tmp/run/storage_list.xml", "<storage_list><storages><storage><id>1</id><label>Disk " + _id + "</label><name>" + _id + "</name></storage></storages></storage_list>");
            else
                TestWorld.Device.UsbVolumes[drive] = "Disk " + _id;
            MakeDirectory(Path.Combine(drive, "Films"));
            MakeDirectory(Path.Combine(drive, ".thumbnails"));
            foreach (var file in new[] { "a.mkv", "b.MKV", "c.txt" })
                File.WriteAllText(Path.Combine(drive, file), "");

            var local = PathList(FolderInfo.Create("Local drives", "", FolderInfoType.LocalDevice));
            var drives = Run<FoldersResult>(k => Helper.GetFolders(local, k)).Folders;
            var entry = Assert.Single(drives, k => k.Path == drive);
            Assert.Equal("Disk " + _id, entry.ToString());
            Assert.DoesNotContain(drives, k => k.Path == internalStorage);

            local.Add(entry);
            var folders = Run<FoldersResult>(k => Helper.GetFolders(local, k)).Folders;
            Assert.Equal(new[] { "Films" }, folders.Select(k => k.Name));
            var files = Run<FilesResult>(k => Helper.GetFiles(local, new[] { ".mkv" }, k));
            Assert.Equal(new[] { "a.mkv", "b.MKV" }, files.FilesWithPath.Select(Path.GetFileName));
        }

        // Job 3: the subnet scan
        [Fact]
        public void SubnetScanReportsNothingBeforeItStartsThenPartialResultsEveryThreeSecondsThenOnceCompleted()
        {
            TestWorld.Device.ScanSecondsPerServer = 2.5f;
            foreach (var name in new[] { "nas", "player2", "pc" })
                TestWorld.Device.SubnetServers.Add(new SubnetServer { Name = name });

            Assert.Null(Run<FolderInfo[]>(k => Helper.GetDevices(k)));

            Helper.StartScanIpAdress();
            Assert.Contains("Looking for servers on the network...", Notifications(NotificationType.Information));
            var counts = new List<int>();
            Helper.StartCoroutine(Helper.GetDevices(k => counts.Add(k.Length)));
            EngineHost.RunFrames(12);
            Assert.Equal(new[] { 0, 1, 2, 3 }, counts);

            var servers = Run<FolderInfo[]>(k => Helper.GetDevices(k));
            Assert.Equal(new[] { "nas", "player2", "pc" }, servers.Select(k => k.Name));
            Assert.All(servers, k => Assert.Equal("WORKGROUP", k.Workgroup));
        }

        // Job 3 and 4: credentials, and the network folder built from them
        [Theory]
        [InlineData("bob", "secret", true)]
        [InlineData("bob", "wrong", false)]
        public void CredentialsAreKeptOnlyWhenTheServerListsShares(string user, string password, bool valid)
        {
            AddShare("nas");
            var nas = Server("nas");

            Assert.Equal(valid, Run<bool>(k => Helper.TestCredential(nas, user, password, k)));

            var folder = Helper.GetNetworkFolderInfo("\\\\nas\\films", FolderType.Network, nas);
            Assert.Equal(new[] { "\\\\nas\\films", "nas", "nas" }, new[] { folder.Path, folder.Host, folder.VolumeLabel });
            Assert.Equal(valid ? user : null, folder.UserName);
            Assert.Equal(valid ? password : null, folder.UserCryptedPassword);
        }

        // Job 3: a share browsed through its mount
        [Fact]
        public void ShareFoldersAndFilesAreReadThroughTheMountAndNamedBackOnTheShare()
        {
            AddShare("nas");
            var nas = Server("nas");
            Run<bool>(k => Helper.TestCredential(nas, "bob", "secret", k));
            var path = PathList(nas, FolderInfo.Create("films", "\\\\nas\\films", FolderInfoType.SharedFolder));

            var folders = Run<FoldersResult>(k => Helper.GetFolders(path, k)).Folders;
            Assert.Equal(new[] { "\\\\nas\\films\\Action" }, folders.Select(k => k.Path));

            path.Add(folders[0]);
            var files = Run<FilesResult>(k => Helper.GetFiles(path, new[] { "mkv" }, k));
            Assert.Equal(new[] { "\\\\nas\\films\\Action\\movie.mkv" }, files.FilesWithPath);
        }

        // Job 3: a server's shares, the media server's own folders, and an SMB path through it
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void ServerListsItsSharesThenTheMediaServerOwnFoldersOutsideCloudMode(bool cloud)
        {
            File.WriteAllText(Path.Combine(_temp, "library.json"), "{}");
            var media = new MediaServer(Path.Combine(_temp, "library.json")) { HostName = "nas" };
            _server = new LoopbackServer();
            media.Register(_server);
            ValvatroBusiness.Instance.Configuration.Port = _server.Port;
            ValvatroBusiness.Instance.IsValvatroCloud = cloud;
            string disk = MakeDirectory(Path.Combine(_temp, "disk1"));
            MakeDirectory(Path.Combine(disk, "Series"));
            media.OwnFolders.Add(disk);
            AddShare("nas");
            var nas = Server("nas");
            Run<bool>(k => Helper.TestCredential(nas, "bob", "secret", k));

            var folders = Run<FoldersResult>(k => Helper.GetFolders(PathList(nas), k)).Folders;

            var expected = cloud ? new[] { "films" } : new[] { "films", "disk1" };
            Assert.Equal(expected, folders.Select(k => k.Name));
            if (cloud)
                return;
            Assert.Equal(BrowseStorageMethod.Smb, folders[1].BrowseStorageMethod);
            var sub = Run<FoldersResult>(k => Helper.GetFolders(PathList(nas, folders[1]), k));
            Assert.Equal(ErrorCode.Ok, sub.ErrorCode);
            Assert.Equal(new[] { Path.Combine(disk, "Series") }, sub.Folders.Select(k => k.Path));
        }

        // Job 3 and 4: the players that share folders
        [Fact]
        public void PlayersSharingFoldersAreListedAfterAScan()
        {
            TestWorld.Device.SubnetServers.Add(new SubnetServer { Name = "nas" });
            TestWorld.Device.SubnetServers.Add(new SubnetServer { Name = "bedroom", SharesPlayerFolders = true });

            var result = Run<FoldersResult>(k => Helper.GetFolders(PathList(FolderInfo.Create("Valvatro players", "", FolderInfoType.ValvatroShareDevice)), k));

            var player = Assert.Single(result.Folders);
            Assert.Equal(new object[] { "bedroom", FolderInfoType.ServerDevice }, new object[] { player.Name, player.FolderInfoType });
            Assert.True(Helper.IsPlayerSharedFolderAvailable("bedroom"));
            Assert.False(Helper.IsPlayerSharedFolderAvailable("nas"));
        }

        // Job 4
        [Theory]
        [InlineData("/storage/usb1", "One")]
        [InlineData("/storage/usb1/Films/a.mkv", "One")]
        [InlineData("/storage/usb10", null)]
        [InlineData("/storage/usb2", "Deux")]
        [InlineData("/storage/usb3", "Trois")]
        public void VolumeLabelsAreMergedOnReloadAndFoundForPathsBelowAMount(string path, string label)
        {
            TestWorld.Device.UsbVolumes["/storage/usb1"] = "One";
            TestWorld.Device.UsbVolumes["/storage/usb2"] = "Two";
            Assert.Equal("Two", Helper.GetLabelIfAny("/storage/usb2"));

            TestWorld.Device.UsbVolumes.Remove("/storage/usb1");
            TestWorld.Device.UsbVolumes["/storage/usb2"] = "Deux";
            TestWorld.Device.UsbVolumes["/storage/usb3"] = "Trois";
            Helper.ReloadVolumeLabels();

            Assert.Equal(label, Helper.GetLabelIfAny(path));
        }

        // Job 5
        [Fact]
        public void BrowsingErrorsAreGatheredOnceEachAndShownTogetherThenCleared()
        {
            BrowsingErrorMessage.PrepareErrorMessageIfNeeded(1);
            BrowsingErrorMessage.PrepareErrorMessageIfNeeded(new BrowsingException(BrowsingError.OldFirmware));
            BrowsingErrorMessage.PrepareErrorMessageIfNeeded("0");
            BrowsingErrorMessage.PrepareErrorMessageIfNeeded(42);
            BrowsingErrorMessage.PrepareErrorMessageIfNeeded("abc");
            BrowsingErrorMessage.PrepareErrorMessageIfNeeded(new Win32Exception(5, "Access denied\r\n"));
            BrowsingErrorMessage.PrepareErrorMessageIfNeeded(new InvalidOperationException("boom"));

            BrowsingErrorMessage.DisplayAllErrorMessages();
            BrowsingErrorMessage.DisplayAllErrorMessages();

            var shown = Assert.Single(Notifications(NotificationType.Error)).Split(new[] { Environment.NewLine }, StringSplitOptions.None);
            Assert.Equal(new[]
            {
                "The player's firmware is too old, please update it",
                "The player's firmware could not be found",
                "Unknown browsing error (42)",
                "Unknown browsing error (-1)",
                "Access denied",
            }, shown.Take(5));
            Assert.StartsWith("Unknown browsing error (System.InvalidOperationException: boom", shown[5]);
        }

        [Theory]
        [InlineData("Renvetec 4K HDR", "", "The player's firmware could not be found")]
        [InlineData("Renvetec 4K HDR", "Android 9", "The player's firmware is too old, please update it")]
        [InlineData("Renvetec 4K HDR", "RENVETEC_OS 2.1", null)]
        [InlineData("VP-4K", "", null)]
        public void FirmwareCheckGathersItsError(string model, string displayName, string error)
        {
            TestWorld.Device.ModelName = model;
            TestWorld.Device.DisplayName = displayName;
            var rootController = new GameObject("RootController").AddComponent<RootController>();

            rootController.CheckFirmwareVersion();
            BrowsingErrorMessage.DisplayAllErrorMessages();

            Assert.Equal(error == null ? new string[0] : new[] { error }, Notifications(NotificationType.Error));
        }
    }
}
