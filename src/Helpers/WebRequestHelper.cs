using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;

namespace Assets.Scripts.Helpers
{
    /// <summary>
    /// Blocking HTTP calls, meant to run off the main thread: GET, or POST when there is a body.
    /// A failed call (no answer, time out, error status) throws.
    /// </summary>
    public class WebRequestHelper
    {
        private static readonly HttpClient Client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };

        /// <summary>
        /// The answer's bytes. timeOut is in milliseconds (0: no limit); user and password, when
        /// given, are sent as basic authentication.
        /// </summary>
        public byte[] GetData(string url, Dictionary<string, string> headers, byte[] body, int timeOut, string user, string password)
        {
            using (var request = new HttpRequestMessage(body == null ? HttpMethod.Get : HttpMethod.Post, url))
            using (var cancel = timeOut > 0 ? new CancellationTokenSource(timeOut) : new CancellationTokenSource())
            {
                if (headers != null)
                {
                    foreach (KeyValuePair<string, string> header in headers)
                    {
                        request.Headers.TryAddWithoutValidation(header.Key, header.Value);
                    }
                }
                if (user != null)
                {
                    request.Headers.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes(user + ":" + password)));
                }
                if (body != null)
                {
                    request.Content = new ByteArrayContent(body);
                    request.Content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
                }
                using (HttpResponseMessage response = Client.Send(request, cancel.Token))
                {
                    response.EnsureSuccessStatusCode();
                    return response.Content.ReadAsByteArrayAsync(cancel.Token).GetAwaiter().GetResult();
                }
            }
        }

        public string GetStringUtf8(string url, Dictionary<string, string> headers = null, byte[] body = null, int timeOut = 0)
        {
            return Encoding.UTF8.GetString(GetData(url, headers, body, timeOut, null, null));
        }
    }
}
