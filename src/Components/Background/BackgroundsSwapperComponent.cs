using UnityEngine;

namespace Assets.Scripts.Components.Background
{
    /// <summary>
    /// Background manager whose animated backgrounds run as its coroutines.
    /// </summary>
    public class BackgroundsSwapperComponent : MonoBehaviour
    {
        /// <summary>
        /// Stops the background video so that the player has the decoder to itself.
        /// </summary>
        public void StopVideoPlayer()
        {
            StopAllCoroutines();
        }
    }
}
