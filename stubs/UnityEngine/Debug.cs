// Stand-in for Unity's Debug: Log writes a line to standard output, LogError to standard error.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        /// <summary>Raised for every line logged, with true for errors (stand-in only; tests listen).</summary>
        public static event Action<string, bool> Logged;

        internal static void ClearListeners() => Logged = null;

        private static void Write(object message, bool error)
        {
            var text = message?.ToString() ?? "Null";
            if (error) Console.Error.WriteLine(text);
            else Console.Out.WriteLine(text);
            Logged?.Invoke(text, error);
        }

        public static void Log(object message) => Write(message, false);
        public static void Log(object message, Object context) => Write(message, false);
        public static void LogError(object message) => Write(message, true);
        public static void LogError(object message, Object context) => Write(message, true);
        public static void LogException(Exception exception) => Write(exception, true);

        public static void Assert(bool condition)
        {
            if (!condition) LogError("Assertion failed");
        }

        public static void Assert(bool condition, string message)
        {
            if (!condition) LogError("Assertion failed: " + message);
        }
    }
}
