/*
 * Maps a Unity runtime platform to the folder name its asset bundles are built under, so the
 * editor and the player of the same desktop system share one folder.
 */
using UnityEngine;

public static class PlatformUtil
{
    /// <summary>
    /// The folder name asset bundles are built under for a platform.
    /// </summary>
    public static string GetPlatformForAssetBundles(RuntimePlatform aPlatform)
    {
        switch (aPlatform)
        {
            case RuntimePlatform.Android:
                return "Android";
            case RuntimePlatform.IPhonePlayer:
                return "iOS";
            case RuntimePlatform.OSXEditor:
            case RuntimePlatform.OSXPlayer:
                return "OSX";
            case RuntimePlatform.WindowsEditor:
            case RuntimePlatform.WindowsPlayer:
                return "Windows";
            default:
                // Any other platform falls back to its enum name, so WebGLPlayer gives
                // "WebGLPlayer".
                return aPlatform.ToString();
        }
    }
}
