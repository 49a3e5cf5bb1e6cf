using UnityEngine;

namespace Assets.Scripts.Components.ScreenSaver
{
    /// <summary>
    /// Gives the screensaver timer set on the scene by an external screensaver manager.
    /// </summary>
    public class ExternalScreenSaverManagerComponent : MonoBehaviour
    {
        [SerializeField]
        private int _screenSaverTimer = -1;

        /// <summary>
        /// Seconds of inactivity before the screensaver; -1 when the manager gives none.
        /// </summary>
        public int GetScreenSaverTimer()
        {
            return _screenSaverTimer;
        }
    }
}
