// Stand-in for the maker's global alert file: a plain text file served as given; none when no text is set.
namespace Servers
{
    public class GlobalAlertFile
    {
        /// <summary>
        /// Content of the file; null when the file does not exist (404).
        /// </summary>
        public string Text;

        /// <summary>
        /// Address of the file (the configuration's GlobalAlertUrl).
        /// </summary>
        public string Url { get; private set; }

        public GlobalAlertFile(LoopbackServer server, string prefix = "globalalert")
        {
            prefix = prefix.Trim('/');
            Url = server.BaseUrl + prefix + "/GlobalAlert";
            server.Register(prefix + "/GlobalAlert", r => Text == null ? Reply.NotFound() : Reply.Text(Text, "text/plain; charset=utf-8"));
        }
    }
}
