using System;
using System.Collections;
using UnityEngine;

namespace Assets.Scripts.Components.Popups
{
    public class GlobalAlertComponent : MonoBehaviour
    {
        public void Prepare(string content, int alertIndex)
        {
            throw new NotImplementedException();
        }

        public IEnumerator WaitForClose()
        {
            throw new NotImplementedException();
        }
    }
}
