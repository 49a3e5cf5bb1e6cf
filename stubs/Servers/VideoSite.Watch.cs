// Stand-in for the video site, watch pages: the page of a video embeds its player response with the
// streams offered (one address per height), as the site does; an unknown video gets an
// "unavailable" page without streams.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Servers
{
    public partial class VideoSite
    {
        /// <summary>Heights offered by each video id's watch page.</summary>
        public Dictionary<string, int[]> Streams = new Dictionary<string, int[]>();

        /// <summary>Time the site takes to answer a watch page.</summary>
        public TimeSpan WatchPageDelay = TimeSpan.Zero;

        /// <summary>
        /// GET watch?v=ID: the watch page, whose streams point at videoplayback?v=ID&amp;h=HEIGHT below
        /// the site's address.
        /// </summary>
        public Reply WatchPage(Request request)
        {
            Thread.Sleep(WatchPageDelay);
            string id;
            int[] heights;
            if (!request.Query.TryGetValue("v", out id) || !Streams.TryGetValue(id, out heights))
                return Reply.Text("<html><body>Video unavailable</body></html>", "text/html");
            var formats = string.Join(",", heights.Select(h => $"{{\"url\":\"{Url}videoplayback?v={Uri.EscapeDataString(id)}&h={h}\",\"height\":{h}}}"));
            return Reply.Text($"<html><script>var ytInitialPlayerResponse = {{\"streamingData\":{{\"formats\":[{formats}]}}}};</script></html>", "text/html");
        }
    }
}
