using UnityEngine;

namespace Assets.Scripts.Components.StatusMessage
{
    /// <summary>
    /// Tells whether the device reaches a network, and warns once each time the network is lost.
    /// </summary>
    public class NoInternetWarnerComponent : MonoBehaviour
    {
        private bool _warned;

        private static NoInternetWarnerComponent _instance;

        /// <summary>
        /// The scene's warner; one is made when the scene has none.
        /// </summary>
        public static NoInternetWarnerComponent Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new GameObject("NoInternetWarner").AddComponent<NoInternetWarnerComponent>();
                }
                return _instance;
            }
        }

        public bool IsInternetActive
        {
            get { return Application.internetReachability != NetworkReachability.NotReachable; }
        }

        void Awake()
        {
            _instance = this;
        }

        void Update()
        {
            if (IsInternetActive)
            {
                _warned = false;
            }
            else if (!_warned)
            {
                _warned = true;
                NotificatorComponent.Instance.Show("Messages.NoInternet", NotificationType.Warning);
            }
        }
    }
}
