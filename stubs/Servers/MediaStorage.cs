// Stand-in for the media storage (https://media-storage.example/): a static file server over a folder
// given to it, holding the test-pattern catalogue (index.xml files) with its videos and pictures.
// GET answers a file, HEAD its headers (Content-Length), anything missing 404.
using System.IO;

namespace Servers
{
    public class MediaStorage
    {
        private readonly string _folder;

        /// <summary>
        /// When false, the files are sent chunked, without a Content-Length, as a streaming server does.
        /// </summary>
        public bool SendsLength = true;

        /// <summary>
        /// Address of the storage's root, ending with a slash (the configuration's MediaStorageUrl).
        /// </summary>
        public string Url { get; private set; }

        public MediaStorage(LoopbackServer server, string folder, string prefix = "media-storage")
        {
            _folder = Path.GetFullPath(folder);
            prefix = prefix.Trim('/');
            Url = server.BaseUrl + prefix + "/";
            server.Register(prefix, Answer);
        }

        private Reply Answer(Request request)
        {
            string path = Path.GetFullPath(Path.Combine(_folder, request.Path));
            if ((request.Method != "GET" && request.Method != "HEAD") || !path.StartsWith(_folder) || !File.Exists(path))
            {
                return Reply.NotFound();
            }
            string type = path.EndsWith(".xml") ? "text/xml; charset=utf-8" : "application/octet-stream";
            return new Reply { ContentType = type, Body = File.ReadAllBytes(path), Chunked = !SendsLength };
        }
    }
}
