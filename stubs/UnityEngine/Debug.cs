// Engine stand-in (UnityEngine): Debug logging to standard error; errors are also kept in Host.Errors.
using System;

namespace UnityEngine
{
    public sealed class Debug
    {
        public static void Log(object message) { Write("", message); }
        public static void LogWarning(object message) { Write("Warning: ", message); }
        public static void LogError(object message) { Error(Text(message)); }

        static string Text(object message) { return message == null ? "Null" : message.ToString(); }
        static void Write(string prefix, object message)
        {
            // Unlike Unity's console logging, Host.Quiet can drop Log and LogWarning here.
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
