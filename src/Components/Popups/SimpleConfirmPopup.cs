using System;
using System.Collections;
using UnityEngine;

namespace Assets.Scripts.Components.Popups
{
    public class SimpleConfirmPopup : MonoBehaviour
    {
        public void Init(string titleKey, string messageKey)
        {
            throw new NotImplementedException();
        }

        public IEnumerator WaitForClose()
        {
            throw new NotImplementedException();
        }

        public Action OnNo { get; set; }

        public Action OnYes { get; set; }
    }
}
