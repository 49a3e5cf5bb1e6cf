using System;
using UnityEngine;

namespace Assets.Scripts.Components.PinCode
{
    public class SimpleFlexiblePinCodeComponent : MonoBehaviour
    {
        public void DestroyThis()
        {
            throw new NotImplementedException();
        }

        public void Init(string titleKey, string disclaimerKey, string cancelTextKey, Action<string> okAction)
        {
            throw new NotImplementedException();
        }

        public event Action OnCancel;
    }
}
