using System;
using UnityEngine;

namespace Assets.Scripts.Components.ScreenSaver
{
    public class ScreenSaverComponent : MonoBehaviour
    {
        public void Kill()
        {
            throw new NotImplementedException();
        }
    }
}
