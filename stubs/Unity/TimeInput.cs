// Stand-in for the Unity engine (UnityEngine): Time and Input, fed by the host's frame loop.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Time
    {
        // Game time kept in double so that many small steps add up exactly enough.
        internal static double Now;

        public static float time
        {
            get { return (float)Now; }
        }

        /// <summary>
        /// Set to the host's step exactly as given; Unity also scales it by Time.timeScale and caps
        /// it at Time.maximumDeltaTime.
        /// </summary>
        public static float deltaTime { get; private set; }

        public static int frameCount { get; private set; }

        internal static void Advance(float delta)
        {
            frameCount++;
            deltaTime = delta;
            Now += delta;
        }

        internal static void Reset()
        {
            Now = 0d;
            deltaTime = 0f;
            frameCount = 0;
        }
    }

    public class Input
    {
        private static readonly List<KeyCode> Pending = new List<KeyCode>();
        private static readonly HashSet<KeyCode> Down = new HashSet<KeyCode>();

        public static bool anyKeyDown
        {
            get { return Down.Count > 0; }
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return Down.Contains(key);
        }

        /// <summary>No key is down for the rest of the frame.</summary>
        public static void ResetInputAxes()
        {
            Down.Clear();
        }

        internal static void Press(KeyCode key)
        {
            Pending.Add(key);
        }

        internal static void BeginFrame()
        {
            Down.Clear();
            foreach (KeyCode k in Pending)
            {
                Down.Add(k);
            }
            Pending.Clear();
        }

        internal static void EndFrame()
        {
            Down.Clear();
        }

        internal static void Reset()
        {
            Pending.Clear();
            Down.Clear();
        }
    }

    public enum KeyCode
    {
        None = 0,
        Return = 13,
        Escape = 27,
        Alpha0 = 48,
        Alpha1 = 49,
        Alpha2 = 50,
        Alpha3 = 51,
        Alpha4 = 52,
        Alpha5 = 53,
        Alpha6 = 54,
        Alpha7 = 55,
        Alpha8 = 56,
        Alpha9 = 57,
        Keypad0 = 256,
        Keypad1 = 257,
        Keypad2 = 258,
        Keypad3 = 259,
        Keypad4 = 260,
        Keypad5 = 261,
        Keypad6 = 262,
        Keypad7 = 263,
        Keypad8 = 264,
        Keypad9 = 265,
        DownArrow = 274,
        F6 = 287,
    }
}
