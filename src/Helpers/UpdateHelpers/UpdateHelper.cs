using System;
using System.Collections;
using System.Linq;
using Assets.Scripts.Business;
using Assets.Scripts.Components.NavigationHelpers;
using Assets.Scripts.Components.Popups;
using Assets.Scripts.Controllers;
using JsonFx.Json;
using UnityEngine;
using Valvatro.Api.Common;
using Valvatro.Api.Common.Results;

namespace Assets.Scripts.Helpers.UpdateHelpers
{
    /// <summary>
    /// Checks the update channel for a newer version of the application and offers it.
    /// </summary>
    public class UpdateHelper
    {
        private static UpdateHelper _instance;

        public static UpdateHelper Instance
        {
            get { return _instance ?? (_instance = new UpdateHelper()); }
        }

        /// <summary>
        /// Android package that this helper updates.
        /// </summary>
        public virtual string PackageName
        {
            get { return AppPackages.Application; }
        }

        /// <summary>
        /// Offers the application's update when the channel has a newer version than the running
        /// one, the same way RootController.TestValvatroService offers the service's: nothing in
        /// read-only mode, the Dev channel for an administrator.
        /// </summary>
        public IEnumerator CheckUpdateCoroutine()
        {
            if (ValvatroBusiness.Instance.CurrentBehaviour == ValvatroBehaviourModeEnum.ReadOnly)
            {
                yield break;
            }

            VersionChannel channel = VersionChannel.Prod;
            if (ValvatroBusiness.Instance.CurrentBehaviour == ValvatroBehaviourModeEnum.Administrator)
            {
                channel = VersionChannel.Dev;
            }

            yield return new ClientCloudServerAttributionHelper().ComputeCloudServerAttribution();

            AvailableVersionResult availableVersion = null;
            yield return GetAllVersions(k => availableVersion = k);
            if (availableVersion == null)
            {
                yield break;
            }

            VersionInfo lastVersion = GetLastVersion(channel, availableVersion);
            if (lastVersion == null || CompareVersion(lastVersion.Version, Application.version) != 1)
            {
                yield break;
            }

            SimpleConfirmPopup confirmPop = null;
            yield return Prefabs.Instance.InstanciatePopupComponentWithGrid("ContextualViews/PopupWindows/OutlinedSimpleConfirmBox", (SimpleConfirmPopup result) => confirmPop = result);
            if (confirmPop == null)
            {
                yield break;
            }

            confirmPop.GetComponent<ViewComponent>().ForbidScreenSaver = true;
            confirmPop.OnYes = () =>
            {
                RootController.Instance.InstanciateUpdateController(lastVersion, this);
            };

            confirmPop.Init(Application.productName, "Messages.DownloadUpdate");
            yield return confirmPop.WaitForClose();
        }

        /// <summary>
        /// Compares two dotted versions number by number, a missing number counting as 0: 1 when
        /// the first is newer, -1 when it is older, 0 when they are equal.
        /// </summary>
        public int CompareVersion(string version1, string version2)
        {
            string[] parts1 = (version1 ?? string.Empty).Split('.');
            string[] parts2 = (version2 ?? string.Empty).Split('.');
            for (int i = 0; i < Math.Max(parts1.Length, parts2.Length); i++)
            {
                int number1 = VersionNumber(parts1, i);
                int number2 = VersionNumber(parts2, i);
                if (number1 != number2)
                {
                    return number1 > number2 ? 1 : -1;
                }
            }
            return 0;
        }

        private static int VersionNumber(string[] parts, int index)
        {
            int number;
            return index < parts.Length && int.TryParse(parts[index], out number) ? number : 0;
        }

        /// <summary>
        /// Reads the versions of the package from the update channel; null when it cannot be read.
        /// </summary>
        public IEnumerator GetAllVersions(Action<AvailableVersionResult> onResult)
        {
            AvailableVersionResult result = null;
            string url = GetServerUrl() + "versions/" + PackageName;
            try
            {
                result = JsonReader.Deserialize<AvailableVersionResult>(new WebRequestHelper().GetStringUtf8(url, timeOut: 30000));
            }
            catch (Exception ex)
            {
                Debug.LogError($"Failed to retrieve the versions from {url}. Exception : {ex.Message}");
            }

            onResult(result);
            yield break;
        }

        /// <summary>
        /// The newest version published on the channel, or null when it has none.
        /// </summary>
        public VersionInfo GetLastVersion(VersionChannel channel, AvailableVersionResult availableVersions)
        {
            VersionInfo last = null;
            foreach (VersionInfo version in (availableVersions.Versions ?? new VersionInfo[0]).Where(v => v != null && v.Channel == channel))
            {
                if (last == null || CompareVersion(version.Version, last.Version) == 1)
                {
                    last = version;
                }
            }
            return last;
        }

        /// <summary>
        /// Address of the version's package file on the update channel.
        /// </summary>
        public string GetPackageUrl(VersionInfo version)
        {
            return GetServerUrl() + "package/" + PackageName + "/" + Uri.EscapeDataString(version.Version);
        }

        private static string GetServerUrl()
        {
            return ClientCloudServerAttributionHelper.UpdateServerUrl ?? ValvatroBusiness.Instance.Configuration.UpdateUrl;
        }
    }
}
