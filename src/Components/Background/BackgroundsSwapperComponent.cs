using System;
using UnityEngine;

namespace Assets.Scripts.Components.Background
{
    public class BackgroundsSwapperComponent : MonoBehaviour
    {
        public void StopVideoPlayer()
        {
            throw new NotImplementedException();
        }
    }
}
