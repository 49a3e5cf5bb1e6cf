// Stand-in for the maker's media server (the library the front end browses and plays): its library is read
// from a JSON file that it is given, its state (settings...) is kept in memory. Each area adds its routes in
// a partial file of its own (MediaServer.<Area>.cs): a method marked [Route("Name")] answers
// http://host:port/<prefix>/Name, and the library model below is extended with partial classes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Servers
{
    /// <summary>
    /// Marks a media server method answering the route (the path below the server's prefix; a
    /// route also answers the paths below it, e.g. "Media" answers "Media/123").
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class RouteAttribute : Attribute
    {
        public RouteAttribute(string path)
        {
            Path = path;
        }

        public string Path { get; private set; }
    }

    public partial class MediaServer
    {
        public static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions
        {
            IncludeFields = true,
            PropertyNameCaseInsensitive = true,
            Converters = { new JsonStringEnumConverter() },
        };

        private readonly Dictionary<string, Func<Request, Reply>> _routes =
            new Dictionary<string, Func<Request, Reply>>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Reads the library file and collects the routes of every partial file.
        /// </summary>
        public MediaServer(string libraryFile)
        {
            Library = JsonSerializer.Deserialize<MediaLibrary>(File.ReadAllText(libraryFile), JsonOptions) ?? new MediaLibrary();
            LibraryFile = libraryFile;
            foreach (MethodInfo method in GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                RouteAttribute route = method.GetCustomAttribute<RouteAttribute>();
                if (route != null)
                {
                    _routes[route.Path.Trim('/')] = (Func<Request, Reply>)method.CreateDelegate(typeof(Func<Request, Reply>), this);
                }
            }
        }

        public MediaLibrary Library { get; private set; }

        /// <summary>
        /// The user settings as last saved (JSON), null before.
        /// </summary>
        public string Settings { get; set; }

        /// <summary>
        /// Answers the requests below the prefix ("" answers every path that no other service takes).
        /// </summary>
        public void Register(LoopbackServer server, string prefix = "")
        {
            server.Register(prefix, Answer);
        }

        /// <summary>
        /// Hands the request to the route that matches its path best; one request at a time.
        /// </summary>
        public Reply Answer(Request request)
        {
            string path = request.Path ?? string.Empty;
            KeyValuePair<string, Func<Request, Reply>> route = _routes
                .Where(r => path.Equals(r.Key, StringComparison.OrdinalIgnoreCase) || path.StartsWith(r.Key + "/", StringComparison.OrdinalIgnoreCase))
                .OrderByDescending(r => r.Key.Length).FirstOrDefault();
            if (route.Value == null)
            {
                return Reply.NotFound();
            }
            lock (this)
            {
                return route.Value(request);
            }
        }

        /// <summary>
        /// A JSON answer.
        /// </summary>
        public static Reply Json(object value)
        {
            return Reply.Text(JsonSerializer.Serialize(value, value == null ? typeof(object) : value.GetType(), JsonOptions));
        }

        /// <summary>
        /// The request's body read as T (default when empty).
        /// </summary>
        public static T Read<T>(Request request)
        {
            return request.Body.Length == 0 ? default(T) : JsonSerializer.Deserialize<T>(request.Body, JsonOptions);
        }

        /// <summary>
        /// An answer holding only an error code (e.g. "NoError", "Failed").
        /// </summary>
        public static Reply Result(string errorCode)
        {
            return Json(new Dictionary<string, string> { { "ErrorCode", errorCode } });
        }

        [Route("SaveSettings")]
        private Reply SaveSettings(Request request)
        {
            try
            {
                using (JsonDocument document = JsonDocument.Parse(request.BodyText))
                {
                    if (document.RootElement.ValueKind != JsonValueKind.Object)
                    {
                        return Result("Failed");
                    }
                }
            }
            catch (JsonException)
            {
                return Result("Failed");
            }
            Settings = request.BodyText;
            return Result("NoError");
        }
    }

    /// <summary>
    /// The library file: menus of buttons, and the media the buttons lead to.
    /// </summary>
    public partial class MediaLibrary
    {
        public List<LibraryMenu> Menus = new List<LibraryMenu>();
        public List<LibraryMedia> Media = new List<LibraryMedia>();
    }

    public partial class LibraryMenu
    {
        public Guid Id;
        public string Code;
        public string Name;
        /// <summary>Title per culture name (e.g. "en-US").</summary>
        public Dictionary<string, string> Titles = new Dictionary<string, string>();
        public List<LibraryButton> Buttons = new List<LibraryButton>();
    }

    public partial class LibraryButton
    {
        public Guid Id;
        public string Text;
        public string Type;
        public string Icon;
        /// <summary>The menu the button opens, or the media it shows.</summary>
        public Guid? MenuId;
        public Guid? MediaId;
    }

    public partial class LibraryMedia
    {
        public Guid Id;
        public string Path;
        /// <summary>Length in seconds.</summary>
        public int? Duration;
        public Dictionary<string, string> Titles = new Dictionary<string, string>();
        public string TvShowName;
        public long? ReleaseDate;
        public int Rating100;
        public int BookmarkVideoPosition;
    }
}
