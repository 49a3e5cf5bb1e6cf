using System;
using UnityEngine;

namespace Assets.Scripts.Components.ScreenSaver
{
    public class TradeshowScreenSaverComponent : MonoBehaviour
    {
        public void Kill()
        {
            throw new NotImplementedException();
        }
    }
}
