/*
 * Plays the selected media as soon as this component starts, then destroys its own game object
 * whatever the outcome. With the Natif play type it plays either the single Media or each item of
 * GroupPlaylist on this device; with the Remote play type it asks the current remote control
 * target to start Media. Local playback mounts the media path, may patch the file's FourCC after
 * asking the user, and plays it. For a single media it then reads the last bookmark to store the
 * position, update the seen state and possibly launch the next episode. The watermark stays hidden
 * from start until destruction.
 */
using Assets.Scripts.API;
using Assets.Scripts.Business;
using Assets.Scripts.Components.Menu;
using Assets.Scripts.Components.Menu.SeasonDetails;
using Assets.Scripts.Components.NavigationHelpers;
using Assets.Scripts.Components.Popups;
using Assets.Scripts.Components.StatusMessage;
using Assets.Scripts.Controllers;
using Assets.Scripts.Controllers.Applications;
using Assets.Scripts.Controllers.Applications.RemoteControlApp.Events;
using Assets.Scripts.Device;
using Assets.Scripts.Helpers;
using Assets.Scripts.Helpers.PathHelpers;
using Assets.Scripts.Helpers.PlayerHelpers;
using Assets.Scripts.Models.Playback;
using Assets.Scripts.Models.Tracking;
using Valvatro.Api.Common;
using Valvatro.Api.Common.Results;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Components.Synopsis
{
	public class SynopsisVideoLauncherComponent : MonoBehaviour
	{
		public BaseMenuComponent Parent;
		public Button MediaButton;
		/// <summary>
		/// Used by the single-media and remote paths; the playlist path overwrites it with each
		/// fetched item, so later calls that read Media use the item being played.
		/// </summary>
		public Media Media;
		/// <summary>
		/// When set under the Natif play type, the playlist is played instead of Media.
		/// </summary>
		public GroupPlaylist GroupPlaylist;

		private bool _unityIsPaused;

		/// <summary>
		/// Unity runs Start as a coroutine, so playback begins when the component starts and the
		/// object lives until playback ends.
		/// </summary>
		private IEnumerator Start()
		{
			yield return PlayVideoDependingOnContext();
		}

		public void OnApplicationPause(bool pause)
		{
			_unityIsPaused = pause;
		}

		private IEnumerator PlayVideoDependingOnContext()
		{
			// The finally block runs when the coroutine finishes or exits early, so the watermark
			// is restored and the object destroyed on every path, including a play type with no
			// case here.
			try
			{
				ToggleForegroundObjectsVisibility(false);
				switch (ValvatroBusiness.Instance.PlayType)
				{
					case PlayType.Natif:
						if (GroupPlaylist == null)
						{
							yield return PlayVideoLocallyCoroutine(Media, false, null, MediaButton);
						}
						else
						{
							yield return PlayPlaylistLocallyCoroutine();
						}
						break;
					case PlayType.Remote:
						yield return PlayVideoRemotelyCoroutine();
						break;
				}
			}
			finally
			{
				DestroyVideoLauncherComponent();
			}
		}

		private IEnumerator PlayPlaylistLocallyCoroutine()
		{
			try
			{
				// Notifications stay silent for the whole playlist and are set back to verbose in
				// finally, also when a cancel breaks out early.
				NotificatorComponent.Instance.Mode = NotificatorMode.Silent;
				bool mediaFound;
				do
				{
					mediaFound = false;
					foreach (var mediaButton in GroupPlaylist.MediasToPlay)
					{
						MediaResult mediaResult = null;
						yield return ValvatroClient.GetMedia(mediaButton.Id, k => { mediaResult = k; });
						// Items whose lookup returns nothing or an error code are skipped without
						// playing and do not count as found.
						if (mediaResult != null && mediaResult.ErrorCode == Valvatro.Api.Common.ErrorCode.EverythingOK)
						{
							var playResult = PlayErrorCode.None;
							mediaFound = true;
							Media = mediaResult.MediaInfo;
							// fromPlaylist is true, so no bookmark, seen-state or next-episode
							// step runs for playlist items.
							yield return PlayVideoLocallyCoroutine(Media, true, k => { playResult = k; }, mediaButton);
							// Only a cancel stops the whole playlist; other play errors move on to
							// the next item. With IsLooping set and no cancel, the loop ends only
							// after a round in which no media was found.
							if (playResult == PlayErrorCode.VideoCanceled || playResult == PlayErrorCode.VideoCanceledTooEarly)
							{
								yield break; // Stops playing further videos
							}
						}
					}
				} while (GroupPlaylist.IsLooping && mediaFound);
			}
			finally
			{
				NotificatorComponent.Instance.Mode = NotificatorMode.Verbose;
			}
		}

		private IEnumerator PlayVideoRemotelyCoroutine()
		{
			StartVideoExResult startVideoResult = null;

			// With no target no request is sent, so startVideoResult stays null and is reported
			// like no player answering.
			if (!string.IsNullOrEmpty(ValvatroRemoteControlClient.Target))
			{
				yield return AbstractPlayerHelper.Instance.LaunchPlaybackVideoRemotely(Media.Id, Media.Path, ValvatroRemoteControlClient.Target, result => { startVideoResult = result; });
			}

			if (startVideoResult == null)
			{
				// no possible error code
				NotificatorComponent.Instance.Show("VirtualRemote.NoPlayerDetected", NotificationType.Information);
				ValvatroController.Instance.VirtualRemote.HideOrShow(true);
			}
			else if (startVideoResult.ErrorCode == Assets.Scripts.API.ErrorCode.Exist)
			{
				// same video | playlist already playing
				NotificatorComponent.Instance.Show("VirtualRemote.VideoAlreadyRunning", NotificationType.Information);
			}
			else if (startVideoResult.ErrorCode != Assets.Scripts.API.ErrorCode.EverythingOk)
			{
				// cant start video
				NotificatorComponent.Instance.Show("VirtualRemote.UnableToStartVideo", NotificationType.Information);
			}
		}

		/// <summary>
		/// The MountResult is disposed when the using block exits, including the early exit after a
		/// failed mount.
		/// </summary>
		private IEnumerator PlayVideoLocallyCoroutine(Media mediaToRead, bool fromPlaylist, System.Action<PlayErrorCode> playResult = null, Button associatedButton = null)
		{
			var pathToDisplay = AbstractPathHelper.GetUiPath(mediaToRead.Path);
			using (MountResult mountResult = new MountResult())
			{
				yield return AbstractPathHelper.Instance.GetContextualMediaPathCoroutine(mediaToRead.Path, true, cmp => mountResult.CopyFrom(cmp));
				if (mountResult.MountErrorCode != MountErrorCode.Mounted)
				{
					// Display error message
					DisplayErrorMessage(mountResult.MountErrorCode, pathToDisplay);
					yield break;
				}

				var contextualMediaPath = mountResult.MountedPath;
				var playErrorCode = PlayErrorCode.None;
				yield return ApplyFourCCPatchIfNeededCoroutine(contextualMediaPath); // Must wait for eventual dialog box completion before playing the video

				yield return AbstractPlayerHelper.Instance.PlayVideo(new PlayBackOptions(true, true, true), contextualMediaPath, Media, k => { playErrorCode = k; });
				// The caller gets the play result right after playback, before the player activity
				// step and the bookmark steps.
				playResult?.Invoke(playErrorCode);

				//Removing black screen ...
				yield return RootController.Instance.SimulateUserActivityOnPlayer();


				if (!fromPlaylist)
				{
					// Only a clean end or a user cancel records progress; other play errors leave
					// the bookmark and seen state alone.
					if (playErrorCode == PlayErrorCode.None || playErrorCode == PlayErrorCode.VideoCanceled)
					{
						var completionPercentage = -1f;
						// If the bookmark cannot be read the value stays -1, and the next two
						// steps then set no seen state and launch no episode.
						yield return GetVideoCompletionPercentage(k => { completionPercentage = k; });
						yield return UpdateAutoSeenState(associatedButton, completionPercentage);
						yield return ProcessWithEpisodes(completionPercentage);
					}
				}
			}
		}

		private IEnumerator ProcessWithEpisodes(float completionPercentage)
		{
			// Acts only when the last menu is the season details menu; the next episode is
			// selected there even when it is not then launched.
			if (MenuManagerComponent.Instance.LastMenuComponent.MenuModel.Code != MenuCode.SeasonDetails)
			{
				yield break;
			}

			var seasonDetailsMenu = MenuManagerComponent.Instance.LastMenuComponent as SeasonDetailsMenu;
			Button nextEpisode = null;
			// If that menu is not a SeasonDetailsMenu, the null-conditional yields null and
			// nextEpisode stays null.
			yield return seasonDetailsMenu?.SelectNextEpisode(k => { nextEpisode = k; });
			if (nextEpisode == null)
			{
				yield break;
			}

			if (ValvatroBusiness.Instance.Settings.NextEpisode && HasBeenFullyWatched(completionPercentage))
			{
				MenuManagerComponent.Instance.LaunchNextEpisode(nextEpisode);
			}
		}

		private IEnumerator ApplyFourCCPatchIfNeededCoroutine(string contextualMediaPath)
		{
			if (!AbstractPlayerHelper.Instance.NeedsFourCC(contextualMediaPath))
			{
				yield break;
			}

			if (!ValvatroBusiness.Instance.Configuration.AutoUseFourCC)
			{
				// Ask the user if s/he wants to activate autoFourCCPatch
				yield return AskIfAutoFourCCPathIsAllowed();
			}

			// The setting is read again because the popup's Yes or No handler may have changed it;
			// a popup that failed to open leaves it as it was.
			if (!ValvatroBusiness.Instance.Configuration.AutoUseFourCC)
			{
				yield break;
			}

			// A true result means the patch succeeded; false falls through to the error
			// notification.
			if (FourCC.Update(contextualMediaPath))
			{
				yield break;
			}

			// Not finished by now -> error while updating fourcc
			NotificatorComponent.Instance.Show("Messages.FourCCFailed", NotificationType.Error);
		}

		private IEnumerator AskIfAutoFourCCPathIsAllowed()
		{
			SimpleConfirmPopup confirmPop = null;

			// Ask user if s/he wants to activate FourCC
			yield return Prefabs.Instance.InstanciatePopupComponentWithGrid<SimpleConfirmPopup>("ContextualViews/PopupWindows/OutlinedSimpleConfirmBox", result => confirmPop = result);
			// Without a popup the setting is left unchanged and no question is asked.
			if (confirmPop == null)
			{
				yield break;
			}

			confirmPop.Init("Synopsis.FourCCTitle", "Synopsis.FourCCDisclaimer");
			confirmPop.OnYes = () => ValvatroBusiness.Instance.Configuration.AutoUseFourCC = true;
			confirmPop.OnNo = () => ValvatroBusiness.Instance.Configuration.AutoUseFourCC = false;
			// Waiting for the close lets the caller read the setting the user chose.
			yield return confirmPop.WaitForClose();
		}

		private IEnumerator GetVideoCompletionPercentage(System.Action<float> onResult)
		{
			var percentage = -1f;
			int currentPositionInSeconds = -1;

			try
			{
				// The bookmark is read as "position|total" in seconds: "540|600" gives 90, which
				// is not above 90, so 540 is stored as the new position.
				var bookmark = AbstractPlayerHelper.Instance.GetLastVideoBookmarkValues().Split('|');

				currentPositionInSeconds = int.Parse(bookmark[0]);
				var totalDuration = int.Parse(bookmark[1]);
				percentage = (float)currentPositionInSeconds / totalDuration * 100;
			}
			catch (System.Exception e)
			{
				// Something wrong happened, probably because we closed the video toot early
				Debug.Log(e);
				// Any failure while reading or parsing the bookmark, such as a missing part,
				// reports -1 and stores no bookmark.
				onResult?.Invoke(-1);
				yield break;
			}

			if (HasBeenFullyWatched(percentage))
			{
				// A fully watched video stores 0 instead of the reached position.
				yield return UpdateBookmarkPosition(0, Media.Id);
			}
			else
			{
				yield return UpdateBookmarkPosition(currentPositionInSeconds, Media.Id);
			}

			onResult?.Invoke(percentage);

		}

		private IEnumerator UpdateBookmarkPosition(int bookmarkInSeconds, System.Guid mediaId)
		{
			// -1 marks an unknown position and sends no update.
			if (bookmarkInSeconds != -1)
			{
				UpdateBookmarkPositionResult result = null;
				yield return ValvatroClient.UpdateBookmarkPosition(bookmarkInSeconds, Media.Id, k => { result = k; });
			}
		}

		private bool HasBeenFullyWatched(float completionPercentage)
		{
			// Above 90 counts as watched, and so does any value that truncates to 0, such as 0.5;
			// -1 truncates to -1 and does not.
			if ((int)completionPercentage == 0 || completionPercentage > 90)
			{
				return true;
			}

			return false;
		}

		private IEnumerator UpdateAutoSeenState(Button button, float completionPercentage)
		{
			// Nothing changes offline, with automatic seen state turned off, or without internet.
			if (ValvatroBusiness.Instance.Configuration.IsOffline)
			{
				yield break;
			}

			if (ValvatroBusiness.Instance.Settings.SeenStateAuto == false || NoInternetWarnerComponent.Instance.IsInternetActive == false)
			{
				yield break;
			}

			// For example 95 or 0.5 marks Seen, 50 marks InProgress, and 10 or less, including -1,
			// changes nothing.
			if (HasBeenFullyWatched(completionPercentage))
			{
				yield return ValvatroController.Instance.ChangeSeenStateCoroutine(button, SeenState.Seen);
				yield break;
			}

			if (completionPercentage > 10)
			{
				yield return ValvatroController.Instance.ChangeSeenStateCoroutine(button, SeenState.InProgress);
				yield break;
			}
		}

		/// <summary>
		/// Restores the watermark, takes focus off this view, then destroys the game object; the
		/// play coroutine calls it from its finally block.
		/// </summary>
		public void DestroyVideoLauncherComponent()
		{
			ToggleForegroundObjectsVisibility(true);
			GetComponent<ViewComponent>().FocusOut();
			Destroy(gameObject);
		}

		private void DisplayErrorMessage(MountErrorCode mountErrorCode, string uiMediaPath)
		{
			var msg = new System.Text.StringBuilder();
			msg.AppendFormat(LocalizationComponent.TranslateText("Messages.ErrorPlayMedia"), uiMediaPath);
			msg.AppendLine();
			// The second line is the translation keyed by the mount error's enum name, under the
			// first line, which is the play-error text formatted with the UI path.
			msg.Append(LocalizationComponent.TranslateText($"MountErrorCode.{mountErrorCode}"));
			NotificatorComponent.Instance.Show(msg.ToString(), NotificationType.Error);
		}

		private void ToggleForegroundObjectsVisibility(bool isActive)
		{
			// true shows the watermark in its credits mode, false hides it for playback.
			WatermarkComponent.Instance.SwitchToMode(isActive ? WatermarkMode.VisisbleForCredits : WatermarkMode.Hidden);
		}
	}
}
