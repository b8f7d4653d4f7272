// Stand-in for the Unity engine: the debug log (to standard error) and gizmos (nothing is drawn).
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) { Console.Error.WriteLine("[log] " + (message ?? "Null")); }
        public static void LogError(object message) { Console.Error.WriteLine("[error] " + (message ?? "Null")); }
        public static void LogException(Exception exception) { Console.Error.WriteLine("[exception] " + exception); }
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }
}
