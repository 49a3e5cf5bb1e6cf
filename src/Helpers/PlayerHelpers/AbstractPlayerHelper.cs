/*
 * Provides the shared base for platform player helpers. It is a MonoBehaviour singleton whose
 * virtual playback and opening methods do nothing or report failure until a subclass overrides
 * them. The working code here resolves YouTube URLs and extracts a playable stream on a worker
 * thread under a timeout. It also asks a remote player over HTTP to start a media item. The
 * coroutines report through callbacks, so callers must run or yield on them and act only once the
 * callback fires.
 */
using Assets.Scripts.API;
using Assets.Scripts.Business;
using Assets.Scripts.Business.Youtube.YoutubeExtractor;
using Assets.Scripts.Controllers;
using Assets.Scripts.Helpers.AnalyseHelpers;
using Assets.Scripts.Helpers.PathHelpers;
using JsonFx.Json;
using Valvatro.Api.Common;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using ErrorCode = Assets.Scripts.API.ErrorCode;

namespace Assets.Scripts.Helpers.PlayerHelpers
{
    public abstract class AbstractPlayerHelper : MonoBehaviour
    {

        /// <summary>
        /// Set in Awake, so it holds whichever subclass instance woke last, and stays null until
        /// one has awoken.
        /// </summary>
        public static AbstractPlayerHelper Instance { get; private set; }

        protected DateTime _startTime;

        public abstract IEnumerator PlayTrailer(string trailerUrl, Action<ErrorCode> isVideoStarted);

        private void Awake()
        {
            Instance = this;
        }

        public virtual void OpenWithDefaultSystemApplication(string url) { }
        public virtual void OpenWithMpv(string url, string options = null) { }
        public virtual void OpenWithMpv(string path, int startTimer, int endTimer) { }

        public virtual IEnumerator PlayNatif(string contextualMediaPath, string mediaPathToDisplay, bool fromPlaylist, Action<ErrorCode> onPlayResult, MediaType mediaType, bool demoTrailerEnabled, List<string> demoTrailerPaths, int bookmarkPosition, Guid mediaId = new Guid())
        {
            yield break;
        }

        public virtual IEnumerator PlayFavouriteScene(string contextualMediaPath, string uiMediaPath, Action<bool> playNatifReturn)
        {
            // The default reports false at once, so a caller waiting on the callback is never left
            // without an answer.
            playNatifReturn?.Invoke(false);
            yield break;
        }

        public virtual IEnumerator PlayVideo(PlayBackOptions playbackOptions, string contextualMediaPath, Media media, Action<PlayErrorCode> onPlayResult)
        {
            yield break;
        }

        public virtual void SetIsPlaying(bool isPlaying)
        {

        }

        /// <summary>
        /// Only formats the standard watch address from the id and hands it back synchronously;
        /// nothing is fetched or checked, so an empty id still yields a URL.
        /// </summary>
        public IEnumerator GetYoutubeLaunchUrl(string videoId, Action<string> onResult)
        {
            string uri = $"https://www.youtube.com/watch?v={videoId}";

            onResult?.Invoke(uri);

            yield break;
        }

        /// <summary>
        /// Uses the API library's ErrorCode rather than the aliased one. A timeout gives
        /// ErrorWhileExtractingYoutubeUrl, a blank URL gives Failed, and otherwise the result is
        /// NoError.
        /// </summary>
        public IEnumerator GetYoutubeExtractedLaunchUrl(string videoId, Action<string, Valvatro.Api.Common.ErrorCode> onResult)
        {
            // Without a callback there is nowhere to deliver the result, so no extraction is
            // attempted.
            if (onResult == null)
                yield break;

            string uri = $"https://www.youtube.com/watch?v={videoId}";

            string readableUrl = string.Empty;

            yield return YoutubeExtractorHelper.Init();

            // Extraction blocks, so it runs off the main thread; readableUrl is written inside the
            // lambda and read only after WaitThreadOver returns.
            var method = new ThreadedMethod(
            () =>
            {
                readableUrl = YoutubeExtractorHelper.GetDownloadUrl(uri);
            }, TimeSpan.FromSeconds(10));
            yield return method.WaitThreadOver();

            if (method.HasTimedOut)
            {
                onResult(null, Valvatro.Api.Common.ErrorCode.ErrorWhileExtractingYoutubeUrl);
                yield break;
            }

            if (string.IsNullOrWhiteSpace(readableUrl))
            {
                onResult(null, Valvatro.Api.Common.ErrorCode.Failed);
                yield break;
            }

            onResult?.Invoke(readableUrl, Valvatro.Api.Common.ErrorCode.NoError);
        }

        /// <summary>
        /// Simulates user activity first, then posts the start request to the player on its remote-control port (8990 unless configured).
        /// </summary>
        public IEnumerator LaunchPlaybackVideoRemotely(Guid mediaId, string databasePath, string valvatroPlayerIPAdress, Action<StartVideoExResult> onResult)
        {
            yield return RootController.Instance.SimulateUserActivityOnPlayer();

            // The request carries this client's keys, collection and connection settings along
            // with the media id; Folder is derived from the database path by the path helper.
            var jsonObject = new StartVideoExRequest
            {
                ApiKey = AbstractValvatroClient.GetApiKey(),
                AuthKey = ValvatroBusiness.Instance.AuthKey,
                Collection = ValvatroBusiness.Instance.Collection,
                Ip = ValvatroBusiness.Instance.Configuration.Ip,
                Port = ValvatroBusiness.Instance.Configuration.Port,
                MediaId = mediaId,
                DatabasePath = databasePath,
                Folder = AbstractPathHelper.Instance.GetFolderFromDatabasePath(databasePath)
            };

            yield return SendVideoInformationToValvatroPlayer(JsonWriter.Serialize(jsonObject), onResult, valvatroPlayerIPAdress);
        }

        /// <summary>
        /// onResult is invoked without a null check, so callers must always pass one.
        /// </summary>
        private IEnumerator SendVideoInformationToValvatroPlayer(string json, Action<StartVideoExResult> onResult, string valvatroPlayerIPAdress)
        {
            StartVideoExResult res = null;

            // The HTTP call runs on a worker thread; res is assigned there and read on the main
            // thread after the wait.
            var sendThread = new ThreadedMethod(() =>
            {
                var body = Encoding.UTF8.GetBytes(json);
                var webReq = new WebRequestHelper();

                try
                {
                    int timeoutInSeconds = 20;
                    // The timeout is in milliseconds, so 20 seconds becomes 20000.
                    var result = webReq.GetStringUtf8($"http://{valvatroPlayerIPAdress}:{ValvatroBusiness.Instance.Configuration.RemoteControlPort}/StartVideo", body: body, timeOut: timeoutInSeconds * 1000);
                    // When the helper returns null, res stays null and the callback receives null
                    // rather than a failed result.
                    if (result != null)
                        res = JsonReader.Deserialize<StartVideoExResult>(result);
                }
                catch (Exception ex)
                {
                    // Any exception, from the network or from deserializing the reply, becomes a
                    // result with ErrorCode.Failed and is logged.
                    res = new StartVideoExResult
                    {
                        ErrorCode = ErrorCode.Failed
                    };
                    Debug.LogError(ex);
                }
            });

            yield return sendThread.WaitThreadOver();

            onResult(res);
        }

        public virtual bool NeedsFourCC(string contextualPath)
        {
            return false;
        }

        public virtual string GetLastVideoBookmarkValues()
        {
            return "";
        }

        protected bool Exist(string videoPath)
        {
            return File.Exists(videoPath) || Directory.Exists(videoPath);
        }

        public bool NeedToLaunchMenu(PlayBackInformation playBackInformation)
        {
            // True only for ISO or folder Blu-ray media whose playback options allow the menu.
            return (playBackInformation.MediaFileType == MediaFileType.IsoBluray ||
                    playBackInformation.MediaFileType == MediaFileType.StructureBluray) &&
                    playBackInformation.PlayBackOptions.BlurayMenuAllowed;
        }
    }
}
