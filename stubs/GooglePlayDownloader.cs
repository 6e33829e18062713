// Stand-in for the app store's expansion-file downloader (plain: a folder under persistentDataPath; FetchOBB places the main file)
using System.IO;
using UnityEngine;

public static class GooglePlayDownloader
{
    const string MainFileName = "main.obb";

    /// <summary>Host-facing: false means external storage cannot be used, so there is no expansion path.</summary>
    public static bool StorageAvailable = true;

    public static string GetExpansionFilePath()
    {
        if (!StorageAvailable)
        {
            return null;
        }
        string path = Path.Combine(Application.persistentDataPath, "obb");
        Directory.CreateDirectory(path);
        return path;
    }

    public static string GetMainOBBPath(string expansionFilePath)
    {
        string path = Path.Combine(expansionFilePath, MainFileName);
        if (File.Exists(path))
        {
            return path;
        }
        return null;
    }

    public static void FetchOBB()
    {
        File.WriteAllText(Path.Combine(GetExpansionFilePath(), MainFileName), "");
    }
}
