/*
 * The user's preferences. Several choices, such as the Blu-ray menu behaviour and the subtitle
 * language order, are plain strings rather than enums. Folders starts as an empty list, not null.
 */
using System.Collections.Generic;

namespace Valvatro.Api.Common
{
    public class UserSettings
    {
        public string ArticlesFilters { get; set; }

        public string BluRayMenuLaunchBehaviour { get; set; }

        public IEnumerable<Folder> Folders { get; set; } = new List<Folder>();

        public string InterfaceLanguage { get; set; }

        public bool IsSortBarActivated { get; set; }

        public string Language { get; set; }

        public bool NextEpisode { get; set; }

        public bool SeenStateAuto { get; set; }

        public bool ShowAiSubtitles { get; set; }

        public bool ShowHearingImpairedSubtitles { get; set; }

        public string SubtitlesLanguageOrder { get; set; }

        public int TimeBetweenEpisodes { get; set; }
    }
}
