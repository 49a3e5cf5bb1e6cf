// Stand-in for the Unity engine (UnityEngine): Debug, writing to a log the host reads.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum LogType
    {
        Error = 0,
        Warning = 2,
        Log = 3,
        Exception = 4,
    }

    public class Debug
    {
        private static readonly List<string> Entries = new List<string>();

        /// <summary>For the host: every message logged, as "Type: text", oldest first.</summary>
        public static IReadOnlyList<string> Messages
        {
            get { return Entries.ToArray(); }
        }

        public static void Log(object message)
        {
            Write(LogType.Log, message);
        }

        public static void LogWarning(object message)
        {
            Write(LogType.Warning, message);
        }

        public static void LogError(object message)
        {
            Write(LogType.Error, message);
        }

        public static void LogException(Exception exception)
        {
            Write(LogType.Exception, exception);
        }

        /// <summary>
        /// Messages go only into this in-memory list, whereas Unity writes them to the console and
        /// the player log.
        /// </summary>
        private static void Write(LogType type, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            lock (Entries)
            {
                Entries.Add(type + ": " + text);
            }
        }

        internal static void Reset()
        {
            lock (Entries)
            {
                Entries.Clear();
            }
        }
    }
}
