/*
 * Matches the TV output system to the video about to play, driven by an XML configuration file and
 * media technical info. PrepareDirectOutputForVideo checks that the feature is enabled in the file
 * and supported by the firmware. It then waits up to 120 seconds for media info on the same media
 * id and maps width, height and framerate to a system number. It may ask the user in a popup
 * before applying the choice through the plugin firmware bridge. The wait state lives in static
 * fields, so only one preparation should run at a time.
 */
using Assets.Scripts.Business;
using Assets.Scripts.Components.MediaInfo;
using Assets.Scripts.Components.Popups;
using Assets.Scripts.Controllers;
using Assets.Scripts.Models.Popups;
using Assets.Scripts.Models.ViewModel;
using Valvatro.Api.Common;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Helpers.ScreenHelpers
{
    public class DirectOutputHelper
    {
        /// <summary>
        /// When true, PrepareDirectOutputForVideo shows a popup with the media info and lets the
        /// user apply, skip or cancel.
        /// </summary>
        public static bool VerboseMode = false;

        public static string ConfigurationPath = "/sdcard/Android/data/com.brimemex.valvatro/directOutputConfiguration.xml";

        /// <summary>
        /// Holds the system table and lookups used for every choice here, including
        /// AvailableSystems for the popup text.
        /// </summary>
        private static BestSystemLogicDirectOutputHelper _helper = new BestSystemLogicDirectOutputHelper();

        /// <summary>
        /// A width of 0 marks missing info. The framerate must be one of the listed whole numbers;
        /// callers truncate, so 23.976 becomes 23 and 59.94 becomes 59, and both are accepted.
        /// </summary>
        private static bool IsCompatible(int width, int videoFramerate)
        {
            return width != 0
                && new int[] { 23, 24, 25, 29, 30, 50, 59, 60 }.Any(k => k == videoFramerate);
        }

        /// <summary>
        /// Note the argument order: width, framerate, height. An unsupported framerate or a failed
        /// resolution lookup falls back to the AUTO entry; for example, 1920x1080 at 0 fps yields
        /// AUTO.
        /// </summary>
        public static int? GetBestSystem(int width, int videoFramerate, int height)
        {
            if (!IsCompatible(width, videoFramerate))
            {
                return _helper.GetSystem("AUTO");
            }

            var system = _helper.GetSystemDependingOnResolution(width, height, videoFramerate);

            if (system != null)
            {
                return system;
            }

            return _helper.GetSystem("AUTO");
        }

        /// <summary>
        /// Returns null only for missing info; otherwise it goes through GetBestSystem, whose
        /// fallback is AUTO.
        /// </summary>
        public static int? GetBestSytem(TechnicalInfo technicalInfo)
        {
            if (technicalInfo == null)
                return null;

            // The en-GB culture fixes '.' as the decimal separator, so "23.976" parses the same on
            // any device locale; unparseable text becomes 0, which IsCompatible rejects.
            if (!Single.TryParse(technicalInfo.VideoFramerate, NumberStyles.Any, CultureInfo.CreateSpecificCulture("en-GB"), out float framerate))
                framerate = 0;

            return GetBestSystem(technicalInfo.Width, (int)framerate, technicalInfo.Height);
        }

        public static void SetTVSystem(int tvSystem)
        {
            var pluginBridge = new ValvatroPluginFirmwareBridge();
            pluginBridge.SetTvSystem(tvSystem);
        }

        public static void SetTVSystemBack()
        {
            // Applies every ForceResolutionValue found under DirectOutputConfiguration; a missing
            // file, bad XML or a non-integer value is logged and ignored.
            try
            {
                using XmlReader xmlReader = XmlReader.Create(DirectOutputHelper.ConfigurationPath);

                while (xmlReader.Read())
                {
                    if (xmlReader.NodeType == XmlNodeType.Element && xmlReader.Name == "DirectOutputConfiguration")
                    {
                        if (XNode.ReadFrom(xmlReader) is XElement el)
                        {
                            foreach (XElement element in el.Elements())
                            {
                                if (element != null && element.Name == "ForceResolutionValue")
                                {
                                    DirectOutputHelper.SetTVSystem(int.Parse(element.Value));
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Debug.LogError("SetTVSystemBack : Echec lors de la définition du tvsystem => " + e.Message);
            }
        }

        public static bool IsEnabled()
        {
            try
            {
                using XmlReader xmlReader = XmlReader.Create(DirectOutputHelper.ConfigurationPath);

                while (xmlReader.Read())
                {
                    if (xmlReader.NodeType == XmlNodeType.Element && xmlReader.Name == "DirectOutputConfiguration")
                    {
                        if (XNode.ReadFrom(xmlReader) is XElement el)
                        {
                            foreach (XElement element in el.Elements())
                            {
                                if (element != null && element.Name == "ForceResolutionBasedOnLaunchedVideo")
                                {
                                    // The first matching element decides; Boolean.Parse throws on
                                    // anything other than true or false, and the catch turns that
                                    // into false.
                                    return Boolean.Parse(element.Value);
                                }
                            }
                        }
                    }
                }

                return false;
            }
            catch (Exception e)
            {
                Debug.LogError($"Failed to check if DirectOutput is enabled => { e.Message }");
                return false;
            }
        }

        public static void SetTVSystemEmergencyFallback()
        {
            var pluginBridge = new ValvatroPluginFirmwareBridge();

            if (!pluginBridge.IsPlayerDirectOutputAvailable())
                return;

            int tvSystem = pluginBridge.GetTvSystem();
            if (tvSystem != -1 && tvSystem != 0)//si c'est pas 0, c'est que c'était modifié avant par directoutput, on force le retour indépendemment de ui le retour aux valeurs d'origine
            {
                XDocument configDoc = XDocument.Load(DirectOutputHelper.ConfigurationPath);
                // Only children of the document root are searched; without a ForceResolutionValue
                // element the system is not reset, yet the file is still saved.
                foreach (XElement element in configDoc.Root.Elements())
                {
                    if (element != null && element.Name == "ForceResolutionValue")
                    {
                        pluginBridge.SetTvSystem(0);
                        // Writing 0 into the file keeps a later SetTVSystemBack from reapplying
                        // the old value.
                        element.Value = "0";
                    }
                }
                configDoc.Save(DirectOutputHelper.ConfigurationPath);
            }
        }

        public static bool IsAvailableForCurrentPlayer()
        {
            var pluginBridge = new ValvatroPluginFirmwareBridge();
            return pluginBridge.IsPlayerDirectOutputAvailable();
        }

        #region DirectOutput

        public static IEnumerator PrepareDirectOutputForVideo(string contextualMediaPath, Guid mediaId, Action<bool> canContinueResult)
        {
            // When the feature is off or unsupported, playback continues with no change to the TV
            // system.
            if (!DirectOutputHelper.IsEnabled() || !DirectOutputHelper.IsAvailableForCurrentPlayer())
            {
                canContinueResult?.Invoke(true);
                yield break;
            }

            // Resets the shared state and records the media id before subscribing, so only a
            // result for this media ends the wait.
            _lastMediaInfoResult = null;
            _isLastMediaInfoProcessTerminated = false;
            _lastMediaId = mediaId;

            int? bestSystem = null;
            int choice = 0;

            var startTime = DateTime.Now;
            int mediaInfoTimeOutInSeconds = 120;

            MediaInfoObserver.Instance.OnMediaInfoCompleted += GatherDataFromMediaInfoCompletedEvent;

            // Ends when the handler flags a result or after 120 seconds; on timeout
            // _lastMediaInfoResult is still null and no system is chosen.
            yield return new WaitUntil(() => _isLastMediaInfoProcessTerminated || (DateTime.Now - startTime).TotalSeconds > mediaInfoTimeOutInSeconds);

            // Unsubscribed right after the wait, so later media-info events no longer touch the
            // shared fields.
            MediaInfoObserver.Instance.OnMediaInfoCompleted -= GatherDataFromMediaInfoCompletedEvent;

            if (_lastMediaInfoResult?.TechnicalInfo != null)
                bestSystem = GetBestSytem(_lastMediaInfoResult.TechnicalInfo);

            // Choices are 0 to apply and launch, 1 to launch without change, and 2 to cancel.
            // Because choice starts at 0, the best system is still applied if the popup cannot be
            // created or closes without a selection.
            if (VerboseMode)
                yield return GetUserChoiceFromVerboseMode(_lastMediaInfoResult?.TechnicalInfo, bestSystem, k => choice = k);
            else
                choice = 0; // Application et lancement video

            if (choice == 2)
            {
                canContinueResult?.Invoke(false);
                yield break;
            }

            // Choice 0 with no best system continues without touching the TV system, just like
            // choice 1.
            if (choice == 0 && bestSystem != null)
                DirectOutputHelper.SetTVSystem(bestSystem.Value);

            canContinueResult?.Invoke(true);
        }

        private static MediaInfoResultContainer _lastMediaInfoResult;
        private static bool _isLastMediaInfoProcessTerminated;
        private static Guid _lastMediaId;

        private static void GatherDataFromMediaInfoCompletedEvent(MediaInfoResultContainer result)
        {
            // Events for other media are ignored, so a stale analysis cannot end this wait.
            if (_lastMediaId != result.MediaId)
                return;

            _lastMediaInfoResult = result;
            _isLastMediaInfoProcessTerminated = true;
        }

        private static IEnumerator GetUserChoiceFromVerboseMode(TechnicalInfo technicalInfo, int? bestSystem, Action<int> OnChoice = null)
        {
            SimpleFlexibleQuestionPopupComponent confirmPop = null;

            yield return Prefabs.Instance.InstanciatePopupComponentWithGrid<SimpleFlexibleQuestionPopupComponent>("ContextualViews/PopupWindows/OutlinedSimpleFlexibleQuestionPopup", k => confirmPop = k);

            if (confirmPop == null)
                yield break;

            var buttons = new List<SimpleFlexibleQuestionButtonModel>();

            // The apply option is offered only when there is a system to apply.
            if (technicalInfo != null && bestSystem != null)
            {
                buttons.Add(new SimpleFlexibleQuestionButtonModel
                {
                    OnSelected = () => OnChoice?.Invoke(0),
                    AnswerValue = "Apply resolution and launch"
                });
            }

            buttons.Add(new SimpleFlexibleQuestionButtonModel
            {
                OnSelected = () => OnChoice?.Invoke(1),
                AnswerValue = "Launch without setting resolution"
            });

            buttons.Add(new SimpleFlexibleQuestionButtonModel
                {
                    OnSelected = () => OnChoice?.Invoke(2),
                    AnswerValue = "Cancel"
                });

            confirmPop.Init(buttons.ToArray(), "Direct Output : Mediainfo Results", BuildTextFromTechnicalInfos(technicalInfo, bestSystem));

            yield return confirmPop.WaitForClose();
        }

        private static string BuildTextFromTechnicalInfos(TechnicalInfo technicalInfo, int? bestSystem)
        {
            string popText = string.Empty;

            if (technicalInfo == null)
            {
                popText = "Failed to retrieve technical infos.";
                return popText;
            }

            popText = "Technical infos";
            popText += $"\nWidth x Height : {technicalInfo.Width}x{technicalInfo.Height}";
            popText += $"\nFramerate : {technicalInfo.VideoFramerate}";
            popText += $"\nWidth : {technicalInfo.Width}";
            popText += $"\nBest system found => ";

            // With a system, its name is found by reverse search of AvailableSystems for the first
            // entry whose value equals bestSystem.
            if (bestSystem == null)
            {
                popText += "Error while getting best system :(";
            }
            else
                popText +=
                $"Name : {_helper.AvailableSystems.First(k => k.Value == bestSystem).Key}, Associated TVSystem : {bestSystem}";

            return popText;
        }

        #endregion
    }
}
