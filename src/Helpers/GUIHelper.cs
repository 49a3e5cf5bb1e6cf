using System;
using UnityEngine;

namespace Assets.Scripts.Helpers
{
    public static class GUIHelper
    {
        public static GameObject Instanciate(GameObject prefab, GameObject parent)
        {
            throw new NotImplementedException();
        }
    }
}
