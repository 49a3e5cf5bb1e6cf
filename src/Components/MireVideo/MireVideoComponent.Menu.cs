using System;
using System.Collections;
using System.IO;
using Assets.Scripts.Business;
using Assets.Scripts.Components.MediaInfo;
using Assets.Scripts.Components.Menu;
using Assets.Scripts.Components.NavigationHelpers;
using Assets.Scripts.Helpers.PlayerHelpers;
using Assets.Scripts.Helpers.ScreenHelpers;
using Valvatro.Api.Common;
using UnityEngine;
using ButtonType = Valvatro.Api.Common.ButtonType;

namespace Assets.Scripts.Components.MireVideo
{
    /// <summary>
    /// What the folder menus do with the component's buttons: a folder shows its menu, an image
    /// opens in the device's viewer, a video is downloaded once then played; Back goes up.
    /// </summary>
    public partial class MireVideoComponent
    {
        /// <summary>
        /// Hands the clicks and the Back key of a folder menu to the component.
        /// </summary>
        public void Join(BaseMenuComponent menu)
        {
            menu.OnButtonClick = Click;
            ViewComponent view = menu.gameObject.AddComponent<ViewComponent>();
            view.DestroyOnCancel = false;
            view.OnCancel.AddListener(Back);
        }

        public void Click(Valvatro.Api.Common.Button button)
        {
            if (button.Type == ButtonType.Folder)
            {
                StartCoroutine(ShowFolder(button.Id));
            }
            else if (button.Type == ButtonType.Image)
            {
                ShowImage(button.Id);
            }
            else
            {
                StartCoroutine(PlayVideo(button.Id));
            }
        }

        /// <summary>
        /// Shows the parent folder's menu again; on the root folder, leaves the test patterns.
        /// </summary>
        public void Back()
        {
            if (!IsOnMainMenu())
            {
                SetPathToParent();
            }
            MenuManagerComponent.Instance.CloseLastMenu();
        }

        /// <summary>
        /// Downloads the video into the persistent MireVideo folder unless it is there, then plays
        /// it with the direct output prepared from its media info.
        /// </summary>
        private IEnumerator PlayVideo(Guid elementId)
        {
            var element = GetElementBasedOnPath(elementId);
            string destination = Path.Combine(BusinessPath.ValvatroPersistentDataPath, "MireVideo", element.Name);

            if (!IsVideoOnLocalStorage(element.Name))
            {
                var downloader = GetComponent<ExternalAssetDownloader>();
                yield return downloader.DownloadVideo(GetPrefix() + element.Path, destination);
                yield return downloader.WaitUntilDownloadFinished();

                // A download started since then also ends this wait: only a file in place plays.
                if (downloader.IsCanceled() || !IsVideoOnLocalStorage(element.Name))
                {
                    yield break;
                }
            }

            _lastMediaId = Guid.NewGuid();
            _isLastMediaInfoProcessTerminated = false;
            bool canContinue = false;
            MediaInfoObserver.Instance.OnMediaInfoCompleted += TechnicalInfoUpdate;
            Coroutine prepare = StartCoroutine(DirectOutputHelper.PrepareDirectOutputForVideo(destination, _lastMediaId, k => canContinue = k));
            MediaInfoObserver.Instance.Observe(destination, _lastMediaId);
            yield return prepare;
            MediaInfoObserver.Instance.OnMediaInfoCompleted -= TechnicalInfoUpdate;

            if (canContinue)
            {
                yield return AbstractPlayerHelper.Instance.PlayVideo(new PlayBackOptions(false, false, false), destination, new Media { Id = _lastMediaId, Path = destination }, null);
            }
        }
    }
}
