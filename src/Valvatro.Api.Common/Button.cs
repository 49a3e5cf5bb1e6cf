using System;

namespace Valvatro.Api.Common
{
    public class Button
    {
        public string Icon { get; set; }

        /// <summary>
        /// The menu that the button opens, or Guid.Empty.
        /// </summary>
        public Guid MenuId { get; set; }

        public SeenState SeenState { get; set; }

        public Guid Id { get; set; }

        /// <summary>
        /// The media's length in seconds, when known.
        /// </summary>
        public int? Duration { get; set; }

        public bool IsAllowedForChildren { get; set; }

        public int Rating100 { get; set; }

        public long? ReleaseDate { get; set; }

        public string Text { get; set; }

        public ButtonType Type { get; set; }

        public string YoutubeVideoId { get; set; }
    }
}
