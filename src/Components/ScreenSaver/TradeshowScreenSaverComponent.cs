/*
 * Lets other code dismiss this screensaver by destroying the object it sits on.
 */
using UnityEngine;

namespace Assets.Scripts.Components.ScreenSaver
{
    public class TradeshowScreenSaverComponent : MonoBehaviour
    {
        /// <summary>
        /// Removes the screensaver.
        /// </summary>
        public void Kill()
        {
            Destroy(gameObject);
        }
    }
}
