using UnityEngine;

namespace Assets.Scripts.Controllers.Applications
{
    /// <summary>
    /// The on-screen remote of the players on the network, shown when a video is played remotely.
    /// </summary>
    public class VirtualRemote
    {
        private readonly GameObject _view;

        public VirtualRemote(Transform parent = null)
        {
            _view = new GameObject("VirtualRemote");
            _view.transform.SetParent(parent, false);
            _view.SetActive(false);
        }

        public void HideOrShow(bool show)
        {
            _view.SetActive(show);
        }
    }
}
