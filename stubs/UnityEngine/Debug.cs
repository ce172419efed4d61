// Engine stand-in (UnityEngine): Debug logging to standard error; errors are also kept in Host.Errors.
using System;

namespace UnityEngine
{
    public sealed class Debug
    {
        public static bool isDebugBuild { get { return true; } }

        public static void Log(object message) { Write("", message); }
        public static void Log(object message, Object context) { Log(message); }
        public static void LogWarning(object message) { Write("Warning: ", message); }
        public static void LogWarning(object message, Object context) { LogWarning(message); }
        public static void LogError(object message) { Error(Text(message)); }
        public static void LogError(object message, Object context) { LogError(message); }
        public static void LogException(Exception exception)
        {
            Error(exception == null ? "Null" : exception.GetType().Name + ": " + exception.Message + "\n" + exception.StackTrace);
        }
        public static void LogException(Exception exception, Object context) { LogException(exception); }

        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
        public static void Break() { }

        static string Text(object message) { return message == null ? "Null" : message.ToString(); }
        static void Write(string prefix, object message)
        {
            if (Host.Quiet) return;
            Console.Error.WriteLine(prefix + Text(message));
        }
        static void Error(string text)
        {
            Host.s_Errors.Add(text);
            Console.Error.WriteLine("Error: " + text);
        }
    }
}
