// Stand-in for the Unity engine (UnityEngine): Debug, writing to a log the host reads.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum LogType
    {
        Error = 0,
        Assert = 1,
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

        /// <summary>For the host: raised for each message (type, text).</summary>
        public static event Action<LogType, string> LogHandler;

        /// <summary>For the host: also write each message to Console.Error.</summary>
        public static bool WriteToConsole { get; set; }

        public static bool isDebugBuild
        {
            get { return false; }
        }

        public static void Log(object message)
        {
            Write(LogType.Log, message);
        }

        public static void Log(object message, Object context)
        {
            Write(LogType.Log, message);
        }

        public static void LogWarning(object message)
        {
            Write(LogType.Warning, message);
        }

        public static void LogWarning(object message, Object context)
        {
            Write(LogType.Warning, message);
        }

        public static void LogError(object message)
        {
            Write(LogType.Error, message);
        }

        public static void LogError(object message, Object context)
        {
            Write(LogType.Error, message);
        }

        public static void LogException(Exception exception)
        {
            Write(LogType.Exception, exception);
        }

        public static void LogException(Exception exception, Object context)
        {
            Write(LogType.Exception, exception);
        }

        public static void LogFormat(string format, params object[] args)
        {
            Write(LogType.Log, string.Format(format, args));
        }

        public static void LogWarningFormat(string format, params object[] args)
        {
            Write(LogType.Warning, string.Format(format, args));
        }

        public static void LogErrorFormat(string format, params object[] args)
        {
            Write(LogType.Error, string.Format(format, args));
        }

        private static void Write(LogType type, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            lock (Entries)
            {
                Entries.Add(type + ": " + text);
            }
            if (WriteToConsole)
            {
                Console.Error.WriteLine(type + ": " + text);
            }
            LogHandler?.Invoke(type, text);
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
