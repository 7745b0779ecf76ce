/*
 * Drives the loading bar from dispatches. LOADING_INCREASE_STEPS commands and BUNDLE_ADD_STEPS
 * reports grow the step total, and finished-step reports raise the done count. Every count change
 * recomputes a target fill, and LateUpdate eases the slider toward that target at a speed that
 * ramps up while the slider trails the real progress. When the slider reaches 1, the screen forces
 * the counts to match, moves to Complete and broadcasts INITIAL_LOADING_OVER and then
 * LOADING_SCREEN_ENDED, once only because of the state check. Status text and video percentages
 * arrive as commands and write straight to the label and the slider.
 */
using Allalor.Igloo.ExtensionMethods;
using UnityEngine;
using UnityEngine.UI;

using TMPro;
using DG.Tweening;
using Allalor.Igloo.AssetBundleUtil;

public class LoadingScreen : BaseScreen
{
	/// <summary>
	/// The "{0:0}" part rounds to a whole number, so a slider value of 0.756 shows as "76 %".
	/// </summary>
	private const string PERCENT_FORMAT = "{0:0} %";

	[HeaderAttribute("UI")]

	[SerializeField]
	Slider		m_ProgressSlider;
	[SerializeField]
	float		m_SmoothLoadingOnGoingSpeed;
	[SerializeField]
	float		m_SmoothLoadingCompleteSpeed;

	[SerializeField]
	TextMeshProUGUI m_TxtDebugLoadingPhase;
	[SerializeField]
	TextMeshProUGUI m_TxtDebugLoadingPercent;

	/// <summary>
	/// The order of the values matters: LateUpdate and FinishLoading compare states with &lt;, so
	/// each later value counts as further along.
	/// </summary>
	private enum ELoadingState
    {
		None,
		OnGoing,		//Just started, we don't know how much there's to load
		OnGoingComplete,//All the modules has been updated
		Complete
    }

	ELoadingState	m_State;

	int				m_LoadingStepsTotal;
	int				m_LoadingStepsDone;

	float			m_LoadingSpeed;
	float			m_TargetLoadingFillAmount;
	float			m_PreviousPercentage;

	/// <summary>
	/// This is float division, so a zero total does not throw but yields NaN (0/0) or positive
	/// infinity; with 3 of 4 steps done it gives 0.75.
	/// </summary>
	private float Progress
    {
		get { return (float) m_LoadingStepsDone / m_LoadingStepsTotal; }
    }

	public override void Setup(object aInfo)
    {
		base.Setup(aInfo);
		m_ProgressSlider.value = 0f;

		m_LoadingSpeed = m_SmoothLoadingOnGoingSpeed;
	}

	void UpdateLoadingProgress()
	{
		var progress = Progress;
		// The clamp keeps a done count above the total from pushing the target past a full bar.
		m_TargetLoadingFillAmount = Mathf.Min(progress, 1f);
	}

	void LateUpdate()
    {
		float currentLoadingPercentage = m_ProgressSlider.value;

		// smooth the slider animation
		if (currentLoadingPercentage < Progress)
        {
			// While the slider lags the real progress, the speed drifts toward the completion
			// speed with a lerp factor of twice the fixed time step per frame; otherwise it drops
			// back to the ongoing speed.
			m_LoadingSpeed = Mathf.Lerp(m_LoadingSpeed, m_SmoothLoadingCompleteSpeed, Time.fixedDeltaTime * 2);
        }
		else
        {
			m_LoadingSpeed = m_SmoothLoadingOnGoingSpeed;
		}

		// The slider only moves forward here. Example: slider 0.5, target 0.75, speed 0.5 and a
		// fixed step of 0.02 give 0.51 on this frame.
		if (m_TargetLoadingFillAmount > currentLoadingPercentage)
        {
			currentLoadingPercentage += m_LoadingSpeed * Time.fixedDeltaTime;
			currentLoadingPercentage = Mathf.Min(currentLoadingPercentage, 1);
			m_ProgressSlider.value = currentLoadingPercentage;
			UpdatePercentage();
		}

		// when the slider and our progress are max -> complete
		if(m_ProgressSlider.value >= 1 && m_State < ELoadingState.Complete)
        {
			// FinishLoading runs first so the counts and the target read as full before the
			// reports go out.
			FinishLoading();
			m_State = ELoadingState.Complete;
			NotifyUpdateFinished();
			Manager.CDCore.BroadcastReport(CDDispatchId.LOADING_SCREEN_ENDED);
		}
    }

	private void UpdatePercentage()
	{
		m_TxtDebugLoadingPercent.text = string.Format(PERCENT_FORMAT, m_ProgressSlider.value * 100f);
	}

	void StartLoadingSteps()
    {
		m_State = ELoadingState.OnGoing;
	}

	void AddLoadingSteps(int aNbSteps)
    {
		m_LoadingStepsTotal += aNbSteps;
		UpdateLoadingProgress();
	}

	void IncrementStepDone()
    {
		m_LoadingStepsDone += 1;
		UpdateLoadingProgress();
	}

	void FinishLoading()
    {
		m_LoadingSpeed = m_SmoothLoadingCompleteSpeed;
		m_LoadingStepsDone = m_LoadingStepsTotal;

		if(m_State < ELoadingState.OnGoingComplete)
        {
			m_State = ELoadingState.OnGoingComplete;
        }

		UpdateLoadingProgress();
	}

	void NotifyUpdateFinished()
    {
		Manager.CDCore.BroadcastReport(CDDispatchId.INITIAL_LOADING_OVER);
	}
	
    public override void OnCommand(CDDispatch aCDDispatch)
    {
		base.OnCommand(aCDDispatch);

		switch (aCDDispatch.m_DispatchID)
		{
			case CDDispatchId.LOADING_INCREASE_STEPS:
				AddLoadingSteps((int)aCDDispatch.m_Params[0]);
				break;

			case CDDispatchId.CONFIG_GAME_UPDATE:
				StartLoadingSteps();
				break;

			case CDDispatchId.LOADING_SCREEN_STATUS_TEXT:
				string statusText = (string) aCDDispatch.m_Params[0];
				if (!string.IsNullOrEmpty(statusText))
                {
					string statusTextLoc = allalor.common.patterns.Singleton<allalor.localization.driver.LocalizationDriver>.Instance.GetString(ELocSections.PreDownload, statusText);
					// With a second parameter, the localized string is used as a format with one
					// placeholder, filled with the percent plus "%" or with an empty string for
					// -1; with any other parameter count the text is shown unformatted.
					if (aCDDispatch.m_Params.Length == 2)
                    {
						int percent = (int)aCDDispatch.m_Params[1];
						// -1 == no value, no need to replace
						if (percent != -1)
						{
							statusTextLoc = string.Format(statusTextLoc, (int)aCDDispatch.m_Params[1] + "%");
						}
						else
                        {
							statusTextLoc = string.Format(statusTextLoc, string.Empty);
						}
					}
					SetTextDebugLoadingPhase(statusTextLoc);

				}
				else
                {
					SetTextDebugLoadingPhase(string.Empty);
				}
				break;

			case CDDispatchId.LOADING_SCREEN_VIDEO_PERCENTAGE:
				// for the videos, this action is send after each step, because the video setter wait the end of the video before sending the next step
				m_ProgressSlider.value += ((int)aCDDispatch.m_Params[0] - m_PreviousPercentage) / m_LoadingStepsTotal / 100;
				m_PreviousPercentage = (int)aCDDispatch.m_Params[0];
				UpdatePercentage();
				break;
		}
	}

    public override void OnReport(CDDispatch aCDDispatch)
    {
		base.OnReport(aCDDispatch);
		switch (aCDDispatch.m_DispatchID)
		{
            case CDDispatchId.LOADERS_STEP_END:
				IncrementStepDone();
				break;

            //BundleMgr
            case CDDispatchId.BUNDLE_ADD_STEPS:
                AddLoadingSteps((int)aCDDispatch.m_Params[0]);
                break;
            case CDDispatchId.BUNDLE_UPDATE_ERROR:
                break;
            // Each of these reports counts as one finished step against the total built from the
            // add-steps dispatches.
            case CDDispatchId.BUNDLE_FINISH_UPDATE_STEP:
            case CDDispatchId.MANAGERS_REGISTER_ENDED:
            case CDDispatchId.SAVE_INITIAL_LOADING_DONE:
                IncrementStepDone();
				break;
		}
    }

    public void SetTextDebugLoadingPhase(string a_Text)
	{
		m_TxtDebugLoadingPhase.SetText(a_Text);
	}
}
