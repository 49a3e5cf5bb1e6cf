using System;
using UnityEngine;

namespace Assets.Scripts.Components.ScreenSaver
{
    public class ExternalScreenSaverManagerComponent : MonoBehaviour
    {
        public int GetScreenSaverTimer()
        {
            throw new NotImplementedException();
        }
    }
}
