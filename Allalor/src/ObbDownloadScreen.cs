using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Asks for storage permission, then hands off to the ObbDownloader on the same GameObject and
/// loads m_NextScene once the expansion file is ready.
/// </summary>
public class ObbDownloadScreen : MonoBehaviour
{
    public string m_NextScene = "ApplicationLauncher";

    // Used to prevents from killing app
    private bool m_BackFromSettings = false;

    // MonoBehaviour methods

    void Start()
    {
        CheckPermissions();
    }

    // Private methods

    private void CheckPermissions()
    {
        if (PermissionPlugin.CheckSelfPermission("android.permission.WRITE_EXTERNAL_STORAGE") == PermissionPlugin.ResultState.GRANTED)
        {
            StartWithPermission();
        }
        else
        {
            bool shouldShowRequestPermissionRationale = PermissionPlugin.ShouldShowRequestPermissionRationale("android.permission.WRITE_EXTERNAL_STORAGE");
            if (shouldShowRequestPermissionRationale)
            {
                // Explain to the user why the app needs the storage, and request the permission
                PermissionPlugin.ShowRationale("storage_permission_reason", RequestPermission, false);
            }
            else
            {
                // Explain to the user why the app needs the storage, and send him to the settings
                PermissionPlugin.ShowRationale("missing_storage_permission", OnResult, true);
            }
        }
    }

    private void RequestPermission(string param)
    {
        PermissionPlugin.RequestPermission("android.permission.WRITE_EXTERNAL_STORAGE", ProcessResult);
    }

    private void ProcessResult(string jsonResult)
    {
        PermissionPlugin.Result result = PermissionPlugin.ParseResult(jsonResult);

        if (result.result == PermissionPlugin.ResultState.GRANTED)
        {
            StartWithPermission();
        }
        else
        {
            bool shouldShowRequestPermissionRationale = PermissionPlugin.ShouldShowRequestPermissionRationale("android.permission.WRITE_EXTERNAL_STORAGE");
            if (shouldShowRequestPermissionRationale)
            {
                // Explain to the user why the app needs the permission toward the request
                PermissionPlugin.ShowRationale("storage_permission_reason", OnResult, false);
            }
            else
            {
                // Back from settings, or Denied (never ask again). Explain to the user why the app needs the permission toward the settings
                PermissionPlugin.ShowRationale("missing_storage_permission", OnResult, true);
            }
        }
    }

    private void OnResult(string param)
    {
        Debug.Log("ObbDownloadScreen : param = " + param);

        // Only these three answers are handled; any other value leaves the screen waiting.
        if (string.Equals(param, "Settings"))
        {
            // Permission is checked again when the app regains focus after the settings screen.
            m_BackFromSettings = true;
        }
        else if (string.Equals(param, "Retry"))
        {
            RequestPermission(string.Empty);
        }
        else if (string.Equals(param, "CloseApplication"))
        {
            Application.Quit();
        }
    }

    private void StartWithPermission()
    {
        // Requires an ObbDownloader on this GameObject; without one, GetComponent returns null and
        // the next line throws.
        ObbDownloader downloader = gameObject.GetComponent<ObbDownloader>();
        // Also sets the expansion path that IsObbAlreadyDownloaded reads, so it must run first.
        // When storage is missing, the screen stays here with no further prompt.
        if (!downloader.IsStorageAvailable())
        {
            Debug.LogError("Storage is not available !");
            return;
        }

        if (downloader.IsObbAlreadyDownloaded())
        {
            SceneManager.LoadScene(m_NextScene);
        }
        else
        {
            // Removed again in OnDestroy; removing handlers that were never added does nothing.
            downloader.LoadingDone += OnLoadingDone;
            downloader.LoadingError += OnLoadingError;
            StartCoroutine(downloader.DownloadObb());
        }
    }

    void OnDestroy()
    {
        ObbDownloader downloader = gameObject.GetComponent<ObbDownloader>();
        downloader.LoadingDone -= OnLoadingDone;
        downloader.LoadingError -= OnLoadingError;
    }

    // Events

    private void OnLoadingDone()
    {
        SceneManager.LoadScene(m_NextScene);
    }

    private static void OnLoadingError(string aError)
    {
        Debug.LogError(aError);
    }

    // Used to check permissions
    public void OnApplicationFocus(bool focus)
    {
        // Rechecks only after a trip to settings, so ordinary focus changes do not reopen the
        // prompt.
        if (m_BackFromSettings)
        {
            m_BackFromSettings = false;
            CheckPermissions();
        }
    }
}
