/*
 * Plays media through the firmware plug-in bridge. PlayVideo runs the launch in order: URLs start
 * at once, missing files fail with a notification, the options popup edits the shared
 * PlayBackInformation, demo trailers play one after another, and the main video starts in the mode
 * the options select. Trailers and main video both wait while StartVideoService reports Unity
 * paused, and the main result is then reclassified by IsVideoCanceled against the start time
 * stamped just before launch. StartVideoService's current media is switched to each trailer and
 * back to the main title.
 */
using System;
using System.Collections;

using Valvatro.Api.Common;

using Assets.Scripts.Business;
using Assets.Scripts.Business.Services.StartVideo;
using Assets.Scripts.API;
using Assets.Scripts.Components;
using Assets.Scripts.Components.Background;
using Assets.Scripts.Components.Playback;
using Assets.Scripts.Controllers.Applications;
using Assets.Scripts.Helpers.AnalyseHelpers;
using Assets.Scripts.Helpers.BrowsingHelpers;
using Assets.Scripts.Helpers.PathHelpers;
using ErrorCode = Assets.Scripts.API.ErrorCode;

namespace Assets.Scripts.Helpers.PlayerHelpers
{
    public class RvolutionPlayerHelper : AbstractPlayerHelper
    {
        public override void OpenWithDefaultSystemApplication(string url)
        {
            var bridge = new AndroidBridge();
            bridge.GotoUrlWithDefaultAndroidApp(url);
        }

        public override IEnumerator PlayVideo(PlayBackOptions playbackOptions, 
                                              string contextualMediaPath, 
                                              Media media, 
                                              Action<PlayErrorCode> onPlayResult)
        {
            // The using block disposes the information on every exit, including each yield break,
            // which clears StartVideoService's media only if it still names this title.
            using (var playBackInformation = new PlayBackInformation(contextualMediaPath, media, playbackOptions))
            {
                var firmwareBridge = new ValvatroPluginFirmwareBridge();
                if (playBackInformation.IsUrl)
                {
                    // A URL skips the existence check, options popup and trailers, and the
                    // bridge's code is reported as is.
                    onPlayResult?.Invoke(firmwareBridge.PlayVideoWithTimers(contextualMediaPath, 0, 0, false));
                    yield break;
                }

                if (!playBackInformation.IsFileExist)
                {
                    NotificatorComponent.Instance.Show(LocalizationComponent.TranslateText("Messages.ErrorMissingMedia", playBackInformation.MediaToDisplay ?? playBackInformation.ContextualPath), NotificationType.Error);
                    onPlayResult?.Invoke(PlayErrorCode.Failed);
                    yield break;
                }

                // On active une option de lecture uniquement si le player a la capacite de effectuer l'action
                if (!firmwareBridge.IsBookmarkAvailable())
                    playBackInformation.PlayBackOptions.ResumePlayingAllowed = false;

                // The popup receives this same PlayBackInformation; IsLaunchCanceled and
                // MediaFileType are read from it afterwards.
                yield return DisplayPlaybackOptionsCoroutine(playBackInformation);

                if (playBackInformation.IsLaunchCanceled)
                {
                    onPlayResult?.Invoke(PlayErrorCode.VideoCanceledTooEarly);
                    yield break;
                }

                // An Unknown type after the popup counts as unplayable and fails with a
                // notification.
                if (playBackInformation.MediaFileType == MediaFileType.Unknown)
                {
                    NotificatorComponent.Instance.Show(LocalizationComponent.TranslateText("Messages.ErrorPlayMedia", playBackInformation.MediaToDisplay ?? playBackInformation.ContextualPath), NotificationType.Error);
                    onPlayResult?.Invoke(PlayErrorCode.Failed);
                    yield break;
                }

                (ValvatroController.Instance.BackgroundManager as BackgroundsSwapperComponent).StopVideoPlayer();

                // Trailers run before the main title, each finished before the next starts.
                yield return PlayDemoTrailersCoroutine(firmwareBridge, playBackInformation);

                ExternalSubtitles.CleanVideoSubtitle(playBackInformation.ContextualPath);

                yield return PlayVideoWithPluginFirmwareCoroutine(firmwareBridge, playBackInformation, onPlayResult);
            }
        }

        private IEnumerator DisplayPlaybackOptionsCoroutine(PlayBackInformation playBackInformation)
        {
            AskPlaybackOptionsComponent component = null;
            yield return Prefabs.Instance.InstanciatePopupComponentWithGrid<AskPlaybackOptionsComponent>("ContextualViews/PopupWindows/OutlinedAskPlayBackOptionsPopup", result =>
            {
                component = result;
            });

            // Without a popup the information is left untouched and PlayVideo goes on with its
            // current values.
            if (component == null)
                yield break;
            component.CurrentPlayBackInformation = playBackInformation;

            yield return component.Init();

            yield return component.WaitForClose();
        }

        private IEnumerator PlayVideoWithPluginFirmwareCoroutine(ValvatroPluginFirmwareBridge firmwareBridge, 
                                                                 PlayBackInformation playBackInformation, 
                                                                 Action<PlayErrorCode> onPlayResult)
        {
            var playError = PlayErrorCode.Failed;
            // Stamped just before the launch call so IsVideoCanceled measures its 30-second window
            // from the start of this title, not of the trailers.
            _startTime = DateTime.UtcNow;
            // GetLastVideoBookmarkValues later reads the bookmark path from LastVideoPlayedInfo.
            LastVideoPlayedInfo.Set(playBackInformation.ContextualPath, playBackInformation.CurrentMedia);
            // Restores the main title as current media, since each demo trailer replaced it with
            // its own path.
            StartVideoService.SetMedia(playBackInformation.MediaToDisplay);

            // Modes follow a fixed priority: Blu-ray menu when NeedToLaunchMenu agrees, then the
            // SceneTimers range, then resume from the media's BookmarkVideoPosition, otherwise
            // from zero.
            if (NeedToLaunchMenu(playBackInformation))
                playError = firmwareBridge.LaunchBlurayMenu(playBackInformation.ContextualPath, playBackInformation.MediaFileType == MediaFileType.IsoBluray);
            else if (playBackInformation.PlayBackOptions.SceneTimers != null)
                playError = firmwareBridge.PlayVideoWithTimers(playBackInformation.ContextualPath, playBackInformation.PlayBackOptions.SceneTimers.BeginInSeconds, playBackInformation.PlayBackOptions.SceneTimers.EndInSeconds, false);
            else if (playBackInformation.PlayBackOptions.ResumePlayingAllowed)
                playError = firmwareBridge.PlayVideoWithTimers(playBackInformation.ContextualPath, playBackInformation.CurrentMedia.BookmarkVideoPosition, 0, true);
            else
                playError = firmwareBridge.PlayVideoWithTimers(playBackInformation.ContextualPath, 0, 0, true);

            // The result is held back for as long as StartVideoService reports Unity paused.
            while (StartVideoService.UnityIsPaused)
                yield return null;

            // On veut seulement une erreur qui indique si le lancement de la video s'est passé correctement
            playError = IsVideoCanceled(firmwareBridge, playError);
            onPlayResult?.Invoke(playError);
        }

        private IEnumerator PlayDemoTrailersCoroutine(ValvatroPluginFirmwareBridge firmwareBridge, PlayBackInformation playBackInformation)
        {
            if (!playBackInformation.PlayBackOptions.DemoTrailerAllowed)
                yield break;

            foreach (var demoTrailerPath in playBackInformation.DemoTrailersToPlay)
            {
                yield return PlayDemoTrailerCoroutine(firmwareBridge, demoTrailerPath);
            }
        }

        /// <summary>
        /// With a Success launch, a cancellation 12 s after _startTime gives VideoCanceledTooEarly
        /// and one at 45 s gives VideoCanceled; a failed launch that is cancelled gives
        /// VideoCanceled, and without cancellation the code is returned unchanged.
        /// </summary>
        private PlayErrorCode IsVideoCanceled(ValvatroPluginFirmwareBridge firmwareBridge, PlayErrorCode playError)
        {
            // Si la video a ete stoppee
            if (!firmwareBridge.IsVideoCanceled()) 
                return playError;

            // Si la video a stoppe en moins de 30 sec a cause d'un codec
            if (playError == PlayErrorCode.Success && (DateTime.UtcNow - _startTime).TotalSeconds < 30)
                return PlayErrorCode.VideoCanceledTooEarly;

            return PlayErrorCode.VideoCanceled;
        }

        public override IEnumerator PlayTrailer(string trailerUrl, Action<ErrorCode> trailerStarted)
        {
            // A null URL ends without calling trailerStarted.
            if (trailerUrl == null)
                yield break;
            new ValvatroPluginFirmwareBridge();
            var result = ErrorCode.Failed;
            // result starts as Failed and is overwritten by PlayNatif's callback, which fires in
            // PlayNatif's only step, before this coroutine resumes.
            yield return PlayNatif(trailerUrl, string.Empty, false, k => result = k, MediaType.Video);

            if (trailerStarted != null)
                trailerStarted(result);
        }

        /// <summary>
        /// Launches the path from its start through the firmware plug-in and reports whether it started.
        /// </summary>
        private IEnumerator PlayNatif(string contextualMediaPath, string mediaPathToDisplay, bool fromPlaylist, Action<ErrorCode> onPlayResult, MediaType mediaType)
        {
            // Only Success maps to EverythingOk; any other PlayErrorCode is reported as Failed.
            var launched = new ValvatroPluginFirmwareBridge().PlayVideoWithTimers(contextualMediaPath, 0, 0, false) == PlayErrorCode.Success;
            onPlayResult?.Invoke(launched ? ErrorCode.EverythingOk : ErrorCode.Failed);
            yield break;
        }

        public override bool NeedsFourCC(string contextualPath)
        {
            return FourCC.IsSupported(contextualPath);
        }

        public override string GetLastVideoBookmarkValues()
        {
            var firmwarePluginBridge = new ValvatroPluginFirmwareBridge();
            // Reads the bookmark for the path LastVideoPlayedInfo holds from the last main-title
            // launch.
            return firmwarePluginBridge.GetBookmark(LastVideoPlayedInfo.VideoMountPath);
        }

        public override void SetIsPlaying(bool isPlaying)
        {
            var firmwareBridge = new ValvatroPluginFirmwareBridge();
            firmwareBridge.SetIsPlaying(isPlaying);
        }

        private IEnumerator PlayDemoTrailerCoroutine(ValvatroPluginFirmwareBridge firmwareBridge, string demoTrailerPath)
        {
            StartVideoService.SetMedia(demoTrailerPath);
            MountResult mountResult = null;
            // The trailer's database path is resolved without retry popups; a trailer that cannot
            // be mounted is skipped silently and the next one is tried.
            yield return AbstractPathHelper.Instance.GetContextualMediaPathCoroutine(demoTrailerPath, false, k => mountResult = k);
            if (mountResult == null || mountResult.MountErrorCode != MountErrorCode.Mounted)
                yield break;
            demoTrailerPath = mountResult.MountedPath;

            // The launch result is ignored; the coroutine waits while Unity is paused and then
            // marks playback stopped before the next trailer.
            firmwareBridge.PlayVideoWithTimers(demoTrailerPath, 0, 0, false);
            while (StartVideoService.UnityIsPaused)
                yield return null;

            firmwareBridge.SetIsPlaying(false);
        }
    }
}
