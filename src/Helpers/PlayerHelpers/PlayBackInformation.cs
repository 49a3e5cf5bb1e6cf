/*
 * Carries the state of one playback launch between the player helper and the options popup, and
 * keeps StartVideoService's current media in step with it: construction announces the display
 * path, and disposal withdraws it unless another launch has replaced it since.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Valvatro.Api.Common;

using Assets.Scripts.Business.Services.StartVideo;
using Assets.Scripts.Helpers.AnalyseHelpers;
using Assets.Scripts.Helpers.PathHelpers;

namespace Assets.Scripts.Helpers.PlayerHelpers
{
    public class PlayBackInformation : IDisposable
    {
        public List<string> DemoTrailersToPlay { get; set; } = new List<string>();
        public DateTime StartTime { get; private set; }
        public string ContextualPath { get; private set; }
        public string MediaToDisplay { get; private set; }
        public Media CurrentMedia { get; private set; }
        public bool IsUrl
        {
            get { return ContextualPath.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || ContextualPath.StartsWith("https://", StringComparison.OrdinalIgnoreCase); }
        }
        public bool IsFileExist
        {
            // A directory passes as well as a file, so folder-based media are accepted.
            get { return File.Exists(ContextualPath) || Directory.Exists(ContextualPath); }
        }
        public MediaFileType MediaFileType { get; set; }
        public PlayBackOptions PlayBackOptions { get; private set; }
        public bool IsLaunchCanceled { get; set; }

        public PlayBackInformation(string contextualPath, 
                                   Media media,
                                   PlayBackOptions playBackOptions)
        {
            // Normalize applies Unicode form C, so composed and decomposed accented names give the
            // same string for later comparisons.
            ContextualPath = contextualPath.Normalize();
            // The database path is converted to its display form, with a removable storage id
            // replaced by the translated label.
            MediaToDisplay = AbstractPathHelper.GetUiPath(media.Path);
            StartVideoService.SetMedia(MediaToDisplay);
            CurrentMedia = media;
            PlayBackOptions = playBackOptions;
            StartTime = DateTime.UtcNow;
        }

        public void Dispose()
        {
            // On supprime le media en train de passer que si il est toujours le media en cours dans le processus
            if (StartVideoService.MediaToDisplay == MediaToDisplay)
                StartVideoService.SetMedia(null);
        }
    }
}
