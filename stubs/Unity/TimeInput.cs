// Stand-in for the Unity engine (UnityEngine): Time and Input, fed by the host's frame loop.
using System.Collections.Generic;
using System.Text;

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

        public static float deltaTime { get; private set; }

        public static float unscaledTime { get; private set; }

        public static float unscaledDeltaTime { get; private set; }

        public static float realtimeSinceStartup { get; private set; }

        public static int frameCount { get; private set; }

        internal static void Advance(float delta)
        {
            frameCount++;
            deltaTime = delta;
            unscaledDeltaTime = delta;
            Now += delta;
            unscaledTime += delta;
            realtimeSinceStartup += delta;
        }

        internal static void Reset()
        {
            Now = 0d;
            deltaTime = 0f;
            unscaledTime = 0f;
            unscaledDeltaTime = 0f;
            realtimeSinceStartup = 0f;
            frameCount = 0;
        }
    }

    public class Input
    {
        private static readonly List<KeyCode> Pending = new List<KeyCode>();
        private static readonly HashSet<KeyCode> Down = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> Held = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> Up = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> LastHeld = new HashSet<KeyCode>();

        public static bool anyKeyDown
        {
            get { return Down.Count > 0; }
        }

        public static bool anyKey
        {
            get { return Held.Count > 0; }
        }

        public static string inputString { get; private set; } = string.Empty;

        public static bool GetKeyDown(KeyCode key)
        {
            return Down.Contains(key);
        }

        public static bool GetKey(KeyCode key)
        {
            return Held.Contains(key);
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return Up.Contains(key);
        }

        internal static void Press(KeyCode key)
        {
            Pending.Add(key);
        }

        internal static void BeginFrame()
        {
            Up.Clear();
            foreach (KeyCode k in LastHeld)
            {
                if (!Pending.Contains(k))
                {
                    Up.Add(k);
                }
            }
            LastHeld.Clear();
            Down.Clear();
            Held.Clear();
            StringBuilder typed = new StringBuilder();
            foreach (KeyCode k in Pending)
            {
                Down.Add(k);
                Held.Add(k);
                LastHeld.Add(k);
                char c = CharOf(k);
                if (c != '\0')
                {
                    typed.Append(c);
                }
            }
            inputString = typed.ToString();
            Pending.Clear();
        }

        internal static void EndFrame()
        {
            Down.Clear();
            Held.Clear();
            inputString = string.Empty;
        }

        internal static void Reset()
        {
            Pending.Clear();
            Down.Clear();
            Held.Clear();
            Up.Clear();
            LastHeld.Clear();
            inputString = string.Empty;
        }

        private static char CharOf(KeyCode k)
        {
            if (k >= KeyCode.A && k <= KeyCode.Z)
            {
                return (char)('a' + (k - KeyCode.A));
            }
            if (k >= KeyCode.Alpha0 && k <= KeyCode.Alpha9)
            {
                return (char)('0' + (k - KeyCode.Alpha0));
            }
            if (k >= KeyCode.Keypad0 && k <= KeyCode.Keypad9)
            {
                return (char)('0' + (k - KeyCode.Keypad0));
            }
            switch (k)
            {
                case KeyCode.Space:
                    return ' ';
                case KeyCode.Backspace:
                    return '\b';
                case KeyCode.Return:
                    return '\n';
                default:
                    return '\0';
            }
        }
    }

    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Tab = 9,
        Return = 13,
        Escape = 27,
        Space = 32,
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
        A = 97,
        B = 98,
        C = 99,
        D = 100,
        E = 101,
        F = 102,
        G = 103,
        H = 104,
        I = 105,
        J = 106,
        K = 107,
        L = 108,
        M = 109,
        N = 110,
        O = 111,
        P = 112,
        Q = 113,
        R = 114,
        S = 115,
        T = 116,
        U = 117,
        V = 118,
        W = 119,
        X = 120,
        Y = 121,
        Z = 122,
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
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276,
        F1 = 282,
        F2 = 283,
        F3 = 284,
        F4 = 285,
        F5 = 286,
        F6 = 287,
        F7 = 288,
        F8 = 289,
        F9 = 290,
        F10 = 291,
        F11 = 292,
        F12 = 293,
        Menu = 319,
        JoystickButton0 = 330,
        JoystickButton1 = 331,
        JoystickButton2 = 332,
        JoystickButton3 = 333,
        JoystickButton4 = 334,
        JoystickButton5 = 335,
        JoystickButton6 = 336,
        JoystickButton7 = 337,
        JoystickButton8 = 338,
        JoystickButton9 = 339,
    }
}
