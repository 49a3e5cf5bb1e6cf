using System;
using System.Collections;
using UnityEngine;
using Assets.Scripts.Business.Authentication;
using Assets.Scripts.Business.Pictures;
using Assets.Scripts.Models.Configuration;
using Assets.Scripts.Models.Playback;
using Valvatro.Api.Common;

namespace Assets.Scripts.Business
{
    public class ValvatroBusiness
    {
        public static string GetDeviceId()
        {
            throw new NotImplementedException();
        }

        public static void Reset()
        {
            throw new NotImplementedException();
        }

        public static ValvatroBusiness Instance { get; private set; }

        public IEnumerator CheckConnection(Action<TimeoutTypes> onResult)
        {
            throw new NotImplementedException();
        }

        public IEnumerator ClearDownloadCacheCoroutine()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Downloads the picture of a hash from the media server at the given size and hands it on
        /// as a sprite, or null when there is none. The last flag is passed as false by its only
        /// caller and asks for nothing more.
        /// </summary>
        public IEnumerator GetSprite(string hash, PictureTypeEnum pictureType, int width, int height, Action<Sprite> onResult, bool flag)
        {
            Sprite sprite = null;
            if (!string.IsNullOrEmpty(hash))
            {
                var url = $"http://{Configuration.Ip}:{Configuration.Port}/Picture?hash={Uri.EscapeDataString(hash)}" +
                          $"&type={pictureType}&width={width}&height={height}";
                byte[] data = null;
                yield return Controllers.Downloads.ValvatroPictureDownloadManager.Instance.Download(url, result => { data = result; });

                var texture = new Texture2D(2, 2);
                if (data != null && texture.LoadImage(data))
                {
                    sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                }
            }

            onResult?.Invoke(sprite);
        }

        public void SaveConfiguration()
        {
            throw new NotImplementedException();
        }

        public void SaveDeviceLicence(DeviceLicence licence)
        {
            throw new NotImplementedException();
        }

        public Guid AuthKey { get; set; }

        public string Collection { get; set; }

        public ValvatroConfiguration Configuration { get; set; }

        public ValvatroBehaviourModeEnum CurrentBehaviour { get; set; }

        public DeviceLicence DeviceLicenceFile { get; set; }

        public bool IsAdminUser { get; set; }

        public bool IsCurrentUserAdminOrTester { get; set; }

        public bool IsCurrentUserInTrialMode { get; set; }

        public bool IsLicenceValid { get; set; }

        public bool IsValvatroCloud { get; set; }

        public PlayType PlayType { get; set; }

        public UserSettings Settings { get; set; }
    }
}
