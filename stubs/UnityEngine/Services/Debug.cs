// Stand-in for UnityEngine.Debug (log lines go to the console's error stream, apart from the text screen).
using System;

namespace UnityEngine
{
    public static class Debug
    {
        static string Text(object message)
        {
            return message == null ? "Null" : message.ToString();
        }

        public static void Log(object message)
        {
            Console.Error.WriteLine(Text(message));
        }

        public static void LogWarning(object message)
        {
            // Unity puts no level prefix in the text.
            Console.Error.WriteLine("Warning: " + Text(message));
        }

        public static void LogError(object message)
        {
            Console.Error.WriteLine("Error: " + Text(message));
        }

        public static void LogException(Exception exception)
        {
            Console.Error.WriteLine("Exception: " + exception);
        }
    }
}
