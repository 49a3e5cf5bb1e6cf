// Stand-in for the Unity engine (UnityEngine): the host's side, which runs frames, messages, coroutines and destruction.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static partial class EngineHost
    {
        private static readonly List<GameObject> Roots = new List<GameObject>();
        private static readonly List<Component> PendingStart = new List<Component>();
        private static readonly List<KeyValuePair<Object, double>> PendingDestroy = new List<KeyValuePair<Object, double>>();
        private static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        private static readonly Dictionary<(Type, string, int), MethodInfo> Messages = new Dictionary<(Type, string, int), MethodInfo>();

        /// <summary>True once the program called Application.Quit.</summary>
        public static bool QuitRequested
        {
            get { return Application.QuitFlag; }
        }

        /// <summary>Runs one frame: Time, Input, Start, Update, coroutine steps, Start of the components added meanwhile, destruction.</summary>
        public static void RunFrame(float deltaTime)
        {
            Time.Advance(deltaTime);
            Input.BeginFrame();
            RunStarts();
            // Update is the only per-frame message sent here, whereas Unity also sends FixedUpdate
            // and LateUpdate to enabled scripts.
            RunMessage("Update");
            StepCoroutines();
            RunStarts();
            ProcessDestroy();
            Input.EndFrame();
        }

        /// <summary>Runs frames of deltaTime until the given number of seconds of game time has passed.</summary>
        public static void RunFrames(float seconds, float deltaTime = 0.1f)
        {
            double end = Time.Now + seconds - 1e-6;
            do
            {
                RunFrame(deltaTime);
            }
            while (Time.Now < end);
        }

        /// <summary>Runs frames until the condition holds (checked before each frame); false when maxSeconds passed first.</summary>
        public static bool RunUntil(Func<bool> condition, float maxSeconds, float deltaTime = 0.1f)
        {
            double end = Time.Now + maxSeconds - 1e-6;
            while (!condition())
            {
                if (Time.Now >= end)
                {
                    return false;
                }
                RunFrame(deltaTime);
            }
            return true;
        }

        /// <summary>The key is down (GetKeyDown, anyKeyDown) during the next frame.</summary>
        public static void PressKey(KeyCode key)
        {
            Input.Press(key);
        }

        /// <summary>Sends OnApplicationPause(paused) to every live component of the active objects.</summary>
        public static void SendApplicationPause(bool paused)
        {
            Broadcast("OnApplicationPause", paused);
        }

        /// <summary>Sends OnApplicationFocus(focused) to every live component of the active objects.</summary>
        public static void SendApplicationFocus(bool focused)
        {
            Broadcast("OnApplicationFocus", focused);
        }

        /// <summary>Forgets every object (no message sent) and resets Time, Input, Application, Screen,
        /// SystemInfo, the Debug log, the AndroidJavaClass registry and EventSystem.current.</summary>
        public static void Reset()
        {
            foreach (GameObject go in AllGameObjects())
            {
                foreach (Component c in go.ComponentList)
                {
                    c.IsDestroyed = true;
                }
                go.IsDestroyed = true;
            }
            Roots.Clear();
            PendingStart.Clear();
            PendingDestroy.Clear();
            Coroutines.Clear();
            Time.Reset();
            Input.Reset();
            Application.Reset();
            Screen.Reset();
            SystemInfo.Reset();
            Debug.Reset();
            AndroidJavaClass.ClearRegistry();
            UnityEngine.EventSystems.EventSystem.current = null;
        }

        /// <summary>The root objects (no parent), live ones, in creation order.</summary>
        public static IReadOnlyList<GameObject> RootObjects()
        {
            return Roots.ToArray();
        }

        /// <summary>Every live object, depth first from the roots.</summary>
        public static List<GameObject> AllGameObjects()
        {
            List<GameObject> result = new List<GameObject>();
            foreach (GameObject root in Roots.ToArray())
            {
                AddSubtree(root, result);
            }
            return result;
        }

        private static void AddSubtree(GameObject go, List<GameObject> result)
        {
            result.Add(go);
            foreach (Transform child in go.transform.ChildList)
            {
                AddSubtree(child.gameObject, result);
            }
        }

        internal static void Track(GameObject go)
        {
            if (!go.IsDestroyed && !Roots.Exists(x => ReferenceEquals(x, go)) && ReferenceEquals(go.transform.parent, null))
            {
                Roots.Add(go);
            }
        }

        internal static void Untrack(GameObject go)
        {
            Roots.RemoveAll(x => ReferenceEquals(x, go));
        }

        // ---- messages and lifecycle ----

        private static MethodInfo FindMessage(Type type, string name, int argCount)
        {
            (Type, string, int) key = (type, name, argCount);
            MethodInfo method;
            if (Messages.TryGetValue(key, out method))
            {
                return method;
            }
            for (Type t = type; t != null && t != typeof(Component); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == name && m.GetParameters().Length == argCount && !m.IsGenericMethodDefinition)
                    {
                        method = m;
                        break;
                    }
                }
                if (method != null)
                {
                    break;
                }
            }
            Messages[key] = method;
            return method;
        }

        internal static object Send(Component target, string name, params object[] args)
        {
            MethodInfo method = FindMessage(target.GetType(), name, args.Length);
            if (method == null)
            {
                return null;
            }
            try
            {
                return method.Invoke(target, args.Length == 0 ? null : args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
        }

        // Brings a component's Awake / OnEnable / OnDisable state in line with its object and its enabled flag.
        internal static void Refresh(Component c)
        {
            if (c.IsDestroyed || ReferenceEquals(c.gameObject, null))
            {
                return;
            }
            if (!c.gameObject.activeInHierarchy)
            {
                if (c.Live)
                {
                    c.Live = false;
                    Send(c, "OnDisable");
                }
                return;
            }
            if (!c.Awoken)
            {
                c.Awoken = true;
                Send(c, "Awake");
                if (c.IsDestroyed || !c.gameObject.activeInHierarchy)
                {
                    return;
                }
            }
            bool wanted = !(c is Behaviour b) || b.EnabledFlag;
            if (wanted && !c.Live)
            {
                c.Live = true;
                Send(c, "OnEnable");
                if (!c.Started && !c.StartQueued && c is MonoBehaviour)
                {
                    c.StartQueued = true;
                    PendingStart.Add(c);
                }
            }
            else if (!wanted && c.Live)
            {
                c.Live = false;
                Send(c, "OnDisable");
            }
        }

        internal static void RefreshTree(GameObject go)
        {
            List<GameObject> subtree = new List<GameObject>();
            AddSubtree(go, subtree);
            foreach (GameObject g in subtree)
            {
                foreach (Component c in g.ComponentList.ToArray())
                {
                    Refresh(c);
                }
            }
        }

        // Applies a change of active state or parent, then sends the messages of the objects whose activeInHierarchy changed.
        internal static void ChangeHierarchy(GameObject go, Action change)
        {
            List<GameObject> subtree = new List<GameObject>();
            AddSubtree(go, subtree);
            bool[] before = new bool[subtree.Count];
            for (int i = 0; i < subtree.Count; i++)
            {
                before[i] = subtree[i].activeInHierarchy;
            }
            change();
            for (int i = 0; i < subtree.Count; i++)
            {
                GameObject g = subtree[i];
                if (g.IsDestroyed || g.activeInHierarchy == before[i])
                {
                    continue;
                }
                if (before[i])
                {
                    StopCoroutinesOf(g);
                }
                foreach (Component c in g.ComponentList.ToArray())
                {
                    Refresh(c);
                }
            }
        }

        private static void RunStarts()
        {
            if (PendingStart.Count == 0)
            {
                return;
            }
            Component[] pending = PendingStart.ToArray();
            PendingStart.Clear();
            foreach (Component c in pending)
            {
                if (c.IsDestroyed || c.Started)
                {
                    continue;
                }
                if (!c.Live)
                {
                    c.StartQueued = false;
                    continue;
                }
                c.Started = true;
                c.StartQueued = false;
                object result = Send(c, "Start");
                if (result is IEnumerator routine && c is MonoBehaviour mb && !mb.IsDestroyed)
                {
                    mb.StartCoroutine(routine);
                }
            }
        }

        private static void RunMessage(string name)
        {
            foreach (GameObject go in AllGameObjects())
            {
                if (go.IsDestroyed || !go.activeInHierarchy)
                {
                    continue;
                }
                foreach (Component c in go.ComponentList.ToArray())
                {
                    if (c is MonoBehaviour && c.Live && c.Started && !c.IsDestroyed && go.activeInHierarchy)
                    {
                        Send(c, name);
                    }
                }
            }
        }

        private static void Broadcast(string name, object arg)
        {
            foreach (GameObject go in AllGameObjects())
            {
                if (go.IsDestroyed || !go.activeInHierarchy)
                {
                    continue;
                }
                foreach (Component c in go.ComponentList.ToArray())
                {
                    if (c is MonoBehaviour && c.Live && !c.IsDestroyed)
                    {
                        Send(c, name, arg);
                    }
                }
            }
        }

        // ---- destruction ----

        internal static void MarkForDestroy(Object obj, float delay)
        {
            PendingDestroy.Add(new KeyValuePair<Object, double>(obj, Time.Now + delay));
        }

        private static void ProcessDestroy()
        {
            if (PendingDestroy.Count == 0)
            {
                return;
            }
            List<KeyValuePair<Object, double>> due = new List<KeyValuePair<Object, double>>();
            for (int i = PendingDestroy.Count - 1; i >= 0; i--)
            {
                if (PendingDestroy[i].Value <= Time.Now + 1e-6)
                {
                    due.Insert(0, PendingDestroy[i]);
                    PendingDestroy.RemoveAt(i);
                }
            }
            foreach (KeyValuePair<Object, double> item in due)
            {
                DestroyNow(item.Key);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.IsDestroyed)
            {
                return;
            }
            if (obj is GameObject go)
            {
                List<GameObject> subtree = new List<GameObject>();
                AddSubtree(go, subtree);
                foreach (GameObject g in subtree)
                {
                    StopCoroutinesOf(g);
                    foreach (Component c in g.ComponentList.ToArray())
                    {
                        if (c.Live)
                        {
                            c.Live = false;
                            Send(c, "OnDisable");
                        }
                    }
                }
                foreach (GameObject g in subtree)
                {
                    foreach (Component c in g.ComponentList.ToArray())
                    {
                        if (c.Awoken && !c.IsDestroyed)
                        {
                            Send(c, "OnDestroy");
                        }
                        c.IsDestroyed = true;
                    }
                    g.IsDestroyed = true;
                }
                Transform parent = go.transform.parent;
                if (ReferenceEquals(parent, null))
                {
                    Roots.RemoveAll(x => ReferenceEquals(x, go));
                }
                else
                {
                    parent.ChildList.RemoveAll(x => ReferenceEquals(x, go.transform));
                }
                return;
            }
            if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not allowed; destroy the GameObject instead.");
                return;
            }
            if (obj is Component component)
            {
                if (component is MonoBehaviour mb)
                {
                    StopAllCoroutines(mb);
                }
                if (component.Live)
                {
                    component.Live = false;
                    Send(component, "OnDisable");
                }
                if (component.Awoken)
                {
                    Send(component, "OnDestroy");
                }
                component.IsDestroyed = true;
                component.gameObject.ComponentList.RemoveAll(x => ReferenceEquals(x, component));
                return;
            }
            obj.IsDestroyed = true;
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null)
            {
                throw new NullReferenceException("routine is null");
            }
            if (owner.IsDestroyed || !owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine coroutine = new Coroutine(owner, routine);
            Coroutines.Add(coroutine);
            Advance(coroutine);
            return coroutine;
        }

        internal static void StopAllCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine c in Coroutines.ToArray())
            {
                if (ReferenceEquals(c.Owner, owner))
                {
                    Finish(c);
                }
            }
        }

        private static void StopCoroutinesOf(GameObject go)
        {
            foreach (Coroutine c in Coroutines.ToArray())
            {
                if (ReferenceEquals(c.Owner.gameObject, go))
                {
                    Finish(c);
                }
            }
        }

        private static void Finish(Coroutine c)
        {
            c.Done = true;
            c.Waiting = null;
            c.Stack.Clear();
            Coroutines.Remove(c);
        }

        // Runs the coroutine until its next wait, or its end.
        private static void Advance(Coroutine c)
        {
            c.StepFrame = Time.frameCount;
            c.Waiting = null;
            while (!c.Done)
            {
                if (c.Stack.Count == 0)
                {
                    Finish(c);
                    return;
                }
                IEnumerator top = c.Stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish(c);
                    return;
                }
                if (c.Done)
                {
                    return;
                }
                if (!moved)
                {
                    c.Stack.Pop();
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator nested)
                {
                    c.Stack.Push(nested);
                    continue;
                }
                if (current is Coroutine other)
                {
                    if (other.Done)
                    {
                        continue;
                    }
                    c.Waiting = other;
                    return;
                }
                if (current is AsyncOperation operation && operation.isDone)
                {
                    continue;
                }
                if (current is WaitForSeconds wait)
                {
                    c.ResumeTime = Time.Now + wait.Seconds;
                }
                c.Waiting = current;
                return;
            }
        }

        private static bool IsReady(Coroutine c)
        {
            object waiting = c.Waiting;
            if (waiting is Coroutine other)
            {
                return other.Done;
            }
            if (c.StepFrame >= Time.frameCount)
            {
                return false;
            }
            if (waiting is WaitForSeconds)
            {
                return Time.Now + 1e-6 >= c.ResumeTime;
            }
            if (waiting is AsyncOperation operation)
            {
                return operation.isDone;
            }
            return true;
        }

        private static void StepCoroutines()
        {
            foreach (Coroutine c in Coroutines.ToArray())
            {
                if (c.Done || c.Owner.IsDestroyed || !c.Owner.gameObject.activeInHierarchy)
                {
                    continue;
                }
                if (IsReady(c))
                {
                    Advance(c);
                }
            }
        }
    }
}
