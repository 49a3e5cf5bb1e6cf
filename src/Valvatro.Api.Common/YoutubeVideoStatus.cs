namespace Valvatro.Api.Common
{
    /// <summary>
    /// What the players learnt about one bonus video of a media item, shared through the media server.
    /// </summary>
    public class YoutubeVideoStatus
    {
        public YoutubeBonusType Category { get; set; }

        public string Language { get; set; }

        public YoutubeVideoReadability Readability { get; set; }

        public string ThumbnailUrl { get; set; }

        public string VideoId { get; set; }

        public string VideoTitle { get; set; }
    }
}
