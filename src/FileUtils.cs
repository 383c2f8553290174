using System.IO;

/// <summary>
/// Text files kept in a local folder (the CSV cache under persistentDataPath).
/// </summary>
public static class FileUtils
{
    /// <summary>The file's text, or null when it does not exist.</summary>
    public static string loadFileFromLocal(string name, string basePath)
    {
        string path = basePath + name;
        if (!File.Exists(path))
        {
            return null;
        }
        return File.ReadAllText(path);
    }

    public static void saveFileToLocal(string name, string basePath, string text)
    {
        Directory.CreateDirectory(basePath);
        File.WriteAllText(basePath + name, text);
    }

    public static bool exists(string path)
    {
        return File.Exists(path);
    }

    public static void delete(string name, string basePath)
    {
        File.Delete(basePath + name);
    }
}
