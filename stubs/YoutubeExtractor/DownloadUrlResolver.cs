// Stand-in for the YoutubeExtractor library: reads the streams a video offers from its watch page
// (the player response that the page embeds as "ytInitialPlayerResponse = {...};").
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.Json;

namespace YoutubeExtractor
{
    public class VideoInfo
    {
        public string DownloadUrl { get; set; }

        /// <summary>Height of the picture in lines.</summary>
        public int Resolution { get; set; }
    }

    public class YoutubeParseException : Exception
    {
        public YoutubeParseException(string message, Exception inner = null)
            : base(message, inner)
        {
        }
    }

    public static class DownloadUrlResolver
    {
        private const string Marker = "ytInitialPlayerResponse = ";

        /// <summary>
        /// Fetches the watch page and lists its streams; throws YoutubeParseException when the page
        /// offers none.
        /// </summary>
        public static IEnumerable<VideoInfo> GetDownloadUrls(string videoUrl)
        {
            string page;
            using (var client = new HttpClient())
            {
                page = client.GetStringAsync(videoUrl).GetAwaiter().GetResult();
            }
            int start = page.IndexOf(Marker, StringComparison.Ordinal);
            if (start < 0)
                throw new YoutubeParseException("No player response in the watch page");
            try
            {
                using (var reader = JsonDocument.Parse(page.Substring(start + Marker.Length, page.IndexOf(";</script>", start, StringComparison.Ordinal) - start - Marker.Length)))
                {
                    return reader.RootElement.GetProperty("streamingData").GetProperty("formats").EnumerateArray()
                        .Select(f => new VideoInfo { DownloadUrl = f.GetProperty("url").GetString(), Resolution = f.GetProperty("height").GetInt32() })
                        .ToList();
                }
            }
            catch (Exception e) when (!(e is YoutubeParseException))
            {
                throw new YoutubeParseException("Unreadable player response", e);
            }
        }
    }
}
