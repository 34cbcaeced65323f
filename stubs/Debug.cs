// Stand-in for the engine's Debug (prints to standard output), Gizmos (editor drawing: nothing)
// and UnityEngine.Assertions (named by a using only).
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message)
        {
            Console.Out.WriteLine(message);
        }

        public static void LogWarning(object message)
        {
            Console.Out.WriteLine("Warning: " + message);
        }

        public static void LogError(object message, Object context = null)
        {
            Console.Out.WriteLine("Error: " + message);
        }

        public static void LogException(Exception exception)
        {
            Console.Out.WriteLine("Exception: " + exception);
        }
    }

    public static class Gizmos
    {
        public static void DrawLine(Vector3 from, Vector3 to)
        {
        }
    }
}

namespace UnityEngine.Assertions
{
    /// <summary> The scripts name the namespace but call nothing in it. </summary>
    public static class Assert
    {
    }
}
