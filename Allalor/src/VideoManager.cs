/*
 * Plays configured videos full screen on PLAYVIDEO commands, and downloads every configured video
 * file before loading continues. DownloadVideos builds one VideoFileDownload per video file name.
 * A coroutine then polls them every 0.1 s, advancing each one and averaging their percentages into
 * loading-screen updates, until the average reaches 100 and the completion callback runs. A failed
 * download is marked invalid and an error popup is shown. Closing that popup, seen as a
 * SCREEN_CLOSE report, sends every invalid download back to the size request. Playback reports
 * PLAYVIDEO_OVER or PLAYVIDEO_ERROR.
 */
using Allalor.Igloo.ExtensionMethods;
using allalor.common.patterns;
using allalor.localization.driver;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class VideoManager : AbstractManager, ICDCommandListener, ICDReportListener
{
	[Header("Player config")]
	[SerializeField] private Color m_BgColor = Color.black;
	/// <summary>
	/// PlayVideoByName sets this to CancelOnInput before each playback.
	/// </summary>
	[SerializeField] private FullScreenMovieControlMode m_MovieControlMode;
	[SerializeField] private FullScreenMovieScalingMode m_MovieScalingMode = FullScreenMovieScalingMode.AspectFit;

    /// <summary>
    /// Each download URI is this string followed directly by the file name, so it must carry its
    /// own trailing separator.
    /// </summary>
    [Header("Assets")]
	[SerializeField] private string m_DownloadVideosUrl;

    // Variables

    public bool DisableVideos = false;

    /// <summary>
    /// Filled by DownloadVideos; each call appends new entries without clearing the older ones.
    /// </summary>
    private List<VideoFileDownload> m_VideoFileDownload = new List<VideoFileDownload>();

    // Events

    private Action m_OnDownloadEndedCallback = null;

    // Public Methods

    private void OnDestroy()
    {
        Manager.CDCore.Unregister(this as ICDCommandListener);
        Manager.CDCore.Unregister(this as ICDReportListener);
    }

    public override void Register()
    {
        Manager.Video = this;

        Manager.CDCore.BroadcastReport(CDDispatchId.MANAGER_REGISTER_ENDED, gameObject.name);
    }

    public override IEnumerator Init()
	{
        // Listeners are registered in Init and removed in OnDestroy.
        Manager.CDCore.Register(this as ICDCommandListener);
        Manager.CDCore.Register(this as ICDReportListener);

        yield return base.Init();

        Manager.CDCore.BroadcastReport(CDDispatchId.MANAGER_READY_TO_RUN, gameObject.name);
    }

    // Implements ICDDispatchListener

    public void OnCommand(CDDispatch aCDDispatch)
    {
        switch (aCDDispatch.m_DispatchID)
        {
            case CDDispatchId.PLAYVIDEO:
                // The first parameter must be the video id string; any other type makes the cast
                // throw.
                PlayVideoById((string)aCDDispatch.m_Params[0]);
                break;

            default:
                break;
        }
    }

    private void PlayVideoById (string aVideoId)
    {
        if (DisableVideos)
        {
            return;
        }

        // An unknown id reports PLAYVIDEO_ERROR with that id instead of playing.
        DVideo lvVideoFile = TemplateConfig.VideoConfig.GetVideo(aVideoId);
        if (lvVideoFile == null)
        {
            string lvError = "VideoManager :: PlayVideoById :: VideoId {0} not found, please make sure the this Id exist.";
            Debug.LogError(string.Format(lvError, aVideoId));
            Manager.CDCore.BroadcastReport(CDDispatchId.PLAYVIDEO_ERROR, aVideoId);
            return;
        }

        // An empty file name is reported the same way as an unknown id.
        string lvVideoName = lvVideoFile.GetFileName();
        if (string.IsNullOrEmpty(lvVideoName))
        {
            string lvError = "VideoManager :: PlayVideoById :: VideoId {0} could not find file name for this device resolution {1}x{2}, please make that this device is supported.";
            Debug.LogError(string.Format(lvError, aVideoId, Screen.width, Screen.height));
            Manager.CDCore.BroadcastReport(CDDispatchId.PLAYVIDEO_ERROR, aVideoId);
            return;
        }

        StartCoroutine(PlayVideoByName(lvVideoName));
    }

    private IEnumerator PlayVideoByName(string aVideoFilename)
    {
        if (DisableVideos)
        {
            yield break;
        }

        // The file DownloadVideos fetched to the persistent data folder.
        string videoPath = Allalor.Igloo.AssetBundle.Util.CombinePath(Application.persistentDataPath, aVideoFilename);

        m_MovieControlMode = FullScreenMovieControlMode.CancelOnInput;
        // The file is looked up in persistentDataPath, where VideoFileDownload stores it.
        bool success = Handheld.PlayFullScreenMovie(videoPath, m_BgColor, m_MovieControlMode, m_MovieScalingMode);

        Debug.Log("Video preview : " + videoPath + "   success? " + success);

        if (success)
        {
            // Waits for the end of the frame, then reports PLAYVIDEO_OVER with the file name
            // rather than the id.
            yield return new WaitForEndOfFrame();

            Manager.CDCore.BroadcastReport(CDDispatchId.PLAYVIDEO_OVER, aVideoFilename);
        }
        else
        {
            string lvError = "VideoManager :: PlayVideoById :: Error: Could not play video {0}, please make sure that the video is loaded";
            Debug.LogError(string.Format(lvError, aVideoFilename));
            Manager.CDCore.BroadcastReport(CDDispatchId.PLAYVIDEO_ERROR, aVideoFilename);
        }
    }

    // Download

    public void DownloadVideos (Action aOnDownloadStepStart = null, Action aOnDownloadStepComplete = null)
    {
        // Stored before the disabled check, so the same callback serves all three exits: disabled,
        // nothing to download, and completion of polling.
        m_OnDownloadEndedCallback = aOnDownloadStepComplete;

        if (DisableVideos)
        {
            if (m_OnDownloadEndedCallback != null)
            {
                m_OnDownloadEndedCallback();
            }
            return;
        }

        List<DVideo> lvVideoList = TemplateConfig.VideoConfig.VideoList;

        for (int i = 0; i < lvVideoList.Count; i++)
        {
            string filename = lvVideoList[i].GetFileName();

            // Videos without a file name are skipped; for example, three configured videos with
            // one empty name give two downloads.
            if (!string.IsNullOrEmpty(filename))
                m_VideoFileDownload.Add(new VideoFileDownload(new Uri(m_DownloadVideosUrl + filename), filename));
        }

        // While the server is reachable, every new entry starts in READY_GET_INFO. So this branch
        // is taken only when every file was accepted offline or no video has a file name.
        if (!IsAnyVideoToDownload())
        {
            Debug.LogWarning("VideoManager :: DownloadVideo :: No video need to be downloaded.");
            if (m_OnDownloadEndedCallback != null)
            {
                m_OnDownloadEndedCallback();
            }
        }
        else
        {
            if (aOnDownloadStepStart != null)
            {
                // The start callback runs only when a download phase actually begins.
                aOnDownloadStepStart();
            }

            Manager.CDCore.BroadcastCommandNoTrace(CDDispatchId.LOADING_SCREEN_STATUS_TEXT, "UI_LOADING_VIDEOS_FILES_STEP_2");
            StartCoroutine(CheckVideosStates());
        }
    }

    private IEnumerator CheckVideosStates ()
    {
        // Each pass waits 0.1 s, then advances every entry by one step.
        yield return new WaitForSeconds(0.1f);

        int totalPercentageDownloaded = 0;
        foreach (VideoFileDownload videoFileDownload in m_VideoFileDownload)
        {
            if (videoFileDownload.IsErrorHappened)
            {
                // Failed entries become INVALID, so they stop being polled, and one popup opens
                // for each failed entry.
                videoFileDownload.SetInvalid();
                ShowInternetRequiredPopup();
            }
            else if (videoFileDownload.IsDownloaded)
            {
                // DisposeWebClient does nothing once the client is already null.
                videoFileDownload.DisposeWebClient();
            }
            else
            {
                videoFileDownload.CheckFileState();
            }

            // Integer average: two files at 100 and 50 sum to 150, which over 2 gives 75.
            // Completion needs every file at 100, since 100 and 99 give 199 / 2 = 99.
            totalPercentageDownloaded += videoFileDownload.DownloadPercentage;
        }

        // Guards against division by zero.
        if (m_VideoFileDownload.Count > 0)
        {
            totalPercentageDownloaded /= m_VideoFileDownload.Count;
        }

        if (totalPercentageDownloaded == 100)
        {
            Debug.Log("ALL VIDEOS DOWNLOADED ENDED! with percentage : " + totalPercentageDownloaded);
            if (m_OnDownloadEndedCallback != null)
            {
                m_OnDownloadEndedCallback();
            }
        }
        else
        {
            Manager.CDCore.BroadcastCommandNoTrace(CDDispatchId.LOADING_SCREEN_STATUS_TEXT, "UI_LOADING_VIDEOS_FILES_STEP_2", totalPercentageDownloaded);
            Manager.CDCore.BroadcastCommandNoTrace(CDDispatchId.LOADING_SCREEN_VIDEO_PERCENTAGE, totalPercentageDownloaded);
            // Starts a new coroutine for the next pass instead of looping. Polling continues while
            // any file is below 100, including INVALID entries, whose percentage is 0.
            StartCoroutine(CheckVideosStates());
        }
    }

    private bool IsAnyVideoToDownload ()
    {
        return m_VideoFileDownload.Any(aVideoFileDownload => !aVideoFileDownload.IsDownloaded);
    }

    private void ShowInternetRequiredPopup ()
    {
        LocalizationDriver lvLocalization = Singleton<LocalizationDriver>.Instance;
        // Popup texts come from the PreDownload localization section, with the confirm button used
        // for retry.
        PopupConfig lvPopupConfig = new PopupConfig
        {
            ConfirmButtonLocKey = lvLocalization.GetString(ELocSections.PreDownload, "UI_POPUP_UpdateServerUnreachable_BTN_Retry"),
            TitleLocKey = lvLocalization.GetString(ELocSections.PreDownload, "UI_POPUP_UpdateServerUnreachable_Title"),
            TextLocKey = lvLocalization.GetString(ELocSections.PreDownload, "UI_POPUP_UpdateServerUnreachable_Desc")
        };

        Manager.CDCore.BroadcastCommand(CDDispatchId.SCREEN_OPEN, EScreen.PopupError, lvPopupConfig);
    }

	// ICDReportListener

	public void OnReport(CDDispatch aCDDispatch)
	{
		switch (aCDDispatch.m_DispatchID)
		{
			case CDDispatchId.SCREEN_CLOSE:
				// The first parameter of SCREEN_CLOSE is taken to be the closed BaseScreen.
				BaseScreen screen = (BaseScreen)aCDDispatch.m_Params[0];
				switch (screen.ScreenType)
				{
					case EScreen.PopupError:
						// Closing any PopupError screen retries every INVALID download, whatever
						// opened the popup; the next poll then restarts each from the size
						// request.
						var videoFileDownloads = m_VideoFileDownload.Where(videoFileDownload => videoFileDownload.IsInvalid);
						foreach (VideoFileDownload videoFileDownload in videoFileDownloads)
							videoFileDownload.RetryFromInvalidFile();
						break;
				}
				break;
		}
	}
}
