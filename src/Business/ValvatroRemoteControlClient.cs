using System;
using System.Collections;
using Assets.Scripts.Helpers;
using JsonFx.Json;
using Valvatro.Api.Common;
using Valvatro.Api.Common.Results;

namespace Assets.Scripts.Business
{
    /// <summary>
    /// Client of a player's remote-control API.
    /// </summary>
    public static class ValvatroRemoteControlClient
    {
        /// <summary>
        /// Presses the key count times on the target player; the result has ErrorCode.Error when
        /// the player cannot be reached.
        /// </summary>
        public static IEnumerator Press(string keyCode, int count, Action<ErrorCodeResult> onResult)
        {
            ErrorCodeResult result;
            string url = $"http://{Target}:{ValvatroBusiness.Instance.Configuration.RemoteControlPort}/Press?key={Uri.EscapeDataString(keyCode)}&count={count}";
            try
            {
                result = JsonReader.Deserialize<ErrorCodeResult>(new WebRequestHelper().GetStringUtf8(url, timeOut: 5000));
            }
            catch (Exception ex)
            {
                Debug.LogError($"Failed to press {keyCode} on {Target}. Exception : {ex.Message}");
                result = new ErrorCodeResult { ErrorCode = ErrorCode.Error };
            }

            if (onResult != null)
            {
                onResult(result);
            }
            yield break;
        }

        /// <summary>
        /// Address of the player that the remote-control calls go to.
        /// </summary>
        public static string Target { get; set; }
    }
}
