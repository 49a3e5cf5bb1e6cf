using System;
using UnityEngine;

namespace Assets.Scripts.Components
{
    public class WatermarkComponent : MonoBehaviour
    {
        public static WatermarkComponent Instance { get; private set; }

        public void SwitchToMode(WatermarkMode mode)
        {
            throw new NotImplementedException();
        }
    }
}
