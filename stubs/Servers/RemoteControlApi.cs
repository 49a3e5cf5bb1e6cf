// Stand-in for the players' remote-control API (port 8990 on a player): the key presses it receives,
// kept in memory. The playback routes (StartVideo) live in a partial file of their own.
using System.Collections.Generic;

namespace Servers
{
    public partial class RemoteControlApi
    {
        private readonly List<KeyValuePair<string, int>> _presses = new List<KeyValuePair<string, int>>();

        public RemoteControlApi(LoopbackServer server)
        {
            server.Register("Press", Press);
            RegisterPlaybackRoutes(server);
        }

        partial void RegisterPlaybackRoutes(LoopbackServer server);

        /// <summary>
        /// The key presses received, in order: key code and repeat count.
        /// </summary>
        public IReadOnlyList<KeyValuePair<string, int>> Presses
        {
            get
            {
                lock (_presses)
                {
                    return _presses.ToArray();
                }
            }
        }

        /// <summary>
        /// GET Press?key=KEYCODE_X&amp;count=n presses the key n times (1 when no count is given).
        /// </summary>
        private Reply Press(Request request)
        {
            string key;
            request.Query.TryGetValue("key", out key);
            int count = 1;
            string countText;
            if (request.Query.TryGetValue("count", out countText) && !int.TryParse(countText, out count))
            {
                count = 0;
            }
            if (string.IsNullOrEmpty(key) || !key.StartsWith("KEYCODE_") || count < 1)
            {
                return Reply.Text("{\"ErrorCode\":\"Error\"}", "application/json", 400);
            }
            lock (_presses)
            {
                _presses.Add(new KeyValuePair<string, int>(key, count));
            }
            return Reply.Text("{\"ErrorCode\":\"NoError\"}");
        }
    }
}
