// Stand-in of the Google Play OBB downloader (add-on): the expansion folder is the one OBB_PATH names on this machine.
using System;
using System.IO;

public static class GooglePlayDownloader {
    // Null where OBB_PATH is unset or names no folder.
    public static string GetExpansionFilePath() {
        string path = Environment.GetEnvironmentVariable("OBB_PATH");
        return string.IsNullOrEmpty(path) || !Directory.Exists(path) ? null : path;
    }

    // The main expansion file, named main.<version>.<package>.obb as Android names it; null where there is none.
    public static string GetMainOBBPath(string expansionFilePath) {
        if (!Directory.Exists(expansionFilePath)) return null;
        string[] found = Directory.GetFiles(expansionFilePath, "main.*.obb");
        return found.Length == 0 ? null : found[0];
    }
}
