using System;
using System.Collections;
using Assets.Scripts.Helpers;
using UnityEngine;

namespace Assets.Scripts.Controllers.Downloads
{
    /// <summary>
    /// Downloads pictures off the main thread. The root object holds the one instance.
    /// </summary>
    public class ValvatroPictureDownloadManager : MonoBehaviour
    {
        private const int TimeoutInMilliseconds = 20000;

        public static ValvatroPictureDownloadManager Instance { get; private set; }

        void Awake()
        {
            Instance = this;
        }

        /// <summary>
        /// Gives the bytes at the address, or null when the download fails.
        /// </summary>
        public IEnumerator Download(string url, Action<byte[]> onResult)
        {
            byte[] data = null;
            var method = new ThreadedMethod(() =>
            {
                try
                {
                    data = new WebRequestHelper().GetData(url, null, null, TimeoutInMilliseconds, null, null);
                }
                catch (Exception ex)
                {
                    Debug.LogError($"Picture download failed from {url}: {ex.Message}");
                }
            });
            yield return method.WaitThreadOver();

            onResult?.Invoke(data);
        }
    }
}
