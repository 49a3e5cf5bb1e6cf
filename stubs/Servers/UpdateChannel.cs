// Stand-in for the maker's update channel: for each package, the versions published on each channel
// (Prod, Dev) and their package files, from the data given to it.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace Servers
{
    public class UpdateChannel
    {
        private class Entry
        {
            public string Package;
            public string Version;
            public string Channel;
            public byte[] Bytes;
        }

        private readonly List<Entry> _entries = new List<Entry>();

        /// <summary>
        /// Address of the channel, ending with a slash (the configuration's UpdateUrl).
        /// </summary>
        public string Url { get; private set; }

        public UpdateChannel(LoopbackServer server, string prefix = "update")
        {
            prefix = prefix.Trim('/');
            Url = server.BaseUrl + prefix + "/";
            server.Register(prefix, Serve);
        }

        public void Publish(string package, string version, string channel, byte[] bytes)
        {
            lock (_entries)
            {
                _entries.Add(new Entry { Package = package, Version = version, Channel = channel, Bytes = bytes });
            }
        }

        /// <summary>
        /// versions/{package}: the list of versions with their channel; package/{package}/{version}: the file.
        /// </summary>
        private Reply Serve(Request request)
        {
            string[] parts = request.Path.Split('/');
            lock (_entries)
            {
                if (parts.Length == 2 && parts[0] == "versions")
                {
                    var versions = _entries.Where(e => e.Package == parts[1])
                        .Select(e => new { e.Version, e.Channel }).ToArray();
                    return Reply.Text(JsonSerializer.Serialize(new { Versions = versions }));
                }
                if (parts.Length == 3 && parts[0] == "package")
                {
                    Entry entry = _entries.LastOrDefault(e => e.Package == parts[1] && e.Version == parts[2]);
                    if (entry != null)
                    {
                        return new Reply { ContentType = "application/vnd.android.package-archive", Body = entry.Bytes };
                    }
                }
            }
            return Reply.NotFound();
        }
    }
}
