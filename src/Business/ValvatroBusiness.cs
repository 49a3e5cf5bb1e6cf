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

        public IEnumerator GetSprite(string hash, PictureTypeEnum pictureType, int width, int height, Action<Sprite> onResult, bool flag)
        {
            throw new NotImplementedException();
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

        /// <summary>
        /// True when the program runs against the maker's cloud rather than a media server of the
        /// user's network (the server then has no folders of its own to browse).
        /// </summary>
        public bool IsValvatroCloud { get; set; }

        public PlayType PlayType { get; set; }

        public UserSettings Settings { get; set; }
    }
}
