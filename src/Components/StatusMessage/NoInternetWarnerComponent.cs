using UnityEngine;

namespace Assets.Scripts.Components.StatusMessage
{
    public class NoInternetWarnerComponent : MonoBehaviour
    {
        public static NoInternetWarnerComponent Instance { get; private set; }

        public bool IsInternetActive { get; set; }
    }
}
