using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Components.NavigationHelpers;
using Assets.Scripts.Components.ScreenSaver;
using UnityEngine;

namespace Assets.Scripts.Business
{
    /// <summary>
    /// Makes the views that the program loads by prefab path: an object named after the path,
    /// holding a ViewComponent and the asked component, under the popup grid or the given parent.
    /// </summary>
    public class Prefabs : MonoBehaviour
    {
        /// <summary>
        /// The concrete component of the prefabs whose callers ask for an abstract type, by prefab path.
        /// The owner of each abstract type adds its line here.
        /// </summary>
        public static readonly Dictionary<string, Type> ConcreteTypes = new Dictionary<string, Type>
        {
            { "ContextualViews/Crossbar/CrossBar", typeof(Assets.Scripts.Components.Crossbar.CrossBarComponent) },
        };

        private static Prefabs _instance;
        private Transform _popupGrid;
        private Transform _templates;
        private GameObject _screenSaver;

        /// <summary>
        /// The scene's prefabs; one is made when the scene has none.
        /// </summary>
        public static Prefabs Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new GameObject("Prefabs").AddComponent<Prefabs>();
                }
                return _instance;
            }
        }

        void Awake()
        {
            _instance = this;
        }

        /// <summary>
        /// The object that holds the popups.
        /// </summary>
        public Transform PopupGrid
        {
            get
            {
                if (_popupGrid == null)
                {
                    var grid = new GameObject("PopupGrid");
                    grid.transform.SetParent(transform, false);
                    _popupGrid = grid.transform;
                }
                return _popupGrid;
            }
        }

        public IEnumerator InstanciateAssetBundleView<T>(string prefabPath, Transform parent, Action<T> onResult)
        {
            onResult(Create<T>(prefabPath, parent != null ? parent : PopupGrid));
            yield break;
        }

        public IEnumerator InstanciatePopupComponentWithGrid<T>(string prefabPath, Action<T> onResult)
        {
            onResult(Create<T>(prefabPath, PopupGrid));
            yield break;
        }

        private static T Create<T>(string prefabPath, Transform parent)
        {
            Type type;
            if (!ConcreteTypes.TryGetValue(prefabPath, out type) || !typeof(T).IsAssignableFrom(type))
            {
                type = typeof(T);
            }
            if (type.IsAbstract || !typeof(Component).IsAssignableFrom(type))
            {
                Debug.LogError("No component for the prefab " + prefabPath);
                return default(T);
            }
            var go = new GameObject(prefabPath);
            go.transform.SetParent(parent, false);
            go.AddComponent<ViewComponent>();
            return (T)(object)go.AddComponent(type);
        }

        /// <summary>
        /// The screensaver prefab, kept inactive: RootController makes its copies.
        /// </summary>
        public GameObject ScreenSaver
        {
            get
            {
                if (_screenSaver == null)
                {
                    if (_templates == null)
                    {
                        var templates = new GameObject("Templates");
                        templates.SetActive(false);
                        templates.transform.SetParent(transform, false);
                        _templates = templates.transform;
                    }
                    _screenSaver = new GameObject("ScreenSaver");
                    _screenSaver.transform.SetParent(_templates, false);
                    _screenSaver.AddComponent<ScreenSaverComponent>();
                }
                return _screenSaver;
            }
            set { _screenSaver = value; }
        }
    }
}
