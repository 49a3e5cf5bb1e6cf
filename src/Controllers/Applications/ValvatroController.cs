using System;
using System.Collections;
using UnityEngine;
using Valvatro.Api.Common;

namespace Assets.Scripts.Controllers.Applications
{
    public class ValvatroController : AbstractApplicationController
    {
        public static ValvatroController Instance { get; private set; }

        public IEnumerator ChangeSeenStateCoroutine(Valvatro.Api.Common.Button button, SeenState seenState)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Fetches the collection as CSV from the media server and saves it under the persistent
        /// path; the user is told where, or that it failed.
        /// </summary>
        public void SendCollectionCsv()
        {
            StartCoroutine(SendCollectionCsvCoroutine());
        }

        private IEnumerator SendCollectionCsvCoroutine()
        {
            string csv = null;
            var url = MediaServerUrl("Collection/Csv") + "?collection=" + Uri.EscapeDataString(Business.ValvatroBusiness.Instance.Collection ?? "");
            var request = new Helpers.ThreadedMethod(() => csv = new Helpers.WebRequestHelper().GetStringUtf8(url, null, null, 30000));
            yield return request.WaitThreadOver();
            if (string.IsNullOrEmpty(csv))
            {
                Components.NotificatorComponent.Instance.Show(Components.LocalizationComponent.TranslateText("SettingsTabOptions.CollectionCsvFailed"), Components.NotificationType.Error);
                yield break;
            }
            var path = System.IO.Path.Combine(Business.BusinessPath.ValvatroPersistentDataPath, "Collection.csv");
            System.IO.File.WriteAllText(path, csv);
            Components.NotificatorComponent.Instance.Show(Components.LocalizationComponent.TranslateText("SettingsTabOptions.CollectionCsvSaved", path), Components.NotificationType.Information);
        }

        /// <summary>
        /// Asks the media server to run one of its tasks (RefreshMedias: its media are sorted again
        /// with the saved settings).
        /// </summary>
        public void StartTask(TaskType taskType)
        {
            var url = MediaServerUrl("Task/Start") + "?task=" + taskType;
            StartCoroutine(new Helpers.ThreadedMethod(() => new Helpers.WebRequestHelper().GetStringUtf8(url, null, null, 30000)).WaitThreadOver());
        }

        private static string MediaServerUrl(string route)
        {
            var configuration = Business.ValvatroBusiness.Instance.Configuration;
            return "http://" + configuration.Ip + ":" + configuration.Port + "/" + route;
        }

        public AnimatedBackgroundManager AnimatedBackgroundManager { get; set; }

        public MonoBehaviour BackgroundManager { get; set; }

        public Transform ForegroundSection { get; set; }

        public VirtualRemote VirtualRemote { get; set; }
    }
}
