using System;
using System.Collections;
using System.Text;
using Assets.Scripts.Helpers;
using JsonFx.Json;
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
        private const int TimeoutMilliseconds = 15000;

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
        /// Sends the request (GET when it is null, else a JSON POST) to the route of the cloud on a
        /// thread while the caller's coroutine yields.
        /// </summary>
        private static IEnumerator Call<T>(string route, object request, Action<T> onResult) where T : class
        {
            string url = ValvatroBusiness.Instance.Configuration.CloudUrl.TrimEnd('/') + "/" + route;
            byte[] body = request == null ? null : Encoding.UTF8.GetBytes(JsonWriter.Serialize(request));
            T result = null;
            yield return new ThreadedMethod(() =>
            {
                try
                {
                    result = JsonReader.Deserialize<T>(new WebRequestHelper().GetStringUtf8(url, body: body, timeOut: TimeoutMilliseconds));
                }
                catch (Exception e)
                {
                    Debug.LogWarning("Cloud " + route + ": " + e.Message);
                }
            }).WaitThreadOver();
            onResult?.Invoke(result);
        }
    }
}
