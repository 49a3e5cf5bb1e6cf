// Stand-in for the outside HTTP services: one HttpListener on 127.0.0.1 that hands each request to the
// service registered under the longest matching path prefix (media server, cloud, update channel, video
// site, global alert, media storage). Each service computes its answers from the request and its data.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Servers
{
    /// <summary>
    /// An answer of a service: status, content type and body.
    /// </summary>
    public class Reply
    {
        public int Status = 200;
        public string ContentType = "application/json";
        public byte[] Body = new byte[0];
        public Dictionary<string, string> Headers = new Dictionary<string, string>();
        /// <summary>Sent without a Content-Length (chunked).</summary>
        public bool Chunked;

        public static Reply Text(string text, string contentType = "application/json", int status = 200)
        {
            return new Reply { Status = status, ContentType = contentType, Body = Encoding.UTF8.GetBytes(text ?? string.Empty) };
        }

        public static Reply NotFound()
        {
            return Text("not found", "text/plain", 404);
        }
    }

    /// <summary>
    /// A request as a service sees it: method, path below the service's prefix, query, headers, body.
    /// </summary>
    public class Request
    {
        public string Method;
        public string Path;
        public Dictionary<string, string> Query = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public Dictionary<string, string> Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public byte[] Body = new byte[0];

        public string BodyText
        {
            get { return Encoding.UTF8.GetString(Body); }
        }
    }

    public class LoopbackServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly Dictionary<string, Func<Request, Reply>> _services = new Dictionary<string, Func<Request, Reply>>();
        private Thread _thread;

        public int Port { get; private set; }

        /// <summary>
        /// Address of the server, ending with a slash: http://127.0.0.1:port/
        /// </summary>
        public string BaseUrl
        {
            get { return "http://127.0.0.1:" + Port + "/"; }
        }

        /// <summary>
        /// Starts listening on the given port, or on a free one when the port is 0.
        /// </summary>
        public LoopbackServer(int port = 0)
        {
            Port = port == 0 ? FreePort() : port;
            _listener.Prefixes.Add(BaseUrl);
            _listener.Start();
            _thread = new Thread(Serve) { IsBackground = true };
            _thread.Start();
        }

        /// <summary>
        /// Hands the requests whose path starts with the prefix (e.g. "cloud/") to the service.
        /// </summary>
        public void Register(string prefix, Func<Request, Reply> service)
        {
            lock (_services)
            {
                _services[prefix.Trim('/')] = service;
            }
        }

        public void Dispose()
        {
            try
            {
                _listener.Stop();
                _listener.Close();
            }
            catch (ObjectDisposedException)
            {
            }
        }

        private static int FreePort()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        private void Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ => Answer(context));
            }
        }

        private void Answer(HttpListenerContext context)
        {
            Reply reply;
            try
            {
                string path = Uri.UnescapeDataString(context.Request.Url.AbsolutePath).Trim('/');
                KeyValuePair<string, Func<Request, Reply>> service;
                lock (_services)
                {
                    service = _services.Where(s => path == s.Key || path.StartsWith(s.Key + "/") || s.Key.Length == 0)
                        .OrderByDescending(s => s.Key.Length).FirstOrDefault();
                }
                if (service.Value == null)
                {
                    reply = Reply.NotFound();
                }
                else
                {
                    Request request = new Request
                    {
                        Method = context.Request.HttpMethod,
                        Path = path.Substring(Math.Min(path.Length, service.Key.Length)).Trim('/')
                    };
                    foreach (string key in context.Request.QueryString.AllKeys.Where(k => k != null))
                    {
                        request.Query[key] = context.Request.QueryString[key];
                    }
                    foreach (string key in context.Request.Headers.AllKeys)
                    {
                        request.Headers[key] = context.Request.Headers[key];
                    }
                    using (MemoryStream body = new MemoryStream())
                    {
                        context.Request.InputStream.CopyTo(body);
                        request.Body = body.ToArray();
                    }
                    reply = service.Value(request) ?? Reply.NotFound();
                }
            }
            catch (Exception e)
            {
                reply = Reply.Text(e.Message, "text/plain", 500);
            }
            try
            {
                context.Response.StatusCode = reply.Status;
                context.Response.ContentType = reply.ContentType;
                foreach (KeyValuePair<string, string> header in reply.Headers)
                {
                    context.Response.Headers[header.Key] = header.Value;
                }
                if (reply.Chunked)
                {
                    context.Response.SendChunked = true;
                }
                else
                {
                    context.Response.ContentLength64 = reply.Body.Length;
                }
                if (context.Request.HttpMethod != "HEAD")
                {
                    context.Response.OutputStream.Write(reply.Body, 0, reply.Body.Length);
                }
                context.Response.Close();
            }
            catch (Exception)
            {
            }
        }
    }
}
