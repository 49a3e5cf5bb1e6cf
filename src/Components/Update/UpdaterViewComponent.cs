/*
 * Downloads an update package and shows its progress on a text that it adds under this object.
 * StartUpdateDownload must come first, because it creates the text the coroutine writes to. The
 * coroutine starts Download as a task that streams the response into a file and stores a fraction
 * from 0 to 1 in _progress. Each frame, the coroutine shows that fraction until the task ends. A
 * failure deletes the partial file and shows a translated message.
 */
using System;
using System.Collections;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Helpers;
using Assets.Scripts.Helpers.UpdateHelpers;
using Valvatro.Api.Common;

namespace Assets.Scripts.Components.Update
{
    /// <summary>
    /// Downloads a version's package from the update channel under the persistent data path and
    /// shows the progress.
    /// </summary>
    public class UpdaterViewComponent : MonoBehaviour
    {
        private Text _progressText;
        /// <summary>
        /// Written by the download task and read each frame by ShowProgress; volatile makes each
        /// write visible to that read.
        /// </summary>
        private volatile float _progress;

        public void StartUpdateDownload(VersionInfo version, UpdateHelper updateHelper)
        {
            _progressText = GUIHelper.AddText(transform, "Progress", null);
            StartCoroutine(DownloadCoroutine(version, updateHelper));
        }

        private IEnumerator DownloadCoroutine(VersionInfo version, UpdateHelper updateHelper)
        {
            string folder = Path.Combine(Application.persistentDataPath, "Updates");
            // For example, package name P and version 2.1 give Updates/P-2.1.apk under the
            // persistent data path. File.Create overwrites an existing file of that name.
            string path = Path.Combine(folder, updateHelper.PackageName + "-" + version.Version + ".apk");
            Directory.CreateDirectory(folder);

            Task download = Download(updateHelper.GetPackageUrl(version), path);
            // A coroutine cannot await a task, so it polls the task once a frame instead.
            while (!download.IsCompleted)
            {
                ShowProgress(version);
                yield return null;
            }

            if (download.Exception != null)
            {
                Debug.LogError($"Failed to download {version.Version}. Exception : {download.Exception.GetBaseException().Message}");
                // File.Delete does nothing when the failure came before the file was created.
                File.Delete(path);
                _progressText.text = LocalizationComponent.TranslateText("Update.DownloadFailed");
                yield break;
            }

            // Download sets _progress to 1 when it finishes, so this last update shows 100%.
            ShowProgress(version);
        }

        private void ShowProgress(VersionInfo version)
        {
            _progressText.text = $"{version.Version} - {(int)(_progress * 100)}%";
        }

        private async Task Download(string url, string path)
        {
            using (HttpClient client = new HttpClient())
            using (HttpResponseMessage response = await client.GetAsync(url, HttpCompletionOption.ResponseHeadersRead))
            {
                response.EnsureSuccessStatusCode();
                long? length = response.Content.Headers.ContentLength;
                using (Stream input = await response.Content.ReadAsStreamAsync())
                using (FileStream output = File.Create(path))
                {
                    byte[] buffer = new byte[81920];
                    long done = 0;
                    int read;
                    while ((read = await input.ReadAsync(buffer, 0, buffer.Length)) > 0)
                    {
                        await output.WriteAsync(buffer, 0, read);
                        done += read;
                        // Without a Content-Length header, length is null and the lifted
                        // comparison is false, so progress stays 0 until the end. For example, 40
                        // MB of 160 MB gives 0.25, shown as 25%.
                        _progress = length > 0 ? (float)done / length.Value : 0f;
                    }
                }
                _progress = 1f;
            }
        }
    }
}
