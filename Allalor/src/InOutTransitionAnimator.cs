/*
 * Plays a transition's in and out animation on an Animator and waits, as a coroutine, for it to
 * finish. When the animator has the bool parameter named by m_ParameterName, intro and outro just
 * set it true or false. Otherwise they play the state named by AnimationIn or AnimationOut. Either
 * way the wait lasts the current clip's length minus the skip fraction, an animation event can cut
 * it short, and WaitEndAnimTimer reads -1 when nothing could be played.
 */
using System.Collections;
using UnityEngine;

public class InOutTransitionAnimator : MonoBehaviour
{
    #region Variables

	private static string DEFAULT_TRANSITION_PARAMETER = "isTransitionEnable";
    private static string DEFAULT_TRANSITION_NAME = "Transition";

	[SerializeField] private string m_ParameterName = DEFAULT_TRANSITION_PARAMETER;
	[SerializeField] private string m_AnimationIn;
    [SerializeField] private string m_AnimationOut;
    [SerializeField] private string m_LayerName = DEFAULT_TRANSITION_NAME;
	[SerializeField] private Animator m_Animator;

    /// <summary>
    /// Layer index from GetLayerIndex; -1 when the named layer does not exist.
    /// </summary>
    private int m_TransitionLayer;
	private bool m_IsParameterFound;
	private bool m_AnimationSkipped;
	private float m_WaitEndAnimTimer;
	private float m_SkipNextAnimPerc;
	/// <summary>
	/// Last requested bool state, reapplied on enable.
	/// </summary>
	private bool m_IsCurrentStateIn;
	#endregion Variables

	#region Properties

	public string AnimationIn
	{
		get
		{
			return m_AnimationIn;
		}
		set
		{
			m_AnimationIn = value;
		}
	}

	public string AnimationOut
	{
		get
		{
			return m_AnimationOut;
		}
		set
		{
			m_AnimationOut = value;
		}
	}

	public float WaitEndAnimTimer
	{
		get
		{
			return m_WaitEndAnimTimer;
		}
	}

	/// <summary>
	/// Not reset after a wait, so the fraction applies to every later transition until it is set
	/// again.
	/// </summary>
	public float SkipNextAnimPerc
	{
		set
		{
			m_SkipNextAnimPerc = value;
		}
	}

	#endregion Properties

	#region Methods

	private void Awake()
	{
		if (m_Animator != null)
		{
            m_TransitionLayer = m_Animator.GetLayerIndex(m_LayerName);

			// Parameter mode is decided once here; without the parameter, this component plays
			// states by name.
			m_IsParameterFound = HasParameter(m_ParameterName);
			if (!m_IsParameterFound)
			{
				Debug.Log("InOutTransitionAnimator :: Awake :: [OBSOLETE] - " + m_Animator.name);
			}
		}
		else
		{
			Debug.LogError("InOutTransitionAnimator :: Awake :: Missing animator on prefab " + name + "!");
		}
	}

	/// <summary>
	/// Reapplies the stored state so a re-enabled animator matches the last intro or outro request.
	/// </summary>
	private void OnEnable()
	{
		SetCurrentStateIn(m_IsCurrentStateIn);
	}

	private void SetCurrentStateIn(bool aIsStateIn)
	{
		m_IsCurrentStateIn = aIsStateIn;
		if (m_IsParameterFound)
		{
			m_Animator.SetBool(m_ParameterName, aIsStateIn);
		}
	}

    public float GetCurrentClipDuration()
    {
        AnimatorClipInfo[] lAnimClips;
		if (m_TransitionLayer == -1)
		{
			Debug.Log("InOutTransitionAnimator :: GetCurrentClipDuration :: Layer (" + m_LayerName + ") not found on " + m_Animator.name + "!");
			// Falls back to layer 0 when the transition layer is missing.
			lAnimClips = m_Animator.GetCurrentAnimatorClipInfo(0);
		}
		else
		{
			lAnimClips = m_Animator.GetCurrentAnimatorClipInfo(m_TransitionLayer);
		}

		if (lAnimClips.Length == 0)
		{
			return 0;
		}
		// The length is already in seconds, so a 1 s clip waits 1 s at any frame rate.
		return lAnimClips[0].clip.length;
    }

    private bool CanPlayAnim(string aAnimState)
    {
        return (m_Animator != null) && (!string.IsNullOrEmpty(aAnimState));
    }

	private bool HasParameter(string aParameterName)
	{
		int lCount = m_Animator.parameterCount;
		for (int i = 0; i < lCount; i++)
		{
			if (m_Animator.parameters[i].name == aParameterName)
			{
				return true;
			}
		}
		return false;
	}

	public IEnumerator PlayIntro()
    {
		Manager.CDCore.BroadcastCommand(CDDispatchId.CAMERA_SHAKE_STOP);
		
		// In parameter mode the state names are not used, so an empty AnimationIn does not stop
		// the intro.
		if (m_IsParameterFound)
        {
			SetCurrentStateIn(true);
        }
        else
        {
			if (!CanPlayAnim(m_AnimationIn))
			{
				Debug.LogWarning("InOutTransitionAnimator :: PlayIntro :: AnimationIn Not found");
				// Marks that nothing was played, then ends without waiting.
				m_WaitEndAnimTimer = -1;
				yield break;
			}
			m_Animator.Play(m_AnimationIn);
        }

		yield return StartCoroutine(AnimationEndCheck());
	}

	public IEnumerator PlayOutro()
    {
		Manager.CDCore.BroadcastCommand(CDDispatchId.CAMERA_SHAKE_STOP);

		if (m_IsParameterFound)
        {
			SetCurrentStateIn(false);
        }
        else
        {
			if (!CanPlayAnim(m_AnimationOut))
			{
				Debug.LogWarning("InOutTransitionAnimator :: PlayOutro :: AnimationOut Not found");
				m_WaitEndAnimTimer = -1;
				yield break;
			}
			m_Animator.Play(m_AnimationOut);
        }

		yield return StartCoroutine(AnimationEndCheck());
	}

	/// <summary>
	/// Called from an animation event; it ends the current wait loop at its next check.
	/// </summary>
	public void AnimEvent_SkipAnimationEndCheck()
	{
		m_AnimationSkipped = true;
	}

	private IEnumerator AnimationEndCheck()
	{
		m_AnimationSkipped = false;
		m_WaitEndAnimTimer = 0;
		// After this frame, the clip info reflects the newly entered state.
		yield return null; //We wait one frame for the begin of the animation
		// A 2 s clip with a skip fraction of 0.25 gives a 1.5 s wait.
		m_WaitEndAnimTimer = GetCurrentClipDuration() * (1 - m_SkipNextAnimPerc);
		// The countdown follows the animator's update mode: scaled frame time, fixed steps, or,
		// for any other mode, real time, which still ends when the time scale is zero.
		if (m_Animator.updateMode == AnimatorUpdateMode.Normal)
		{
			while (m_WaitEndAnimTimer > 0 && !m_AnimationSkipped)
			{
				yield return null;
				m_WaitEndAnimTimer -= Time.deltaTime;
			}
		}
		else if (m_Animator.updateMode == AnimatorUpdateMode.AnimatePhysics)
		{
			while (m_WaitEndAnimTimer > 0 && !m_AnimationSkipped)
			{
				yield return new WaitForFixedUpdate();
				m_WaitEndAnimTimer -= Time.fixedDeltaTime;
			}
		}
		else
		{
			float lEndTime = Time.realtimeSinceStartup + m_WaitEndAnimTimer;
			while (Time.realtimeSinceStartup < lEndTime && !m_AnimationSkipped)
			{
				yield return null;
			}
		}
		m_WaitEndAnimTimer = 0;
	}

	#endregion Methods
}
