using System;
using UnityEngine;

namespace Assets.Scripts.Components
{
    public class KeyListenerComponent : MonoBehaviour
    {
        public float GetNormalizedTimer()
        {
            throw new NotImplementedException();
        }

        public void ResetTimer()
        {
            throw new NotImplementedException();
        }
    }
}
