/*
 * Android implementation of the path helper: finds removable drives under the device's mount roots
 * by storage id, mounts network folders through the firmware bridge with a guest-credential
 * fallback, and turns a database path into a forward-slash path on the mounted location.
 * GetContextualMediaPathCoroutine drives the whole flow and can loop through a retry popup until
 * the user stops retrying or the outcome needs no popup.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections;

using UnityEngine;

using Valvatro.Api.Common;

using Assets.Scripts.Business;
using Assets.Scripts.Components;
using Assets.Scripts.Helpers.BrowsingHelpers;

namespace Assets.Scripts.Helpers.PathHelpers
{
    public class AndroidPlayerPathHelper : AbstractPathHelper
    {
        public override string LookForRemovableDevice(string folderPath, Guid storageId)
        {
            try
            {
                // Detection des amovibles sur Android
                string[] devices;
                // Database paths use backslashes; each candidate becomes root + "/" + relative, so
                // "Films\HD" under "/storage/ABCD" is checked as "/storage/ABCD/Films/HD".
                folderPath = folderPath.Replace("\\", "/");
                var bridge = new ValvatroPluginFirmwareBridge();
                if (bridge.IsPlayerAmLogic())
                {
                    // The roots searched depend on the bridge's player checks: /tmp/mnt/storage/
                    // for one model, otherwise /storage/, plus /mnt/media_rw when the player is
                    // not 4K.
                    devices = Directory.GetDirectories("/tmp/mnt/storage/").ToArray();
                }
                else
                {
                    devices = Directory.GetDirectories("/storage/").ToArray();
                    if (!bridge.IsPlayer4K())
                        devices = devices.Concat(Directory.GetDirectories("/mnt/media_rw")).ToArray();
                }
                foreach (var path in devices)
                {
                    // Si le media correspond au type escompte
                    var mediaPath = path + "/" + folderPath;
                    // The first candidate whose storage id matches is returned; a missing root or
                    // any other exception makes the search give null, which callers report as
                    // DriveNotFound.
                    if (storageId == AbstractBrowsingHelper.Instance.GetStorageId(mediaPath, false))
                    {
                        return mediaPath;
                    }
                }
            }
            catch
            {
            }
            return null;
        }

        public override IEnumerator Mount(Folder folder, Action<MountResult> onResult, bool tryAlternative = true)
        {
            MountResult result = null;
            var firmwareBridge = new ValvatroPluginFirmwareBridge();
            // The bridge coroutine is stepped one frame at a time and its result captured in the
            // closure; result stays null if the bridge never calls back.
            var mountEnumerator = firmwareBridge.Mount(folder.Path, folder.Host, folder.UserName, folder.UserCryptedPassword, k => result = k);
            while (mountEnumerator.MoveNext())
                yield return null;
            // Without tryAlternative, or on success, the first result is returned, including a
            // null one; it is also returned when no alternative is tried.
            if (!tryAlternative || (result != null && result.MountErrorCode == MountErrorCode.Mounted))
            {
                onResult(result);
                yield break;
            }
            bool retried = false;
            // retried records whether the alternative attempt reported; if it did, onResult has
            // already run, otherwise the first result is passed on, so onResult runs once.
            var alternativeEnumerator = RetryMountWithAlternativeBasicCredentials<MountResult>(folder, k => { retried = true; onResult(k); });
            while (alternativeEnumerator.MoveNext())
                yield return null;
            if (!retried)
                onResult(result);
        }

        public override IEnumerator GetContextualMediaPathCoroutine(string databasePath, bool retryPopUp, Folder folder, Action<MountResult> action)
        {
            if (folder == null)
            {
                action?.Invoke(null);
                yield break;
            }
            bool redo;
            MountResult mountResult;
            do
            {
                redo = false;
                mountResult = null;
                // Each pass resolves the folder afresh; a true answer from the popup sets redo and
                // repeats the resolve.
                yield return GetContextualFolderPath(folder, result => mountResult = result);

                // Popups appear only when retryPopUp is set and a result came back; Mounted and
                // any unlisted code leave redo false and end the loop, as does a popup that could
                // not be created.
                if (retryPopUp && mountResult != null)
                {
                    switch (mountResult.MountErrorCode)
                    {
                        case MountErrorCode.DriveNotFound:
                            yield return ShowErrorPopUp("MountErrorPopup.DriveNotFound", new[] { folder.VolumeLabel }, k => { redo = k; });
                            break;
                        case MountErrorCode.Failed:
                        case MountErrorCode.BadCredentials:
                        case MountErrorCode.BadHostName:
                        case MountErrorCode.BadSharedFolder:
                            yield return ShowErrorPopUp("MountErrorPopup.Failed", new[] { folder.VolumeLabel }, k => { redo = k; });
                            break;
                    }
                }
            } while (redo);

            // A null result, as for a folder with neither storage id nor host, or a result without
            // a path is passed on unchanged.
            if (mountResult == null || mountResult.MountedPath == null)
            {
                action?.Invoke(mountResult);
                yield break;
            }

            if (databasePath.StartsWith("<"))
            {
                // Removable case: "<id>Films\a.mkv" splits into id and relative part, which is
                // appended to the found device path, so with "/storage/ABCD/" the result is
                // "/storage/ABCD/Films/a.mkv"; any other part count is reported as BadDatabasePath
                // with no path.
                string[] pathResult = databasePath.Split(new char[] { '<', '>' }, StringSplitOptions.RemoveEmptyEntries);
                if (pathResult.Length != 2)
                {
                    mountResult.MountedPath = null;
                    mountResult.MountErrorCode = MountErrorCode.BadDatabasePath;
                    action?.Invoke(mountResult);
                    yield break;
                }
                mountResult.MountedPath = string.Format("{0}{1}", mountResult.MountedPath, pathResult[1]);
                mountResult.MountedPath = mountResult.MountedPath.Replace("\\", "/");
                action?.Invoke(mountResult);
                yield break;
            }
            // Network case: each occurrence of the folder's Path is replaced by the mount point,
            // so "\\srv\share\Films\a.mkv" with folder "\\srv\share" mounted at "/mnt/share"
            // becomes "/mnt/share/Films/a.mkv" after the slash conversion.
            mountResult.MountedPath = databasePath.Replace(folder.Path, mountResult.MountedPath);
            mountResult.MountedPath = mountResult.MountedPath.Replace("\\", "/");
            action?.Invoke(mountResult);
        }


        protected override IEnumerator RetryMountWithAlternativeBasicCredentials<T>(Folder folder, Action<T> onCompleted)
        {
            // Only retried when the user name is empty or guest, and only on HDR players;
            // otherwise onCompleted is never called, and Mount returns the first result.
            if (folder.UserName != null && folder.UserName != "guest")
                yield break;
            var firmwareBridge = new ValvatroPluginFirmwareBridge();
            if (!firmwareBridge.IsPlayerHDR())
                yield break;

            MountResult result = null;
            // Swaps the user name: a null name is retried as "guest" and "guest" is retried with
            // none, keeping the stored password.
            var mountEnumerator = firmwareBridge.Mount(folder.Path, folder.Host, folder.UserName == null ? "guest" : null, folder.UserCryptedPassword, k => result = k);
            while (mountEnumerator.MoveNext())
                yield return null;
            // The double cast only succeeds when T is MountResult, which is how Mount calls it.
            onCompleted((T)(object)result);
        }
    }
}
