/*
 * Lets other code dismiss the screensaver by destroying the object this component sits on.
 */
using UnityEngine;

namespace Assets.Scripts.Components.ScreenSaver
{
    public class ScreenSaverComponent : MonoBehaviour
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
