using System;
using UnityEngine;

namespace Assets.Scripts.Components
{
    public class ModulesComponent : MonoBehaviour
    {
        public static ModulesComponent Instance { get; private set; }

        public bool IsCurrentlyFocused()
        {
            throw new NotImplementedException();
        }
    }
}
