/*
 * Maps paths stored in the database to folders from the settings and to paths usable on the
 * current device, leaving the device-specific steps (finding removable drives, mounting network
 * folders, retrying credentials) to subclasses. A database path is either "<storageId>relative"
 * for a removable folder, as CalcPrefix builds it, or a UNC path under a folder's Path.
 * GetFolderFromDatabasePath finds the folder, GetContextualFolderPath locates or mounts it, and a
 * subclass's GetContextualMediaPathCoroutine joins that location with the relative part. Mount
 * outcomes travel through callbacks as MountResult objects, which the two Mount adapters dispose
 * once their callback returns.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;

using Valvatro.Api.Common;

using Assets.Scripts.Business;
using Assets.Scripts.Components;
using Assets.Scripts.Components.Popups;
using Assets.Scripts.Helpers.AnalyseHelpers;
using Assets.Scripts.Models.Popups;
using Assets.Scripts.API;

namespace Assets.Scripts.Helpers.PathHelpers
{
    public abstract class AbstractPathHelper : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake, so with several instances the one that woke last is the one returned here.
        /// </summary>
        public static AbstractPathHelper Instance { get; private set; }

        private void Awake()
        {
            Instance = this;
        }

		/// <returns>Le dossier selected dans les préférences</returns>
        public Folder GetFolderFromDatabasePath(string databasePath)
        {
            // A path starting with '<' is matched by storage id, one starting with two backslashes
            // by prefix against each folder's Path, and any other path gives null.
            if (databasePath == null)
                return null;
            if (databasePath.StartsWith("<")) // Si la path contient le storageId
            {
                // Si le storageId est dans databasePath
                string [] pathResult = databasePath.Split(new char[] { '<', '>' }, StringSplitOptions.RemoveEmptyEntries);
                // Splitting "<id>Films\a.mkv" on '<' and '>' gives ["id", "Films\a.mkv"], and only
                // the first part is compared with each StorageId in the string form CalcPrefix
                // writes; "<>" leaves no part, and that exception, like any other here, yields
                // null.
                try {
                    foreach (var folder in ValvatroBusiness.Instance.Settings.Folders) {
                        if (folder.StorageId.ToString() == pathResult[0]) {
                            return folder;
                        }
                    }
                }
                catch (Exception)
                {
                    return null;
                }

                return null;
            }
            // The first folder in Settings.Folders that contains the path wins, so their order
            // decides between nested folders.
            if (databasePath.StartsWith("\\\\"))
            {
                foreach (var folder in ValvatroBusiness.Instance.Settings.Folders)
                {
					// Si la path contient le path du dossier de selection
                    if (IsFileBelowDirectory(databasePath, folder.Path, "\\"))
                    {
                        return folder;
                    }
                }
            }
            return null;
        }

        private static bool IsFileBelowDirectory(string filePath, string directoryPath, string separator)
        {
            // The separator is appended only when missing, so "\\srv\share" becomes "\\srv\share\"
            // and a file under "\\srv\shared" is not taken as below it; the comparison is
            // case-sensitive.
            string directoryPathWithSeparator = string.Format("{0}{1}", directoryPath, directoryPath.EndsWith(separator) ? "" : separator);
            return (filePath.StartsWith(directoryPathWithSeparator));
        }

        public IEnumerator GetContextualFolderPath(Folder folder, Action<MountResult> onCompleted)
        {
            // A null folder reports null to the callback rather than an error code.
            if (folder == null)
            {
                onCompleted?.Invoke(null);
                yield break;
            }

			// Si la selection se fait sur un dossier amovible
            if (folder.StorageId != Guid.Empty)
            {
                // No mount is done for a removable folder: the device search either finds the path
                // (Mounted) or returns null, reported as DriveNotFound.
                string path = LookForRemovableDevice(folder.Path, folder.StorageId);
                onCompleted?.Invoke(new MountResult
                {
                    MountedPath = path,
                    MountErrorCode = path == null ? MountErrorCode.DriveNotFound : MountErrorCode.Mounted,
                });
            }
			// Si la selection se fait sur un dossier en montage automatique (SMB, NFS)
            else if (folder.Host != null)
            {
                // On monte le dossier sélectionné
                var mountEnumerator = Mount(folder, onCompleted, true);
                // The Mount coroutine is stepped by hand, one step per frame, and reports straight
                // to onCompleted; a folder with neither storage id nor host gets a null result.
                while (mountEnumerator.MoveNext())
                    yield return null;
            }
            else
                onCompleted?.Invoke(null);
        }

        public IEnumerator GetContextualMediaPathCoroutine(string databasePath, bool retryPopUp, Action<MountResult> action)
        {
            // The folder is null when the path matches no configured folder; the overload decides
            // what to report then.
            var folder = GetFolderFromDatabasePath(databasePath);
            yield return GetContextualMediaPathCoroutine(databasePath, retryPopUp, folder, action);
        }

        public abstract IEnumerator GetContextualMediaPathCoroutine(string databasePath, bool retryPopUp, Folder folder, Action<MountResult> action);

        // Cette fonction recupere le chemin ou un amovible a ete monté à partir de son nom
        public abstract string LookForRemovableDevice(string folderPath, Guid storageId);

        public IEnumerator Mount(Folder folder, Action<MountErrorCode> mountResult, bool tryAlternative = true)
        {
            // Adapter for callers that only need the error code: the MountResult is disposed as
            // soon as the code is handed on, which runs its OnDispose.
            yield return Mount(folder, result =>
            {
                using (result)
                {
                    if (mountResult != null)
                        mountResult(result.MountErrorCode);
                }
            }, tryAlternative);
        }


        public abstract IEnumerator Mount(Folder folder, Action<MountResult> mountResult, bool tryAlternative = true);
        [Obsolete("Utiliser Mount à la place")]
        public IEnumerator MountAndGetContextualPath(Folder folder, Action<string> mountResult)
        {
            // The callback runs only for a Mounted result, so on any other outcome mountResult is
            // never called; the result is disposed right after the callback returns.
            return Mount(folder, result =>
            {
                using (result)
                {
                    if (result != null && result.MountErrorCode == MountErrorCode.Mounted && mountResult != null)
                        mountResult(result.MountedPath);
                }
            });
        }

        protected abstract IEnumerator RetryMountWithAlternativeBasicCredentials<T>(Folder folder, Action<T> onCompleted);

        public static string ConvertAmoviblePathToDatabasePath(string folderPath)
        {
            // Strips the mount root and rejoins the rest with backslashes: "D:\Films\a.mkv" drops
            // one part to give "Films\a.mkv", "/Volumes/USB/Films/a.mkv" drops two, and the
            // "/mnt/media_rw/" and "/tmp/mnt/storage/" roots drop three and four parts.
            var folders = folderPath.Split(new[] { '/', '\\' }, StringSplitOptions.RemoveEmptyEntries);

            // Star Player Windows
            if (folderPath.Substring(1).StartsWith(":\\"))
                return string.Join("\\", folders.Skip(1).ToArray());
            // Star Player MAC OS et Apple TV
            if (folderPath.StartsWith("/Volumes") || folderPath.StartsWith("/storage"))
                return string.Join("\\", folders.Skip(2).ToArray());
            // Player box
            if (folderPath.StartsWith("/mnt/media_rw/"))
                return string.Join("\\", folders.Skip(3).ToArray());
            // Player pro
            if (folderPath.StartsWith("/tmp/mnt/storage/"))
                return string.Join("\\", folders.Skip(4).ToArray());
            // Any other path is returned as is, with its own separators.
            return folderPath;
        }

        public static string CalcPrefix(Folder folder)
        {
            // Builds the prefix GetFolderFromDatabasePath recognises: the folder's own Path when
            // it has no storage id, "<storageId>" for a removable one.
            return folder.StorageId == Guid.Empty ? folder.Path : string.Format("<{0}>", folder.StorageId);
        }

        public static string GetFakePath(string databasePath)
        {
            if (databasePath == null) return null;
            if (databasePath.StartsWith("<"))
            {
                var paths = databasePath.Split(new char[] { '<', '>' }, StringSplitOptions.RemoveEmptyEntries);
                // "<id>Films\a.mkv" gives "Films\a.mkv"; when the split does not give exactly two
                // parts, as with "<id>" alone or a relative part containing '<' or '>', the path
                // comes back unchanged.
                if (paths.Length == 2)
                    return paths[1];
            }
            return databasePath;
        }

        public static string GetUiPath(string databasePath)
        {
            if (databasePath == null) return null;
            if (databasePath.StartsWith("<"))
            {
                var paths = databasePath.Split(new char[] { '<', '>' }, StringSplitOptions.RemoveEmptyEntries);
                // Same split as GetFakePath, but the storage id is replaced by the translated
                // removable-drive label, so "<id>Films\a.mkv" is shown as "<label>Films\a.mkv".
                if (paths.Length == 2)
                    return string.Format("<{0}>{1}", LocalizationComponent.TranslateText("FolderSelect.Amovible"), paths[1]);
            }
            return databasePath;
        }

        public static string GetFilepathInStructureIso(string filenameToCompute)
        {
            // For the two Blu-ray types the largest file anywhere below the path is returned; for
            // any other type the input path itself.
            MediaFileType mediaFileType = AnalyseHelper.GetMediaFileTypeFromFolder(filenameToCompute);
            string newPathToReturn = filenameToCompute;
            try
            {
                long maxSizeFileFound = -1;
                if (mediaFileType == MediaFileType.IsoBluray || mediaFileType == MediaFileType.FolderBluray)
                {
                    foreach (var file in Directory.GetFiles(filenameToCompute, "*.*", SearchOption.AllDirectories))
                    {
                        FileInfo fi = new FileInfo(file);
                        long fLength = fi.Length;
                        // Strict comparison keeps the first file found among equal sizes; with
                        // files of 2 GB and 30 GB the 30 GB one wins.
                        if (fLength > maxSizeFileFound) {
                            maxSizeFileFound = fLength;
                            newPathToReturn = file;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure during the walk is logged, and the largest file found so far, or the
                // input path, is returned.
                Debug.LogException(ex);
            }
            return newPathToReturn;
        }

        internal IEnumerator ShowErrorPopUp(string message, string[] additionnalMessage, Action<bool> onCompleted)
        {
            SimpleFlexibleQuestionPopupComponent mountErrorPopUp = null;
            yield return Prefabs.Instance.InstanciatePopupComponentWithGrid<SimpleFlexibleQuestionPopupComponent>("ContextualViews/PopupWindows/OutlinedSimpleFlexibleQuestionPopup", result => { mountErrorPopUp = result; });
            // If the popup cannot be created, onCompleted is never called, so a caller's retry
            // flag keeps its initial value.
            if (mountErrorPopUp == null)
                yield break;

            var buttons = new[] 
            {
                new SimpleFlexibleQuestionButtonModel
                {
                    AnswerValue = "Button.Retry", DefaultSelected = true, OnSelected = () => { if (onCompleted != null) onCompleted(true); }
                },
                new SimpleFlexibleQuestionButtonModel
                {
                    AnswerValue = "Button.Cancel", OnSelected = () => { if (onCompleted != null) onCompleted(false); }
                }
            };

            // The message key is translated and then used as a format string, the
            // additionnalMessage entries filling {0}, {1} and so on; Retry reports true and Cancel
            // false.
            mountErrorPopUp.Init(buttons, "MountErrorPopup.Title", string.Format(LocalizationComponent.TranslateText(message), additionnalMessage), mountErrorPopUp.DestroyThis);
            // The coroutine ends only once the popup has closed, so callers can read the answer
            // right after yielding it.
            yield return mountErrorPopUp.WaitForClose();
        }

        public bool IsDirectoryHidden(string directorypath)
        {
            try {
                // True only for an existing directory carrying the Hidden attribute; a missing
                // path or any exception while reading it gives false.
                if (Directory.Exists(directorypath) && (new DirectoryInfo(directorypath).Attributes & FileAttributes.Hidden) == FileAttributes.Hidden)
                    return true;
            }
            catch
            {
                return false;
            }
            return false;
        }
    }
}
