using Assets.Scripts.Business.Services.StartVideo;
using UnityEngine;

namespace Assets.Scripts.Components.Service
{
    /// <summary>
    /// The program's service on the root object: it records when the external player pauses Unity.
    /// </summary>
    public class ValvatroService : MonoBehaviour
    {
        private void OnApplicationPause(bool pause)
        {
            StartVideoService.UnityIsPaused = pause;
        }
    }
}
