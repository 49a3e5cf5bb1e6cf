using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Assets.Scripts.Components.Popups
{
    public class SimpleNamer : MonoBehaviour
    {
        public InputField Input { get; set; }

        public void Init(string titleKey, string subtitle, string defaultValue, UnityAction onValidate)
        {
            throw new NotImplementedException();
        }

        public IEnumerator WaitForClose()
        {
            throw new NotImplementedException();
        }
    }
}
