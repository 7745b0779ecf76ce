/*
 * Opens the app's store listing through a market URL with Application.OpenURL.
 */
using UnityEngine;

public static class AppStoreUtil
{
    public static void OpenAppStorePage()
    {
        Application.OpenURL("market://details?id=com.example.Valerian"); // Open Google Play
    }
}
