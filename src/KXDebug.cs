using UnityEngine;

/// <summary>
/// The game's log: the arguments are joined with spaces and written to the Unity log.
/// </summary>
public static class KXDebug
{
    public static void Log(params object[] args)
    {
        Debug.Log(Join(args));
    }

    public static void LogWarning(params object[] args)
    {
        Debug.LogWarning(Join(args));
    }

    public static void LogError(params object[] args)
    {
        Debug.LogError(Join(args));
    }

    private static string Join(object[] args)
    {
        string[] parts = new string[args.Length];
        for (int i = 0; i < args.Length; i++)
        {
            parts[i] = args[i] == null ? "null" : args[i].ToString();
        }
        return string.Join(" ", parts);
    }
}
