using System;
using System.Collections;
using UnityEngine;

namespace Assets.Scripts.Business
{
    public class Prefabs
    {
        public static Prefabs Instance { get; private set; }

        public IEnumerator InstanciateAssetBundleView<T>(string prefabPath, Transform parent, Action<T> onResult)
        {
            throw new NotImplementedException();
        }

        public IEnumerator InstanciatePopupComponentWithGrid<T>(string prefabPath, Action<T> onResult)
        {
            throw new NotImplementedException();
        }

        public GameObject ScreenSaver { get; set; }
    }
}
