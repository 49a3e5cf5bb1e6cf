// Stand-in for the players' remote-control API, playback area: StartVideo starts a media on this
// player, or answers "Exist" when that media is the one already playing; a request that names no
// media or no library folder for its path cannot be played ("Failed").
using System;
using System.Collections.Generic;
using System.Text.Json;

namespace Servers
{
    public partial class RemoteControlApi
    {
        private readonly List<Guid> _startedMedia = new List<Guid>();

        /// <summary>The media playing on this player, Guid.Empty when idle.</summary>
        public Guid PlayingMediaId { get; set; }

        /// <summary>The media started through StartVideo, in order.</summary>
        public IReadOnlyList<Guid> StartedMedia
        {
            get
            {
                lock (_startedMedia)
                {
                    return _startedMedia.ToArray();
                }
            }
        }

        partial void RegisterPlaybackRoutes(LoopbackServer server)
        {
            server.Register("StartVideo", StartVideo);
        }

        /// <summary>
        /// POST StartVideo with the start request (media id, database path, its library folder,
        /// media server address and keys).
        /// </summary>
        private Reply StartVideo(Request request)
        {
            Guid mediaId = Guid.Empty;
            bool hasFolder = false;
            try
            {
                using (var json = JsonDocument.Parse(request.BodyText))
                {
                    JsonElement element;
                    if (json.RootElement.TryGetProperty("MediaId", out element))
                        element.TryGetGuid(out mediaId);
                    hasFolder = json.RootElement.TryGetProperty("Folder", out element) && element.ValueKind == JsonValueKind.Object;
                }
            }
            catch (JsonException)
            {
            }
            string answer;
            lock (_startedMedia)
            {
                if (mediaId == Guid.Empty || !hasFolder)
                    answer = "Failed";
                else if (mediaId == PlayingMediaId)
                    answer = "Exist";
                else
                {
                    PlayingMediaId = mediaId;
                    _startedMedia.Add(mediaId);
                    answer = "EverythingOk";
                }
            }
            return Reply.Text("{\"ErrorCode\":\"" + answer + "\"}");
        }
    }
}
