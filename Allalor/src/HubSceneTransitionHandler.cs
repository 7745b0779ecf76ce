/*
 * Chooses intro and outro animations for moves between hub screens. A screen's position in
 * m_ScreensOrder gives the direction of travel. m_ScreenTransitions holds, per screen, up/down
 * animation names plus overrides for particular partner screens. An override for the partner
 * screen wins; otherwise the index comparison picks the up or down name, and equal indices give an
 * empty name written into the shared InOutTransitionAnimator.
 */
using UnityEngine;

public class HubSceneTransitionHandler : SceneTransitionHandler
{
	#region Variables

	[SerializeField] private EScreen[] m_ScreensOrder;
	[SerializeField] ScreenTransitions[] m_ScreenTransitions;

	#endregion Variables

	#region Methods

	/// <summary>
	/// Returns -1 for a screen not in the order, which then counts as lower than every listed
	/// screen.
	/// </summary>
	private int GetScreenOrderIndex(EScreen aScreen)
	{
		for (int i = 0; i < m_ScreensOrder.Length; i++)
		{
			if (m_ScreensOrder[i] == aScreen)
			{
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// Returns the first entry for the screen, or, when none exists, a default struct whose names
	/// and override arrays are null.
	/// </summary>
	private ScreenTransitions GetTransitionsByScreen(EScreen aScreen)
	{
		for (int i = 0; i < m_ScreenTransitions.Length; i++)
		{
			if (m_ScreenTransitions[i].screenType == aScreen)
			{
				return m_ScreenTransitions[i];
			}
		}
		return default(ScreenTransitions);
	}

	/// <summary>
	/// Returns the first override whose screen matches. It returns an empty string otherwise,
	/// including when the array is null as in a default entry.
	/// </summary>
	private string SearchForSpecificTransition(SpecificScreenTransition[] aSpecificTransitions, EScreen aToScreen)
    {
		if (aSpecificTransitions != null)
		{
			for (int i = 0; i < aSpecificTransitions.Length; i++)
			{
				if (aSpecificTransitions[i].screen == aToScreen)
				{
					return aSpecificTransitions[i].animation;
				}
			}
		}
		return string.Empty;
	}

	protected override void OnPlayIntro(EScreen aFromScreen, EScreen aToScreen)
	{
		int lFromScreenIndex = GetScreenOrderIndex(aFromScreen);
		int lToScreenIndex = GetScreenOrderIndex(aToScreen);

		// The intro uses the arriving screen's settings and searches its overrides by the screen
		// being left.
		ScreenTransitions lTransitions = GetTransitionsByScreen(aToScreen);
		string lSpecificTransition = SearchForSpecificTransition(lTransitions.transitionIn.specificTransitions, aFromScreen);
		
		if (lSpecificTransition.Length > 0)
		{
			m_InOutTransitionAnimator.AnimationIn = lSpecificTransition;
		}
		else
		{
			// With the order [A, B, C], going from A to C compares 0 < 2, so C plays its fromUp
			// name.
			if (lFromScreenIndex < lToScreenIndex)
			{
				m_InOutTransitionAnimator.AnimationIn = lTransitions.transitionIn.fromUp;
			}
			else if (lFromScreenIndex > lToScreenIndex)
			{
				m_InOutTransitionAnimator.AnimationIn = lTransitions.transitionIn.fromDown;
			}
			else
			{
				// Equal indices, including two unlisted screens both at -1, clear the name, so
				// name-based playback in InOutTransitionAnimator skips the animation.
				m_InOutTransitionAnimator.AnimationIn = string.Empty;
			}
		}
	}

	protected override void OnPlayOutro(EScreen aFromScreen, EScreen aToScreen)
	{
		int lFromScreenIndex = GetScreenOrderIndex(aFromScreen);
		int lToScreenIndex = GetScreenOrderIndex(aToScreen);

		// The outro uses the departing screen's settings and searches its overrides by the
		// destination.
		ScreenTransitions lTransitions = GetTransitionsByScreen(aFromScreen);
		string lSpecificTransition = SearchForSpecificTransition(lTransitions.transitionOut.specificTransitions, aToScreen);

		if (lSpecificTransition.Length > 0)
		{
			m_InOutTransitionAnimator.AnimationOut = lSpecificTransition;
		}
		else
		{
			if (lFromScreenIndex < lToScreenIndex)
			{
				m_InOutTransitionAnimator.AnimationOut = lTransitions.transitionOut.toDown;
			}
			else if (lFromScreenIndex > lToScreenIndex)
			{
				m_InOutTransitionAnimator.AnimationOut = lTransitions.transitionOut.toUp;
			}
			else
			{
				m_InOutTransitionAnimator.AnimationOut = string.Empty;
			}
		}
	}

	#endregion Methods

	#region Structs

	[System.Serializable]
	private struct FromUpDownTransition
	{
		public string fromUp;
		public string fromDown;
		public SpecificScreenTransition[] specificTransitions;
	}

	[System.Serializable]
	private struct ToUpDownTransition
	{
		public string toUp;
		public string toDown;
		public SpecificScreenTransition[] specificTransitions;
	}

	[System.Serializable]
	private struct SpecificScreenTransition
	{
		public EScreen screen;
		public string animation;
	}

	[System.Serializable]
	private struct ScreenTransitions
	{
		public EScreen screenType;
		public FromUpDownTransition transitionIn;
		public ToUpDownTransition transitionOut;
	}

	#endregion Structs
}
