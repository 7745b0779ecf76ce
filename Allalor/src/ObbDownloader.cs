/*
 * Polls for the main expansion (OBB) file and loads it once it appears. IsStorageAvailable must
 * run first, because it caches the expansion path that IsObbAlreadyDownloaded and DownloadObb pass
 * on. DownloadObb starts the fetch, waits for the file path, loads it through WWW, and then raises
 * LoadingDone or LoadingError.
 */
using System;
using System.Collections;
using UnityEngine;

public class ObbDownloader : MonoBehaviour
{
    #region Events

    public event Action<string> LoadingError;
    protected virtual void OnLoadingError(string aError)
    {
        if (LoadingError != null)
        {
            LoadingError(aError);
        }
    }

    public event Action LoadingDone;
    protected virtual void OnLoadingDone()
    {
        if (LoadingDone != null)
        {
            LoadingDone();
        }
    }

    #endregion

    // Private fields

    string m_ExpPath;
    bool m_DownloadStarted = false;

    // Methods

	public bool IsStorageAvailable()
    {
        // Caches the path in m_ExpPath; a null path is reported as storage not available.
        m_ExpPath = GooglePlayDownloader.GetExpansionFilePath();
        return m_ExpPath != null;
    }

    public bool IsObbAlreadyDownloaded()
    {
        string mainPath = GooglePlayDownloader.GetMainOBBPath(m_ExpPath);
        return mainPath != null;
    }

    public IEnumerator DownloadObb()
    {
        GooglePlayDownloader.FetchOBB();
        // Loop until the main obb file is downloaded
        string mainPath;
        do
        {
            // Checks every half second; the loop has no timeout, so the coroutine waits for as
            // long as the path stays null.
            yield return new WaitForSeconds(0.5f);
            mainPath = GooglePlayDownloader.GetMainOBBPath(m_ExpPath);
        }
        while (mainPath == null);

        // A second run of the coroutine on the same component stops here, so the file is loaded
        // and an event fires at most once.
        if (m_DownloadStarted) yield break;
        m_DownloadStarted = true;

        // Load the main OBB from cache or download it.
        string uri = "file://" + mainPath;
        WWW www = WWW.LoadFromCacheOrDownload(uri, 0);
        yield return www;

        if (www.error != null)
        {
            OnLoadingError(www.error);
        }
        else
        {
            OnLoadingDone();
        }
    }
}
