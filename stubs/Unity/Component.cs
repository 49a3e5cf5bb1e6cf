// Stand-in for the Unity engine (UnityEngine): Component, Behaviour and MonoBehaviour.
using System.Collections;

namespace UnityEngine
{
    public class Component : Object
    {
        private GameObject _gameObject;

        // Lifecycle state kept by the engine stand-in.
        internal bool Awoken;
        internal bool Live;
        internal bool Started;
        internal bool StartQueued;

        internal void Attach(GameObject owner)
        {
            _gameObject = owner;
        }

        public GameObject gameObject
        {
            get { return _gameObject; }
        }

        public Transform transform
        {
            get { return _gameObject == null ? null : _gameObject.transform; }
        }

        internal override string GetObjectName()
        {
            return ReferenceEquals(_gameObject, null) ? base.GetObjectName() : _gameObject.name;
        }

        internal override void SetObjectName(string value)
        {
            if (ReferenceEquals(_gameObject, null))
            {
                base.SetObjectName(value);
            }
            else
            {
                _gameObject.name = value;
            }
        }

        public T GetComponent<T>()
        {
            return _gameObject.GetComponent<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return _gameObject.GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return _gameObject.GetComponentInChildren<T>(includeInactive);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return _gameObject.GetComponentsInChildren<T>();
        }
    }

    public class Behaviour : Component
    {
        internal bool EnabledFlag = true;

        public bool enabled
        {
            get { return EnabledFlag; }
            set
            {
                if (EnabledFlag == value)
                {
                    return;
                }
                EnabledFlag = value;
                if (!IsDestroyed && !ReferenceEquals(gameObject, null))
                {
                    EngineHost.Refresh(this);
                }
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        /// <summary>
        /// Only the IEnumerator form exists here; Unity can also start a coroutine by its method
        /// name.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return EngineHost.StartCoroutine(this, routine);
        }

        public void StopAllCoroutines()
        {
            EngineHost.StopAllCoroutines(this);
        }
    }
}
