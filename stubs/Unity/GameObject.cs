// Stand-in for the Unity engine (UnityEngine): GameObject, its active state and its components.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        private readonly RectTransform _transform;

        internal readonly List<Component> ComponentList = new List<Component>();

        internal bool ActiveSelfFlag = true;

        public GameObject(string name)
            : this(name, true)
        {
            EngineHost.Track(this);
        }

        public GameObject(string name, params Type[] components)
            : this(name)
        {
            foreach (Type type in components)
            {
                AddComponent(type);
            }
        }

        internal GameObject(string name, bool untracked)
        {
            base.SetObjectName(name);
            // Every object gets a RectTransform here; in Unity a new GameObject gets a plain
            // Transform, replaced by a RectTransform only when one is added.
            _transform = new RectTransform();
            _transform.Attach(this);
            ComponentList.Add(_transform);
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public Transform transform
        {
            get { return _transform; }
        }

        public bool activeSelf
        {
            get { return ActiveSelfFlag; }
        }

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = _transform; !ReferenceEquals(t, null); t = t.parent)
                {
                    if (!t.gameObject.ActiveSelfFlag)
                    {
                        return false;
                    }
                }
                return !IsDestroyed;
            }
        }

        public void SetActive(bool value)
        {
            if (ActiveSelfFlag == value)
            {
                return;
            }
            EngineHost.ChangeHierarchy(this, () => ActiveSelfFlag = value);
        }

        internal Component AttachNew(Type type)
        {
            Component component = (Component)Activator.CreateInstance(type, true);
            component.Attach(this);
            ComponentList.Add(component);
            return component;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                return _transform;
            }
            if (componentType.IsAbstract || !typeof(Component).IsAssignableFrom(componentType))
            {
                Debug.LogError("AddComponent: cannot add " + componentType.FullName);
                return null;
            }
            Component component = AttachNew(componentType);
            EngineHost.Refresh(component);
            return component;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in ComponentList)
            {
                if (c is T found && !c.IsDestroyed)
                {
                    return found;
                }
            }
            return default(T);
        }

        public T[] GetComponents<T>()
        {
            List<T> result = new List<T>();
            foreach (Component c in ComponentList)
            {
                if (c is T found && !c.IsDestroyed)
                {
                    result.Add(found);
                }
            }
            return result.ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            List<T> all = new List<T>();
            Collect(this, includeInactive, all);
            return all.Count > 0 ? all[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>()
        {
            List<T> result = new List<T>();
            Collect(this, false, result);
            return result.ToArray();
        }

        private static void Collect<T>(GameObject go, bool includeInactive, List<T> result)
        {
            if (go.IsDestroyed || (!includeInactive && !go.activeInHierarchy))
            {
                return;
            }
            foreach (Component c in go.ComponentList)
            {
                if (c is T found && !c.IsDestroyed)
                {
                    result.Add(found);
                }
            }
            foreach (Transform child in go._transform.ChildList)
            {
                Collect(child.gameObject, includeInactive, result);
            }
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = _transform; !ReferenceEquals(t, null); t = t.parent)
            {
                if (!t.gameObject.activeInHierarchy)
                {
                    continue;
                }
                T found = t.gameObject.GetComponent<T>();
                if (found != null)
                {
                    return found;
                }
            }
            return default(T);
        }

        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            if (name.Contains("/"))
            {
                string[] parts = name.Trim('/').Split('/');
                foreach (GameObject root in EngineHost.RootObjects())
                {
                    if (root.name != parts[0] || !root.activeInHierarchy)
                    {
                        continue;
                    }
                    Transform t = root.transform;
                    for (int i = 1; i < parts.Length && !ReferenceEquals(t, null); i++)
                    {
                        t = t.Find(parts[i]);
                    }
                    if (!ReferenceEquals(t, null) && t.gameObject.activeInHierarchy)
                    {
                        return t.gameObject;
                    }
                }
                return null;
            }
            foreach (GameObject go in EngineHost.AllGameObjects())
            {
                if (go.name == name && go.activeInHierarchy)
                {
                    return go;
                }
            }
            return null;
        }
    }
}
