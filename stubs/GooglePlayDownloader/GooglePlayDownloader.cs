// Stand-in for the Google Play OBB Downloader: expansion files in <data>/obb; the download (licence server) always fails
using System.IO;
using UnityEngine;

public static class GooglePlayDownloader
{
    public static bool RunningOnAndroid() { return Application.platform == RuntimePlatform.Android; }

    public static string GetExpansionFilePath()
    {
        var path = Path.Combine(Engine.DataPath, "obb");
        Directory.CreateDirectory(path);
        return path;
    }

    public static string GetMainOBBPath(string expansionFilePath)
    {
        if (expansionFilePath == null || !Directory.Exists(expansionFilePath)) return null;
        var found = Directory.GetFiles(expansionFilePath, "main.*.obb");
        return found.Length > 0 ? found[0] : null;
    }

    // The downloader asks the licence server first, which refuses; no file ever arrives.
    public static void FetchOBB()
    {
        Engine.Post(() => Debug.LogError("GooglePlayDownloader: licence check failed, expansion file not downloaded"));
    }
}
