using UnityEngine;
using UnityEngine.Events;
using Assets.Scripts.Business;

namespace Assets.Scripts.Helpers
{
    public class KceeHelper : MonoBehaviour
    {
        public InputEnum[] keycodes { get; set; }

        public UnityEvent onKc { get; set; }
    }
}
