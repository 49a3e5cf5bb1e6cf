// Stand-in for the maker's media server, playback area: a media by id (its path and the position to
// resume it from) and the bookmark positions the players send.
using System;
using System.Collections.Generic;
using System.Text.Json;

namespace Servers
{
    public partial class MediaServer
    {
        /// <summary>Database path of each media of the library.</summary>
        public Dictionary<Guid, string> MediaPaths = new Dictionary<Guid, string>();

        /// <summary>Position in seconds to resume each media from.</summary>
        public Dictionary<Guid, int> Bookmarks = new Dictionary<Guid, int>();

        public void RegisterPlaybackRoutes(LoopbackServer server)
        {
            server.Register("Media", MediaRoute);
            server.Register("UpdateBookmarkPosition", UpdateBookmarkPositionRoute);
        }

        /// <summary>
        /// GET Media?mediaId=ID: the media with its bookmark, or NotFound.
        /// </summary>
        private Reply MediaRoute(Request request)
        {
            Guid id;
            string path;
            lock (MediaPaths)
            {
                if (!TryMediaId(request, out id) || !MediaPaths.TryGetValue(id, out path))
                    return Reply.Text("{\"ErrorCode\":\"NotFound\"}");
                int bookmark;
                Bookmarks.TryGetValue(id, out bookmark);
                var media = new { Id = id, Path = path, BookmarkVideoPosition = bookmark };
                return Reply.Text(JsonSerializer.Serialize(new { ErrorCode = "EverythingOK", MediaInfo = media }));
            }
        }

        /// <summary>
        /// POST UpdateBookmarkPosition?mediaId=ID&amp;position=SECONDS keeps the position of a known media.
        /// </summary>
        private Reply UpdateBookmarkPositionRoute(Request request)
        {
            Guid id;
            string text;
            int position;
            lock (MediaPaths)
            {
                if (!TryMediaId(request, out id) || !MediaPaths.ContainsKey(id)
                    || !request.Query.TryGetValue("position", out text) || !int.TryParse(text, out position) || position < 0)
                    return Reply.Text("{\"ErrorCode\":\"Failed\"}", "application/json", 400);
                Bookmarks[id] = position;
            }
            return Reply.Text("{\"ErrorCode\":\"EverythingOK\"}");
        }

        private static bool TryMediaId(Request request, out Guid id)
        {
            string text;
            id = Guid.Empty;
            return request.Query.TryGetValue("mediaId", out text) && Guid.TryParse(text, out id);
        }
    }
}
