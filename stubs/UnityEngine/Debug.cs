// Stands in for UnityEngine.Debug: the log goes to EngineHost.Log; DrawLine holds the last values it
// was given (nothing is drawn).
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static Vector3 lastLineStart;
        public static Vector3 lastLineEnd;
        public static Color lastLineColor;

        public static void Log(object message)
        {
            EngineHost.Log(message == null ? "Null" : message.ToString());
        }

        public static void LogWarning(object message)
        {
            EngineHost.Log("[Warning] " + message);
        }

        public static void LogError(object message)
        {
            EngineHost.Log("[Error] " + message);
        }

        public static void LogException(Exception exception)
        {
            EngineHost.Log("[Exception] " + exception);
        }

        public static void DrawLine(Vector3 start, Vector3 end, Color color)
        {
            lastLineStart = start;
            lastLineEnd = end;
            lastLineColor = color;
        }
    }
}
