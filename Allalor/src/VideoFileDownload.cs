/*
 * Downloads one video file from a URI to the persistent data folder, driven as a state machine by
 * repeated CheckFileState calls. Each call starts the step that matches EFileState. READY_GET_INFO
 * opens a read to learn Content-Length, READY_TO_VALIDATE_FILE compares the local file size
 * against it, and READY_TO_DOWNLOAD starts the file transfer. WebClient callbacks then move the
 * state to the next READY_ state, to DOWNLOADED, or to DOWNLOAD_ERROR. The state saved in
 * PlayerPrefs under the file name lets an unreachable server still accept a file marked
 * DOWNLOADED.
 */
using Allalor.Igloo.AssetBundle;
using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using UnityEngine;

public class VideoFileDownload : ISave
{
    private enum EFileState
    {
        NONE,
        READY_GET_INFO,
        IN_PROGRESS_GET_INFO,
        READY_TO_VALIDATE_FILE,
        IN_PROGRESS_VALIDATING,
        READY_TO_DOWNLOAD,
        IN_PROGRESS_DOWNLOAD,
        DOWNLOAD_ERROR,
        DOWNLOAD_CANCELLED,
        DOWNLOADED,
		INVALID
    };

    // Public Methods

    public VideoFileDownload(Uri aUri, string aFilename)
    {
        m_Filename = aFilename;
        m_Uri = aUri;
        m_TargetFile = Util.CombinePath(Application.persistentDataPath, aFilename);
        // long.MaxValue keeps any real file from matching the expected size until Content-Length
        // has been read.
        m_TotalBytes = long.MaxValue;

        // Reachability decides whether a previously saved download is accepted without checking
        // its size online.
        bool hasInternetAccess = NetworkUtil.IsServerReachable(m_Uri.ToString());
        if (!hasInternetAccess)
        {
            // -1 marks a file with no saved state, which never equals DOWNLOADED.
            int downloadComplete = PlayerPrefs.HasKey(aFilename) ? PlayerPrefs.GetInt(aFilename) : -1;

            // File previously downloaded and still exists.
            if (File.Exists(m_TargetFile) && downloadComplete == (int)EFileState.DOWNLOADED)
            {
                m_FileState = EFileState.DOWNLOADED;
                m_DownloadPercentage = 100;
            }
            else
            {
                // Failed to download the file, and required to have the internet to continue.
                m_FileState = EFileState.READY_GET_INFO;
                // The size request starts at once instead of waiting for the first CheckFileState;
                // its callback sets the next state.
                StartAsynchOpenRead();
            }
        }
        else
        {
            // With the server reachable, the size is always fetched and the local file
            // revalidated, even one saved as DOWNLOADED.
            m_FileState = EFileState.READY_GET_INFO;
        }

        // From here the save manager calls OnGameStateSaved, which stores the current state;
        // OnDestroy must unregister the instance.
        Manager.Save.Register(this);
    }

    public void OnDestroy()
    {
        Manager.Save.Unregister(this);
    }

    // Public Methods

    public void CheckFileState ()
    {
        // NONE, the IN_PROGRESS_ states, DOWNLOADED, DOWNLOAD_CANCELLED and INVALID do nothing, so
        // polling while a request runs starts no second request.
        switch (m_FileState)
        {
            case EFileState.READY_GET_INFO:
                StartAsynchOpenRead();
                break;
            case EFileState.READY_TO_VALIDATE_FILE:
                IsValidFile();
                break;
            case EFileState.READY_TO_DOWNLOAD:
                StartAsynchDownload();
                break;
            case EFileState.DOWNLOAD_ERROR:
                // Stores the error state, so a later offline start will not accept the file.
                PlayerPrefs.SetInt(m_Filename, (int)EFileState.DOWNLOAD_ERROR);
                break;
            default:
                break;
        }
    }

    public void StartAsynchOpenRead ()
    {
        m_FileState = EFileState.IN_PROGRESS_GET_INFO;

        // Each request gets a fresh WebClient, and the previous one is disposed first.
        if (m_WebClient != null)
        {
            DisposeWebClient();
        }

        m_WebClient = new WebClient();
        // Sets the state that the next CheckFileState call acts on; only a success leads on to
        // validation.
        m_WebClient.OpenReadCompleted += delegate (object aSender, OpenReadCompletedEventArgs aArgs)
        {
            if (aArgs.Error != null)
            {
                ErrorMessage = aArgs.Error.Message;
                Debug.LogWarning("Open Read Error : " + ErrorMessage);
                m_FileState = EFileState.DOWNLOAD_ERROR;
            }
            else if (aArgs.Cancelled)
            {
                Debug.LogWarning("Download Cancelled");
                m_FileState = EFileState.DOWNLOAD_CANCELLED;
            }
            else
            {
                // A missing Content-Length header gives null, which Convert.ToInt64 turns into 0.
                m_TotalBytes = Convert.ToInt64(m_WebClient.ResponseHeaders["Content-Length"]);
                Debug.Log(m_TargetFile + " - Size: " + m_TotalBytes);
                m_FileState = EFileState.READY_TO_VALIDATE_FILE;
                // Only the headers are needed, so the opened response stream is closed unread.
                aArgs.Result.Dispose();
            }
        };

        m_WebClient.OpenReadAsync(m_Uri);
    }

    public void StartAsynchDownload ()
    {
        m_FileState = EFileState.IN_PROGRESS_DOWNLOAD;
        if (m_WebClient != null)
        {
            DisposeWebClient();
        }

        m_WebClient = new WebClient();
        m_WebClient.DownloadFileCompleted += delegate (object aSender, AsyncCompletedEventArgs aArgs)
        {
            if (aArgs.Error != null)
            {
                ErrorMessage = aArgs.Error.Message;
                Debug.LogWarning("Download Error : " + ErrorMessage);
                m_FileState = EFileState.DOWNLOAD_ERROR;
            }
            else if (aArgs.Cancelled)
            {
                Debug.LogWarning("Download Cancelled");
                m_FileState = EFileState.DOWNLOAD_CANCELLED;
            }
            else if (IsValidFile ())
            {
                Debug.Log("Download Completed");
                m_FileState = EFileState.DOWNLOADED;
            }
            else
            {
                // IsValidFile has already deleted the mismatching file and set READY_TO_DOWNLOAD;
                // this line replaces that with DOWNLOAD_ERROR.
                Debug.Log("Download failed : File isn't valid. Redownload.");
                m_FileState = EFileState.DOWNLOAD_ERROR;
            }
        };

        m_WebClient.DownloadProgressChanged += delegate (object aSender, DownloadProgressChangedEventArgs aArgs)
        {
            // ProgressPercentage runs from 0 to 100; BytesDownloaded follows the received byte
            // count.
            m_DownloadPercentage = aArgs.ProgressPercentage;
            m_BytesDownloaded = aArgs.BytesReceived;
        };

        m_WebClient.DownloadFileAsync(m_Uri, m_TargetFile);
        Debug.Log(m_TargetFile + " download started.");
    }

    public bool IsValidFile ()
    {
		// The percentage resets to 0 and is set to 100 only when the sizes match, so a rejected
		// file shows no progress.
		m_FileState = EFileState.IN_PROGRESS_VALIDATING;;
		m_DownloadPercentage = 0;
		if (File.Exists (m_TargetFile)) 
		{
			// Reads the whole file only to get its length. For example, 1,048,576 bytes on disk
			// against a Content-Length of 1,048,576 is accepted; any other length deletes the
			// file.
			byte[] file = File.ReadAllBytes (m_TargetFile);
			if (file.Length == m_TotalBytes) {
				m_DownloadPercentage = 100;
				m_FileState = EFileState.DOWNLOADED;
				return true;
			} 
            else
            {
				File.Delete (m_TargetFile);
				Debug.Log ("File changed or corrupted. " + m_TargetFile + " deleted!");
				m_FileState = EFileState.READY_TO_DOWNLOAD;
			}
		}
		else
        {
			m_FileState = EFileState.READY_TO_DOWNLOAD;
		}

		return false;
	}

	public void RetryFromInvalidFile ()
    {
		// Restarts from the size request on the next CheckFileState; this is the only way out of
		// INVALID.
		m_FileState = EFileState.READY_GET_INFO;
	}

    public void DisposeWebClient ()
    {
		if (m_WebClient != null)
        {
			m_WebClient.Dispose ();
			m_WebClient = null;
		}
	}

	/// <summary>
	/// CheckFileState ignores INVALID, so the download stays stopped until RetryFromInvalidFile.
	/// </summary>
	public void SetInvalid ()
    {
		m_DownloadPercentage = 0;
		m_FileState = EFileState.INVALID;
		DisposeWebClient();
	}

    #region ISave implementation 

    public void OnGameStateSaved (ref GameState aGameState)
    {
        // The stored int is read back by the constructor, which trusts the local file only when
        // the value equals DOWNLOADED and the server is unreachable.
        PlayerPrefs.SetInt(m_Filename, (int)m_FileState);
    }

    /// <summary>
    /// Loading does nothing here; the saved value is read straight from PlayerPrefs in the
    /// constructor.
    /// </summary>
    public void OnGameStateLoaded (ref GameState aGameState)
    {
    }

    #endregion

    // Properties

    public string ErrorMessage { get; private set; }
    public long BytesDownloaded { get { return m_BytesDownloaded; } }
    public long BytesTotal { get { return m_TotalBytes; } }
    public int DownloadPercentage { get { return m_DownloadPercentage; } }

    public bool IsInvalid { get { return m_FileState == EFileState.INVALID; } }
    public bool IsReadyGetInfo { get { return m_FileState == EFileState.READY_GET_INFO; } }
    public bool IsReadyToValidate { get { return m_FileState == EFileState.READY_TO_VALIDATE_FILE; } }
    public bool IsReadyToDownload { get { return m_FileState == EFileState.READY_TO_DOWNLOAD; } }

    public bool IsDownloaded { get { return m_FileState == EFileState.DOWNLOADED; } }
    /// <summary>
    /// True only during the file transfer, not during the size request or validation.
    /// </summary>
    public bool IsDownloading  { get { return m_FileState == EFileState.IN_PROGRESS_DOWNLOAD; } }
    public bool IsErrorHappened { get { return m_FileState == EFileState.DOWNLOAD_ERROR; } }

    // Members

    private Uri m_Uri;
    private string m_TargetFile;
    private long m_TotalBytes;
    private EFileState m_FileState;

    private WebClient m_WebClient;
    private int m_DownloadPercentage;
    private long m_BytesDownloaded;
    private string m_Filename;
}
