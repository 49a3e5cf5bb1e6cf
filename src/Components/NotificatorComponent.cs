using System;
using UnityEngine;

namespace Assets.Scripts.Components
{
    public class NotificatorComponent : MonoBehaviour
    {
        public static NotificatorComponent Instance { get; private set; }

        public void Show(string message, NotificationType type)
        {
            throw new NotImplementedException();
        }

        public NotificatorMode Mode { get; set; }
    }
}
