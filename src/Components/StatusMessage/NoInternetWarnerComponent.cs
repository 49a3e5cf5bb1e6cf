using UnityEngine;

namespace Assets.Scripts.Components.StatusMessage
{
    /// <summary>
    /// Tells whether the device reaches a network, and warns once each time the network is lost.
    /// </summary>
    public class NoInternetWarnerComponent : MonoBehaviour
    {
        private bool _warned;

        public static NoInternetWarnerComponent Instance { get; private set; }

        public bool IsInternetActive
        {
            get { return Application.internetReachability != NetworkReachability.NotReachable; }
        }

        void Awake()
        {
            Instance = this;
        }

        void OnDestroy()
        {
            if (Instance == this)
            {
                Instance = null;
            }
        }

        void Update()
        {
            if (IsInternetActive)
            {
                _warned = false;
            }
            else if (!_warned && NotificatorComponent.Instance != null)
            {
                _warned = true;
                NotificatorComponent.Instance.Show("Messages.NoInternet", NotificationType.Warning);
            }
        }
    }
}
