using System.IO;
using UnityEngine;

/// <summary>
/// Reads the battle data files under StreamingAssets. Paths are relative, as Battle.MakeFileName
/// makes them ("Scenes/Ep001.a"), since callers may put a folder in front ("EnemySetup/" + ...).
/// </summary>
public static class BinaryReadNWrite
{
    /// <summary>The file's text, or null when it is missing.</summary>
    public static string ReadAsString(string path)
    {
        string full = Application.streamingAssetsPath + "/" + path;
        return File.Exists(full) ? File.ReadAllText(full) : null;
    }

    /// <summary>The file's bytes, or null when it is missing.</summary>
    public static byte[] ReadAsBytes(string path)
    {
        string full = Application.streamingAssetsPath + "/" + path;
        return File.Exists(full) ? File.ReadAllBytes(full) : null;
    }
}
