using System;
using System.Collections;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.Tasks;
using UnityEngine;
using Valvatro.Api.Common.Results;

namespace Assets.Scripts.Business
{
    /// <summary>
    /// Calls to the maker's cloud at the configuration's CloudUrl. Each call hands its answer to
    /// onResult, or null when the call failed or the cloud could not be reached.
    /// </summary>
    public static class ValvatroCloudClient
    {
        private static readonly HttpClient Http = new HttpClient { Timeout = TimeSpan.FromSeconds(15) };

        /// <summary>
        /// The cloud writes error codes by name.
        /// </summary>
        private static readonly JsonSerializerOptions Json = new JsonSerializerOptions
        {
            PropertyNameCaseInsensitive = true,
            Converters = { new JsonStringEnumConverter() },
        };

        public static IEnumerator ActivateToken(Guid authKey, string token, string deviceId, Action<ErrorCodeResult> onResult)
        {
            return Call("ActivateToken", new { AuthKey = authKey, Token = token, DeviceId = deviceId }, onResult);
        }

        public static IEnumerator Auth(string email, string password, Action<AuthResult> onResult)
        {
            return Call("Auth", new { Email = email, Password = password }, onResult);
        }

        /// <summary>
        /// Sends a contact-support request for this device to the cloud.
        /// </summary>
        public static IEnumerator ContactSupport(Action<ContactSupportResult> onResult)
        {
            return Call("ContactSupport", new { DeviceId = ValvatroBusiness.GetDeviceId(), ModelName = new ValvatroPluginFirmwareBridge().GetModelName(), Version = Application.version }, onResult);
        }

        public static IEnumerator GetDeviceLicence(Guid authKey, string deviceId, string token, Action<DeviceLicenceResult> onResult)
        {
            return Call("DeviceLicence", new { AuthKey = authKey, DeviceId = deviceId, Token = token }, onResult);
        }

        public static IEnumerator IsAlive(Action<IsAliveResult> onResult)
        {
            return Call<IsAliveResult>("IsAlive", null, onResult);
        }

        public static IEnumerator ValidationCode(string email, string code, Action<ValidationCodeResult> onResult)
        {
            return Call("ValidationCode", new { Email = email, Code = code }, onResult);
        }

        /// <summary>
        /// The subscription of this device: paid, or trial and until when.
        /// </summary>
        public static IEnumerator GetSubscription(Action<SubscriptionResult> onResult)
        {
            return Call("Subscription", new { DeviceId = ValvatroBusiness.GetDeviceId() }, onResult);
        }

        /// <summary>
        /// Sends the request (GET when it is null, else a JSON POST) to the route of the cloud and
        /// waits for the answer without blocking the frames.
        /// </summary>
        private static IEnumerator Call<T>(string route, object request, Action<T> onResult) where T : class
        {
            string url = ValvatroBusiness.Instance.Configuration.CloudUrl.TrimEnd('/') + "/" + route;
            Task<HttpResponseMessage> send = request == null
                ? Http.GetAsync(url)
                : Http.PostAsync(url, new StringContent(JsonSerializer.Serialize(request, Json), Encoding.UTF8, "application/json"));
            while (!send.IsCompleted)
            {
                yield return null;
            }

            T result = null;
            if (send.Status == TaskStatus.RanToCompletion && send.Result.IsSuccessStatusCode)
            {
                Task<string> read = send.Result.Content.ReadAsStringAsync();
                while (!read.IsCompleted)
                {
                    yield return null;
                }
                try
                {
                    result = JsonSerializer.Deserialize<T>(read.Result, Json);
                }
                catch (Exception e)
                {
                    Debug.LogWarning("Cloud " + route + ": unreadable answer: " + e.Message);
                }
            }
            else
            {
                Debug.LogWarning("Cloud " + route + ": " + (send.Exception != null ? send.Exception.GetBaseException().Message : send.Status == TaskStatus.RanToCompletion ? send.Result.StatusCode.ToString() : "no answer"));
            }
            onResult?.Invoke(result);
        }
    }
}
