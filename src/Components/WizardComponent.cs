using System;
using System.Collections;
using UnityEngine;

namespace Assets.Scripts.Components
{
    public class WizardComponent : MonoBehaviour
    {
        public IEnumerator Show(WizardEnum[] steps)
        {
            throw new NotImplementedException();
        }
    }
}
