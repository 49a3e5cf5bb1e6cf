// Stand-in for the Unity engine (UnityEngine): Object, with Unity's destroyed-equals-null comparison, Destroy and Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        private string _name = string.Empty;

        internal bool IsDestroyed { get; set; }

        public string name
        {
            get { return GetObjectName(); }
            set { SetObjectName(value); }
        }

        internal virtual string GetObjectName()
        {
            return _name;
        }

        internal virtual void SetObjectName(string value)
        {
            _name = value;
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        public override bool Equals(object other)
        {
            Object o = other as Object;
            if (other != null && ReferenceEquals(o, null))
            {
                return false;
            }
            return this == o;
        }

        private static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || o.IsDestroyed;
        }

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = IsNull(x);
            bool yNull = IsNull(y);
            if (xNull || yNull)
            {
                return xNull && yNull;
            }
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y)
        {
            return !(x == y);
        }

        public static void Destroy(Object obj)
        {
            Destroy(obj, 0f);
        }

        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj))
            {
                return;
            }
            EngineHost.MarkForDestroy(obj, Math.Max(0f, t));
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            // Only components are matched, so asking for GameObject gives null here, while Unity's
            // FindObjectOfType<GameObject>() returns an active GameObject.
            foreach (GameObject go in EngineHost.AllGameObjects())
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                foreach (Component c in go.ComponentList)
                {
                    if (c is T found && !c.IsDestroyed)
                    {
                        return found;
                    }
                }
            }
            return null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<T> result = new List<T>();
            // Likewise only components are collected, so FindObjectsOfType<GameObject>() gives an
            // empty array here, unlike Unity, which returns all active GameObjects.
            foreach (GameObject go in EngineHost.AllGameObjects())
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                foreach (Component c in go.ComponentList)
                {
                    if (c is T found && !c.IsDestroyed)
                    {
                        result.Add(found);
                    }
                }
            }
            return result.ToArray();
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Cloner.Clone(original, parent);
        }
    }

    // Copies an object tree the way Instantiate does: serialized fields (public or [SerializeField]) are copied,
    // references to objects inside the copied tree point to their copies, events start empty.
    internal static class Cloner
    {
        public static Object Clone(Object original, Transform parent)
        {
            if (ReferenceEquals(original, null) || original.IsDestroyed)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject sourceRoot;
            if (original is GameObject go)
            {
                sourceRoot = go;
            }
            else if (original is Component component)
            {
                sourceRoot = component.gameObject;
            }
            else
            {
                Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
                Dictionary<object, object> plain = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
                CopyFields(original, copy, typeof(Object), plain);
                copy.name = original.name + "(Clone)";
                return copy;
            }

            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
            GameObject cloneRoot = CloneObject(sourceRoot, map, pairs);
            cloneRoot.name = sourceRoot.name + "(Clone)";
            foreach (KeyValuePair<Component, Component> pair in pairs)
            {
                if (pair.Key is Transform sourceTransform)
                {
                    ((Transform)pair.Value).CopyLayoutFrom(sourceTransform);
                    continue;
                }
                CopyFields(pair.Key, pair.Value, typeof(MonoBehaviour), map);
                if (pair.Key is Behaviour sb)
                {
                    ((Behaviour)pair.Value).EnabledFlag = sb.EnabledFlag;
                }
            }
            EngineHost.Track(cloneRoot);
            if (!ReferenceEquals(parent, null))
            {
                cloneRoot.transform.AttachTo(parent);
            }
            EngineHost.RefreshTree(cloneRoot);
            return (Object)map[original];
        }

        private static GameObject CloneObject(GameObject source, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            GameObject copy = new GameObject(source.name, true);
            copy.ActiveSelfFlag = source.activeSelf;
            map[source] = copy;
            foreach (Component c in source.ComponentList)
            {
                Component cc;
                if (c is Transform)
                {
                    cc = copy.transform;
                }
                else
                {
                    cc = copy.AttachNew(c.GetType());
                }
                map[c] = cc;
                pairs.Add(new KeyValuePair<Component, Component>(c, cc));
            }
            foreach (Transform child in source.transform.ChildList)
            {
                GameObject childCopy = CloneObject(child.gameObject, map, pairs);
                childCopy.transform.AttachTo(copy.transform);
            }
            return copy;
        }

        private static void CopyFields(object source, object target, Type stopAt, Dictionary<object, object> map)
        {
            for (Type t = source.GetType(); t != null && t != stopAt && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!IsSerialized(f))
                    {
                        continue;
                    }
                    object value;
                    if (TryCopyValue(f.GetValue(source), f.FieldType, map, out value))
                    {
                        f.SetValue(target, value);
                    }
                }
            }
        }

        private static bool IsSerialized(FieldInfo f)
        {
            if (f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsLiteral || f.IsInitOnly)
            {
                return false;
            }
            if (f.IsPublic)
            {
                return true;
            }
            string ns = f.DeclaringType.Namespace ?? string.Empty;
            if (f.DeclaringType.Assembly == typeof(Object).Assembly && (ns == "UnityEngine" || ns.StartsWith("UnityEngine.", StringComparison.Ordinal)))
            {
                // The engine's own components keep their state in serialized fields.
                return true;
            }
            return f.GetCustomAttribute<SerializeField>() != null;
        }

        private static bool TryCopyValue(object value, Type declared, Dictionary<object, object> map, out object result)
        {
            result = value;
            if (typeof(Events.UnityEventBase).IsAssignableFrom(declared))
            {
                Type eventType = value != null ? value.GetType() : declared;
                result = eventType.IsAbstract ? null : Activator.CreateInstance(eventType, true);
                return true;
            }
            // A null value stays null in the copy; Unity's serializer has no null for strings,
            // arrays, lists or [Serializable] classes and gives the clone an empty string, an
            // empty collection or a new instance of the declared type.
            if (value == null)
            {
                return declared.IsValueType || declared == typeof(string) || typeof(Object).IsAssignableFrom(declared)
                    || declared.IsArray || IsList(declared) || IsPlainSerializable(declared);
            }
            if (value is Object o)
            {
                object mapped;
                result = map.TryGetValue(o, out mapped) ? mapped : o;
                return true;
            }
            Type type = value.GetType();
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal))
            {
                return true;
            }
            if (type.IsArray)
            {
                Array source = (Array)value;
                Array copy = Array.CreateInstance(type.GetElementType(), source.Length);
                for (int i = 0; i < source.Length; i++)
                {
                    object item;
                    TryCopyValue(source.GetValue(i), type.GetElementType(), map, out item);
                    copy.SetValue(item, i);
                }
                result = copy;
                return true;
            }
            if (IsList(type))
            {
                IList source = (IList)value;
                IList copy = (IList)Activator.CreateInstance(type);
                Type itemType = type.GetGenericArguments()[0];
                foreach (object element in source)
                {
                    object item;
                    TryCopyValue(element, itemType, map, out item);
                    copy.Add(item);
                }
                result = copy;
                return true;
            }
            // Any struct is copied whole, whatever its attributes, and Object references inside it
            // are not remapped; Unity copies a custom struct only if it is [Serializable], field
            // by field, pointing references at the clone's objects.
            if (type.IsValueType)
            {
                return true;
            }
            // The copy takes the value's runtime type; Unity's serializer uses the field's
            // declared type, so a derived instance in a base-typed field becomes a base instance
            // in Unity's clone.
            if (IsPlainSerializable(type))
            {
                object copy = Activator.CreateInstance(type, true);
                CopyFields(value, copy, typeof(object), map);
                result = copy;
                return true;
            }
            return false;
        }

        private static bool IsList(Type type)
        {
            return type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>);
        }

        private static bool IsPlainSerializable(Type type)
        {
            return type.IsClass && type.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(type)
                && type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;
        }
    }
}
