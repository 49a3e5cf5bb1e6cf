// Stand-in for the maker's cloud: the alive check and the contact-support messages, kept in memory.
// The licence routes live in a partial file of their own (they always refuse).
using System;
using System.Collections.Generic;
using System.Text.Json;

namespace Servers
{
    public partial class CloudServer
    {
        /// <summary>
        /// A contact-support message as the cloud received it.
        /// </summary>
        public class SupportMessage
        {
            public string DeviceId;
            public string ModelName;
            public string Version;
            public DateTime ReceivedAt;
        }

        private readonly List<SupportMessage> _supportMessages = new List<SupportMessage>();

        /// <summary>
        /// False makes the cloud answer every request as unavailable (503).
        /// </summary>
        public bool Available = true;

        /// <summary>
        /// Address of the cloud, ending with a slash (the configuration's CloudUrl).
        /// </summary>
        public string Url { get; private set; }

        public CloudServer(LoopbackServer server, string prefix = "cloud")
        {
            prefix = prefix.Trim('/');
            Url = server.BaseUrl + prefix + "/";
            server.Register(prefix + "/IsAlive", r => Available ? IsAlive(r) : Unavailable());
            server.Register(prefix + "/ContactSupport", r => Available ? ContactSupport(r) : Unavailable());
            server.Register(prefix + "/Subscription", r => Available ? Subscription(r) : Unavailable());
            RegisterLicenceRoutes(server, prefix);
        }

        partial void RegisterLicenceRoutes(LoopbackServer server, string prefix);

        public IReadOnlyList<SupportMessage> SupportMessages
        {
            get
            {
                lock (_supportMessages)
                {
                    return _supportMessages.ToArray();
                }
            }
        }

        private static Reply Unavailable()
        {
            return Reply.Text("{\"ErrorCode\":\"Error\"}", "application/json", 503);
        }

        private static Reply IsAlive(Request request)
        {
            return Reply.Text(JsonSerializer.Serialize(new { ErrorCode = "None", ServerTime = DateTime.UtcNow }));
        }

        /// <summary>
        /// POST of a JSON body naming the device; the message is kept and acknowledged.
        /// </summary>
        private Reply ContactSupport(Request request)
        {
            if (request.Method != "POST")
            {
                return Reply.Text("{\"ErrorCode\":\"Error\"}", "application/json", 405);
            }
            SupportMessage message = new SupportMessage { ReceivedAt = DateTime.UtcNow };
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(request.BodyText))
                {
                    message.DeviceId = Read(doc.RootElement, "DeviceId");
                    message.ModelName = Read(doc.RootElement, "ModelName");
                    message.Version = Read(doc.RootElement, "Version");
                }
            }
            catch (JsonException)
            {
                return Reply.Text("{\"ErrorCode\":\"Error\"}", "application/json", 400);
            }
            if (string.IsNullOrEmpty(message.DeviceId))
            {
                return Reply.Text("{\"ErrorCode\":\"NoNullValues\"}");
            }
            lock (_supportMessages)
            {
                _supportMessages.Add(message);
            }
            return Reply.Text("{\"ErrorCode\":\"NoError\"}");
        }

        private static string Read(JsonElement element, string name)
        {
            JsonElement value;
            if (element.ValueKind == JsonValueKind.Object && element.TryGetProperty(name, out value) && value.ValueKind == JsonValueKind.String)
            {
                return value.GetString();
            }
            return null;
        }
    }
}
