/*
 * Picks the animator state for a scene transition from an inspector list of rules, each matching a
 * set of source screens and a set of target screens. Before every intro or outro it writes one of
 * two things into the shared InOutTransitionAnimator. It writes either the first matching rule's
 * state and skip fraction, or the in/out state names that animator held when Start ran.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CustomSceneTransitionHandler : SceneTransitionHandler, ICDCommandListener
{
	[Serializable]
	public struct CustomTransition
	{
		#region Variables
		public List<EScreen> fromScreens;
		public List<EScreen> toScreens;
		public string transitionState;
		/// <summary>
		/// Fraction of the clip length that the animator skips waiting for; 0.3 on a 2 s clip
		/// leaves 1.4 s of wait.
		/// </summary>
		[Range(0, 1)]
		public float skipWaitPerc;

		#endregion Variables
	}


	[Tooltip("Default transitions are the ones of InOutTransitionAnimator")]
	[SerializeField] private CustomTransition[] m_CustomTransitions;

	private string m_DefaultTransitionIn;
	private string m_DefaultTransitionOut;

	#region Methods

	/// <summary>
	/// Caches the animator's inspector state names after base.Start, so the no-match branches can
	/// restore them after a custom rule has overwritten them.
	/// </summary>
	public override void Start()
	{
		base.Start();

		m_DefaultTransitionIn = m_InOutTransitionAnimator.AnimationIn;
		m_DefaultTransitionOut = m_InOutTransitionAnimator.AnimationOut;
	}

	/// <summary>
	/// Scans in array order and returns the first rule that lists both screens, or -1, so earlier
	/// entries win when rules overlap.
	/// </summary>
	public int GetCustomTransitionIndex(EScreen aFromScreen, EScreen aToScreen)
	{
		for (int i = 0; i < m_CustomTransitions.Length; i++)
		{
			if (m_CustomTransitions[i].fromScreens.Contains(aFromScreen) &&
			    m_CustomTransitions[i].toScreens.Contains(aToScreen))
			{
				return i;
			}
		}
		return -1;
	}

	protected override void OnPlayIntro(EScreen aFromScreen, EScreen aToScreen)
	{
		int lIndex = GetCustomTransitionIndex(aFromScreen, aToScreen);
		if (lIndex != -1)
		{
			// The same state name serves as the intro here and as the outro below.
			m_InOutTransitionAnimator.AnimationIn = m_CustomTransitions[lIndex].transitionState;
			m_InOutTransitionAnimator.SkipNextAnimPerc = m_CustomTransitions[lIndex].skipWaitPerc;
		}
		else
		{
			// The skip fraction is left untouched here, so a value written by an earlier custom
			// rule stays in effect.
			m_InOutTransitionAnimator.AnimationIn = m_DefaultTransitionIn;
		}
	}

	protected override void OnPlayOutro(EScreen aFromScreen, EScreen aToScreen)
	{
		int lIndex = GetCustomTransitionIndex(aFromScreen, aToScreen);
		if (lIndex != -1)
		{
			m_InOutTransitionAnimator.AnimationOut = m_CustomTransitions[lIndex].transitionState;
			m_InOutTransitionAnimator.SkipNextAnimPerc = m_CustomTransitions[lIndex].skipWaitPerc;
		}
		else
		{
			m_InOutTransitionAnimator.AnimationOut = m_DefaultTransitionOut;
		}
	}

	#endregion Methods


}
