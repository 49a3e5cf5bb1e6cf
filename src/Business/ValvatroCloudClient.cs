using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Assets.Scripts.Helpers;
using JsonFx.Json;
using UnityEngine;
using Valvatro.Api.Common.Results;

namespace Assets.Scripts.Business
{
    public static class ValvatroCloudClient
    {
        public static IEnumerator ActivateToken(Guid authKey, string token, string deviceId, Action<ErrorCodeResult> onResult)
        {
            throw new NotImplementedException();
        }

        public static IEnumerator Auth(string email, string password, Action<AuthResult> onResult)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Sends a contact-support request for this device to the cloud; null when the call fails.
        /// </summary>
        public static IEnumerator ContactSupport(Action<ContactSupportResult> onResult)
        {
            ContactSupportResult result = null;
            string url = ValvatroBusiness.Instance.Configuration.CloudUrl + "ContactSupport";
            try
            {
                var request = new Dictionary<string, string>
                {
                    { "DeviceId", ValvatroBusiness.GetDeviceId() },
                    { "ModelName", new ValvatroPluginFirmwareBridge().GetModelName() },
                    { "Version", Application.version }
                };
                byte[] body = Encoding.UTF8.GetBytes(JsonWriter.Serialize(request));
                result = JsonReader.Deserialize<ContactSupportResult>(new WebRequestHelper().GetStringUtf8(url, body: body, timeOut: 30000));
            }
            catch (Exception ex)
            {
                Debug.LogError($"Failed to contact the support at {url}. Exception : {ex.Message}");
            }

            onResult(result);
            yield break;
        }

        public static IEnumerator GetDeviceLicence(Guid authKey, string deviceId, string token, Action<DeviceLicenceResult> onResult)
        {
            throw new NotImplementedException();
        }

        public static IEnumerator IsAlive(Action<IsAliveResult> onResult)
        {
            throw new NotImplementedException();
        }

        public static IEnumerator ValidationCode(string email, string code, Action<ValidationCodeResult> onResult)
        {
            throw new NotImplementedException();
        }
    }
}
