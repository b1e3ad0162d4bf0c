// Stand-in for the Unity engine: Debug, the console log (each line also kept in Host.Log).
using System;

namespace UnityEngine
{
    public static class Debug
    {
        static readonly object gate = new object();

        public static void Log(object message)
        {
            Write(Text(message));
        }

        public static void LogWarning(object message)
        {
            Write("Warning: " + Text(message));
        }

        public static void LogError(object message)
        {
            Write("Error: " + Text(message));
        }

        /// <summary>
        /// Internal here, while Unity's Debug.LogException is public.
        /// </summary>
        internal static void LogException(Exception exception)
        {
            Write("Exception: " + exception);
        }

        static string Text(object message)
        {
            return message == null ? "Null" : message.ToString();
        }

        static void Write(string line)
        {
            lock (gate)
            {
                Console.WriteLine(line);
                Host.Log.Add(line);
            }
        }
    }
}
