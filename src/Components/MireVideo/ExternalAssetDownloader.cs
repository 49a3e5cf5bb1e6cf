/*
 * Downloads a remote file to the player's storage while a slider shows progress. DownloadVideo
 * reads the size with a HEAD request, compares it with the free space the firmware bridge reports,
 * and starts an asynchronous download into destination plus "tmp"; on success the completion
 * handler renames that file to destination. Callers then wait with WaitUntilDownloadFinished and
 * check IsCanceled. Errors, lack of space and cancellation all end through CancelDownload, which
 * sets both flags.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.IO;
using System.Net;
using Assets.Scripts.Business;
using Assets.Scripts.Helpers;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Components.MireVideo
{
    public class ExternalAssetDownloader : MonoBehaviour
    {
        [SerializeField]
        private Slider _downloadSlider;

        private bool _downloadTerminated;
        private bool _canceled;
        private WebClient _webClient;

        private string _currentPath;

        public IEnumerator DownloadVideo(string url, string destination)
        {
            // Starting a new download cancels the current one and deletes its partial file.
            if (_webClient != null)
            {
                CancelDownload();
            }
            _canceled = false;
            _downloadTerminated = false;
            
            try
            {
                // The HEAD request and the space check run synchronously in the coroutine's first
                // step; only the file transfer itself is asynchronous.
                WebRequest webRequest = WebRequest.Create(url);
                webRequest.Method = "HEAD";

                float fileSize;
                using (WebResponse response = webRequest.GetResponse())
                {
                    // A missing Content-Length makes float.Parse throw, and the catch below turns
                    // that into an error notification.
                    fileSize = float.Parse(response.Headers.Get("Content-Length"));
                }
                
                var pluginBridge = new ValvatroPluginFirmwareBridge();
                if (pluginBridge.GetAvailableSpace() < fileSize)
                {
                    NotifyError("MireVideo.NotEnoughSpace", "Espace inssufisant pour télécharger le fichier : " + destination);
                    yield break;
                }

                _currentPath = destination;
                _webClient = new WebClient();

                _webClient.DownloadFileCompleted += OnDownloadCompleated;
                _webClient.DownloadProgressChanged += OnDownloadProgressChanged;
                // The coroutine ends right after this call; the transfer goes on in the background
                // and the handlers below report on it.
                _webClient.DownloadFileAsync(new Uri(url), _currentPath + "tmp");
            }
            catch(Exception e)
            {
                NotifyError("MireVideo.Error", e.Message);
                yield break;
            }
        }


        private void OnDownloadProgressChanged(object sender, DownloadProgressChangedEventArgs arguments)
        {
            // ProgressPercentage runs from 0 to 100 and the slider expects 0 to 1, so 45 becomes
            // 0.45.
            _downloadSlider.value = arguments.ProgressPercentage / 100f;
        }

        /// <summary>
        /// Called both on success and after CancelAsync; CancelDownload has already cleaned up a
        /// canceled one, and a download that is no longer the current one is left alone.
        /// </summary>
        private void OnDownloadCompleated(object sender, AsyncCompletedEventArgs arguments)
        {
            if (arguments.Error != null && !arguments.Cancelled && sender == _webClient)
            {
                CancelDownload();
                NotifyError("MireVideo.Error", arguments.Error.Message);
                return;
            }

            if (arguments.Cancelled || sender != _webClient)
            {
                return;
            }

            // Only a successful download from the current client reaches this point; _canceled
            // stays false, so IsCanceled reports success.
            File.Move(_currentPath + "tmp", _currentPath);

            _downloadTerminated = true;
        }
        
        private void NotifyError(string messageType, string error)
        {
            // Shows the message type as an error notification, logs the detail, and cancels, so
            // any waiting coroutine ends with IsCanceled returning true.
            NotificatorComponent.Instance.Show(messageType, NotificationType.Error);
            Debug.LogError(error);
            CancelDownload();
        }

        public void CancelDownload()
        {
            if (_webClient != null)
            {
                _webClient.CancelAsync();
            }
            
            // With the client cleared, a late completion event from the canceled client fails the
            // sender check and is ignored.
            _webClient = null;

            if (_currentPath != null && File.Exists(_currentPath + "tmp"))
            {
                File.Delete( _currentPath + "tmp");    
            }
            
            _currentPath = null;

            _canceled = true;
            _downloadTerminated = true;
        }

        /// <summary>
        /// Yields once per frame until the download completes, fails or is canceled.
        /// </summary>
        public IEnumerator WaitUntilDownloadFinished()
        {
            while (!_downloadTerminated)
            {
                yield return null;
            }
        }

        public bool IsCanceled()
        {
            return _canceled;
        }
    }
}
