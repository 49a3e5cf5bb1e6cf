using UnityEngine;

namespace Assets.Scripts.Components
{
    /// <summary>
    /// The watermark over the interface: hidden while a video is launched, shown for the credits.
    /// </summary>
    public class WatermarkComponent : MonoBehaviour
    {
        public static WatermarkComponent Instance { get; private set; }

        private void Awake()
        {
            Instance = this;
        }

        public void SwitchToMode(WatermarkMode mode)
        {
            gameObject.SetActive(mode == WatermarkMode.VisisbleForCredits);
        }
    }
}
