/*
 * Init works out which playback questions apply, then either destroys the popup at once or builds
 * one toggle per question plus Play and Cancel. Answers are written straight into the shared
 * PlayBackOptions as toggles change, so the caller reads the options after WaitForClose ends.
 * CurrentPlayBackInformation must be set before Init runs.
 */
using System.Collections;
using Assets.Scripts.Business;
using Assets.Scripts.Helpers.AnalyseHelpers;
using Assets.Scripts.Helpers.PlayerHelpers;
using UnityEngine;
using UnityEngine.UI;
using Valvatro.Api.Common;

namespace Assets.Scripts.Components.Playback
{
    /// <summary>
    /// Asks, before a launch, the options that apply to it: demo trailers first, the Blu-ray menu
    /// (as the Blu-ray menu setting says) and resuming from the bookmark. It sets the media's file
    /// type; Cancel marks the launch canceled. With nothing to ask it closes at once.
    /// </summary>
    public class AskPlaybackOptionsComponent : MonoBehaviour
    {
        public PlayBackInformation CurrentPlayBackInformation { get; set; }

        public IEnumerator Init()
        {
            var information = CurrentPlayBackInformation;
            var options = information.PlayBackOptions;
            // The file type is detected and written back here, so callers see it even when nothing
            // is asked.
            information.MediaFileType = AnalyseHelper.GetMediaFileTypeFromFolder(information.ContextualPath);

            var isBluray = information.MediaFileType == MediaFileType.IsoBluray || information.MediaFileType == MediaFileType.StructureBluray;
            var behaviour = ValvatroBusiness.Instance.Settings.BluRayMenuLaunchBehaviour;
            // The Blu-ray menu is forbidden outright for non-Blu-ray media, under the Never
            // setting, or on a player without the menu, and this holds even when nothing is asked.
            if (!isBluray || behaviour == nameof(BluRayLaunchMenuBehaviourEnum.Never) || !new ValvatroPluginFirmwareBridge().IsPlayerBlurayMenuAvailable())
                options.BlurayMenuAllowed = false;
            // Asked only under the Ask setting; under any other setting the option keeps the value
            // it has at this point.
            var askMenu = options.BlurayMenuAllowed && behaviour == nameof(BluRayLaunchMenuBehaviourEnum.Ask);
            var askTrailers = options.DemoTrailerAllowed && information.DemoTrailersToPlay.Count > 0;
            // Resume is asked only when the bookmark position is above zero.
            var askResume = options.ResumePlayingAllowed && information.CurrentMedia.BookmarkVideoPosition > 0;

            // An unknown file type closes without asking even if questions apply, and the options
            // keep the values set above; e.g. a Blu-ray ISO under Never, with no trailers and no
            // bookmark, closes at once.
            if (information.MediaFileType == MediaFileType.Unknown || !(askMenu || askTrailers || askResume))
            {
                Destroy(gameObject);
                yield break;
            }

            AddText("Title", "PlaybackOptions.Title");
            if (askTrailers)
                AddToggle("PlaybackOptions.DemoTrailers", k => options.DemoTrailerAllowed = k);
            if (askMenu)
                AddToggle("PlaybackOptions.BlurayMenu", k => options.BlurayMenuAllowed = k);
            if (askResume)
                AddToggle("PlaybackOptions.Resume", k => options.ResumePlayingAllowed = k);
            AddButton("Button.Play", () => Destroy(gameObject));
            AddButton("Button.Cancel", () =>
            {
                // Only Cancel marks the launch canceled; Play just closes, leaving the options as
                // the toggles set them.
                information.IsLaunchCanceled = true;
                Destroy(gameObject);
            });
        }

        public IEnumerator WaitForClose()
        {
            // Ends once the object is destroyed by Play, Cancel or the early exit.
            while (this != null)
                yield return null;
        }

        private Text AddText(string name, string key)
        {
            var child = new GameObject(name);
            child.transform.SetParent(transform);
            var text = child.AddComponent<Text>();
            text.text = LocalizationComponent.TranslateText(key);
            return text;
        }

        /// <summary>
        /// A toggle, on by default, that keeps its option.
        /// </summary>
        private void AddToggle(string key, System.Action<bool> onChange)
        {
            var label = AddText(key, key);
            var toggle = label.gameObject.AddComponent<Toggle>();
            // Set before the listener is added, so nothing is written yet; on matches the option,
            // because each question is asked only when its option is already true.
            toggle.isOn = true;
            toggle.onValueChanged.AddListener(k => onChange(k));
        }

        private void AddButton(string key, UnityEngine.Events.UnityAction onClick)
        {
            // The button sits on the label object, so its text is the translated key.
            var button = AddText(key, key).gameObject.AddComponent<UnityEngine.UI.Button>();
            button.onClick.AddListener(onClick);
        }
    }
}
