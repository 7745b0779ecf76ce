// Stand-in for the Google Play OBB downloader plug-in (GooglePlayDownloader, global namespace;
// not rebuilt here). It answers as a device whose storage is available and whose main expansion
// file (OBB) is already there, so no download is needed: the expansion path is
// Application.persistentDataPath and FetchOBB has nothing to fetch.
using System.IO;
using UnityEngine;

public static class GooglePlayDownloader
{
    public const string MainObbFile = "main.obb";

    /// <summary>The expansion-file folder (null would mean no storage).</summary>
    public static string GetExpansionFilePath()
    {
        return Application.persistentDataPath;
    }

    /// <summary>The main OBB's path in that folder (null would mean not downloaded yet).</summary>
    public static string GetMainOBBPath(string aExpansionFilePath)
    {
        return aExpansionFilePath == null ? null : Path.Combine(aExpansionFilePath, MainObbFile);
    }

    public static void FetchOBB()
    {
        Debug.Log("[GooglePlayDownloader] FetchOBB: the expansion file is already there");
    }
}
