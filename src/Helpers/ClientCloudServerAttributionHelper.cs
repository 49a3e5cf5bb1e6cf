using System.Collections;
using Assets.Scripts.Business;

namespace Assets.Scripts.Helpers
{
    /// <summary>
    /// Works out which of the maker's servers this client is served by.
    /// </summary>
    public class ClientCloudServerAttributionHelper
    {
        /// <summary>
        /// Address of the update channel attributed to this client, ending with a slash.
        /// </summary>
        public static string UpdateServerUrl { get; private set; }

        public IEnumerator ComputeCloudServerAttribution()
        {
            string url = ValvatroBusiness.Instance.Configuration.UpdateUrl;
            UpdateServerUrl = url.EndsWith("/") ? url : url + "/";
            yield break;
        }
    }
}
