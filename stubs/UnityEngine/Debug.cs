// Stand-in for UnityEngine.Debug (Unity engine): prints to standard output and appends to Engine.Log.
namespace UnityEngine
{
    public static class Debug
    {
        static string Text(object message) => message == null ? "Null" : message.ToString();
        public static void Log(object message) => Engine.Write(Text(message));
        public static void LogWarning(object message) => Engine.Write("Warning: " + Text(message));
        public static void LogError(object message) => Engine.Write("Error: " + Text(message));
    }
}
