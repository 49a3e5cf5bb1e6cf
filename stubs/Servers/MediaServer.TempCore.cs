// TEMPORARY (menus branch): a minimal core of the media server stand-in until the core developer's
// MediaServer.cs is merged; it loads the library file and hands requests to the menus part.
using System.IO;
using System.Text.Json.Nodes;

namespace Servers
{
    public partial class MediaServer
    {
        public string LibraryPath { get; private set; }

        public JsonObject Library { get; private set; }

        public MediaServer(LoopbackServer server, string libraryPath)
        {
            LibraryPath = libraryPath;
            ReloadLibrary();
            server.Register("", AnswerMenus);
        }

        public void ReloadLibrary()
        {
            Library = JsonNode.Parse(File.ReadAllText(LibraryPath)).AsObject();
        }

        private static Reply Json(JsonNode node)
        {
            return Reply.Text(node.ToJsonString());
        }
    }
}
