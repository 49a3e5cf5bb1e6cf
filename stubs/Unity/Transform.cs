// Stand-in for the Unity engine (UnityEngine): Transform and RectTransform, the object hierarchy.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        private Transform _parent;

        internal readonly List<Transform> ChildList = new List<Transform>();

        public Transform parent
        {
            get { return _parent; }
        }

        public int childCount
        {
            get { return ChildList.Count; }
        }

        public void SetParent(Transform parent)
        {
            SetParent(parent, true);
        }

        /// <summary>
        /// worldPositionStays is ignored and layout values never change, which is Unity's behavior
        /// for false; with true Unity adjusts local values to keep the world position.
        /// </summary>
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (ReferenceEquals(parent, _parent))
            {
                return;
            }
            for (Transform t = parent; !ReferenceEquals(t, null); t = t._parent)
            {
                if (ReferenceEquals(t, this))
                {
                    Debug.LogError("SetParent: a transform cannot be parented to its own child.");
                    return;
                }
            }
            EngineHost.ChangeHierarchy(gameObject, () => AttachTo(parent));
        }

        // Moves this transform under the parent (or to the roots) without any message.
        internal void AttachTo(Transform parent)
        {
            if (ReferenceEquals(_parent, null))
            {
                EngineHost.Untrack(gameObject);
            }
            else
            {
                _parent.ChildList.RemoveAll(x => ReferenceEquals(x, this));
            }
            _parent = parent;
            if (ReferenceEquals(parent, null))
            {
                EngineHost.Track(gameObject);
            }
            else
            {
                parent.ChildList.Add(this);
            }
        }

        internal void CopyLayoutFrom(Transform source)
        {
            if (this is RectTransform target && source is RectTransform rt)
            {
                target.anchorMin = rt.anchorMin;
                target.anchorMax = rt.anchorMax;
                target.pivot = rt.pivot;
                target.sizeDelta = rt.sizeDelta;
                target.anchoredPosition = rt.anchoredPosition;
            }
        }

        public Transform GetChild(int index)
        {
            // Out-of-range indexes throw ArgumentOutOfRangeException here, a UnityException in
            // Unity.
            return ChildList[index];
        }

        public int GetSiblingIndex()
        {
            // A root transform always gives 0 here; Unity returns its position among the scene's
            // root objects.
            return ReferenceEquals(_parent, null) ? 0 : _parent.ChildList.FindIndex(x => ReferenceEquals(x, this));
        }

        public void SetSiblingIndex(int index)
        {
            // On a root transform this does nothing; Unity reorders the scene's root objects.
            if (ReferenceEquals(_parent, null))
            {
                return;
            }
            _parent.ChildList.RemoveAll(x => ReferenceEquals(x, this));
            int clamped = index < 0 ? 0 : (index > _parent.ChildList.Count ? _parent.ChildList.Count : index);
            _parent.ChildList.Insert(clamped, this);
        }

        public void DetachChildren()
        {
            foreach (Transform child in ChildList.ToArray())
            {
                child.SetParent(null);
            }
        }

        public Transform Find(string n)
        {
            Transform current = this;
            foreach (string part in n.Split('/'))
            {
                Transform next = null;
                foreach (Transform child in current.ChildList)
                {
                    if (child.name == part)
                    {
                        next = child;
                        break;
                    }
                }
                if (ReferenceEquals(next, null))
                {
                    return null;
                }
                current = next;
            }
            return current;
        }

        public IEnumerator GetEnumerator()
        {
            return ChildList.ToArray().GetEnumerator();
        }
    }

    public sealed class RectTransform : Transform
    {
        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);

        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);

        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);

        public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);

        public Vector2 anchoredPosition { get; set; } = Vector2.zero;

        public Vector2 offsetMin
        {
            get
            {
                return new Vector2(anchoredPosition.x - sizeDelta.x * pivot.x, anchoredPosition.y - sizeDelta.y * pivot.y);
            }
            set
            {
                Vector2 offset = value - offsetMin;
                sizeDelta = sizeDelta - offset;
                anchoredPosition = new Vector2(anchoredPosition.x + offset.x * (1f - pivot.x), anchoredPosition.y + offset.y * (1f - pivot.y));
            }
        }

        public Vector2 offsetMax
        {
            get
            {
                return new Vector2(anchoredPosition.x + sizeDelta.x * (1f - pivot.x), anchoredPosition.y + sizeDelta.y * (1f - pivot.y));
            }
            set
            {
                Vector2 offset = value - offsetMax;
                sizeDelta = sizeDelta + offset;
                anchoredPosition = new Vector2(anchoredPosition.x + offset.x * pivot.x, anchoredPosition.y + offset.y * pivot.y);
            }
        }

        public Rect rect
        {
            get
            {
                Vector2 parentSize = Vector2.zero;
                if (parent is RectTransform p)
                {
                    Rect pr = p.rect;
                    parentSize = new Vector2(pr.width, pr.height);
                }
                else if (ReferenceEquals(parent, null) && gameObject.GetComponent<Canvas>() != null)
                {
                    // Any root object with a Canvas takes the whole screen here; in Unity only
                    // screen-space canvases do, sized by the screen divided by the scale factor.
                    return new Rect(-Screen.width * pivot.x, -Screen.height * pivot.y, Screen.width, Screen.height);
                }
                float width = sizeDelta.x + (anchorMax.x - anchorMin.x) * parentSize.x;
                float height = sizeDelta.y + (anchorMax.y - anchorMin.y) * parentSize.y;
                return new Rect(-pivot.x * width, -pivot.y * height, width, height);
            }
        }
    }
}
