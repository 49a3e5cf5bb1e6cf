/*
 * Implements the player helper for Android. URLs and bookmark values go through the Android
 * bridge, and FourCC.IsSupported decides FourCC need. Native and trailer playback do nothing here.
 */
using Assets.Scripts.API;
using Assets.Scripts.Business;
using Valvatro.Api.Common;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ErrorCode = Assets.Scripts.API.ErrorCode;

namespace Assets.Scripts.Helpers.PlayerHelpers
{
    public class AndroidPlayerHelper : AbstractPlayerHelper
    {

        public override void OpenWithDefaultSystemApplication(string url)
        {
            var androidBridge = new AndroidBridge();
            androidBridge.GotoUrlWithDefaultAndroidApp(url);
        }

        public override IEnumerator PlayNatif(string contextualMediaPath, string mediaPathToDisplay, bool fromPlaylist, Action<ErrorCode> onPlayResult, MediaType mediaType, bool demoTrailerEnabled, List<string> demoTrailerPaths, int bookmarkPosition, Guid mediaId = new Guid())
        {
            // Reports Failed at once and plays nothing.
            onPlayResult?.Invoke(ErrorCode.Failed);
            yield break;
        }

        public override IEnumerator PlayTrailer(string trailerUrl, Action<ErrorCode> trailerStarted)
        {
            // Ends without invoking the callback, so a caller waiting on it gets no result.
            yield break;
        }

        public override bool NeedsFourCC(string contextualPath)
        {
            return FourCC.IsSupported(contextualPath);
        }

        public override string GetLastVideoBookmarkValues()
        {
            var androidBridge = new AndroidBridge();
            // Depends on LastVideoPlayedInfo having been set; with no path recorded, the bridge
            // receives null.
            return androidBridge.GetBookmarkValues(LastVideoPlayedInfo.VideoMountPath);
        }
    }
}
