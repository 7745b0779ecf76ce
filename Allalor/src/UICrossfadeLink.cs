/*
 * Drives several groups of CanvasGroups from one shared alpha, so that a single animated value
 * crossfades them. Update applies the stored alpha again through SetAlpha every frame. In direct
 * mode each group's curve maps the shared alpha straight onto its CanvasGroups. In forced mode the
 * curves only decide which groups fade in, and each group then steps its own stored alpha up or
 * down by a time-based delta, using a threshold band around 0.5 so that the choice does not
 * flicker.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Class to allow multiple canvasGroups to listen to the same alpha value, so that they can be crossfaded by single animation call
/// </summary>
public class UICrossfadeLink : MonoBehaviour {

	[Range(0f, 1f)]
	[SerializeField]
	private float m_Alpha = 1f;
	public float Alpha { get { return m_Alpha; } }
	[Tooltip("If >= 0, groups are not faded by their alpha curve directly. They will fade in if their alpha is >= 0.5, else fade out, over this time.")]
	public float ForceFullFadeTime = -1f;
	[Tooltip("If Force Full Fade is on, once a forced fade has started it will not reverse directions unless group alpha goes above/below 0.5 by at least this much")]
	[Range(0, 0.5f)]
	public float ForceFadeStickiness = 0.1f;

	[Tooltip("If Force Full Fade is on, exactly one group will target full opacity at a time")]
	public bool ForceSingleGroupOnly = false;
	public UICrossfadeLinkGroup[] Groups;

	void Start() {
		// A delta of 1 makes forced-mode groups jump straight to fully in or fully out.
		SetAlpha(m_Alpha, 1f);
	}

	void Update() {
		// A full fade takes ForceFullFadeTime seconds; 0.5 s at 60 fps gives about 0.033 per
		// frame, while a time of 0 gives a delta of 1.
		SetAlpha(m_Alpha, (ForceFullFadeTime > 0 ? (Time.deltaTime / ForceFullFadeTime) : 1f));
	}

	public void SetAlpha(float aAlpha, float aForcedFadeDelta = 0f) {
		m_Alpha = aAlpha;

		if (ForceFullFadeTime >= 0f) {
			if (ForceSingleGroupOnly) {
				// Starts with the first group and prefers the one already fading in, so at least
				// one group is needed.
				UICrossfadeLinkGroup lFadeInGroup = Groups[0];
				for (int i = 0; i < Groups.Length; i++) {
					if (Groups[i].isFadingIn) {
						lFadeInGroup = Groups[i];
						break;
					}
				}

				float lFadeInAlpha = lFadeInGroup.AlphaCurve.Evaluate(Alpha);

				// A different group is chosen only once the current one's curve value falls below
				// 0.5 minus stickiness (0.4 with 0.1), and then the group with the highest curve
				// value wins.
				if (lFadeInAlpha < 0.5f - ForceFadeStickiness) {
					for (int i = 0; i < Groups.Length; i++) {
						float lAlpha = Groups[i].AlphaCurve.Evaluate(Alpha);
						if (lAlpha > lFadeInAlpha) {
							lFadeInGroup = Groups[i];
							lFadeInAlpha = lAlpha;
						}
					}
				}

				for (int i = 0; i < Groups.Length; i++) {
					Groups[i].isFadingIn = false;
				}
				lFadeInGroup.isFadingIn = true;
			}
			else {
				for (int i = 0; i < Groups.Length; i++) {
					float lAlpha = Groups[i].AlphaCurve.Evaluate(Alpha);
					// With stickiness 0.1, a group that is fading in keeps doing so down to 0.4,
					// while a group that is fading out needs 0.6 to turn around.
					Groups[i].isFadingIn =
						(Groups[i].isFadingIn ?
							(lAlpha >= 0.5f - ForceFadeStickiness) :
							(lAlpha >= 0.5f + ForceFadeStickiness)
						);
				}
			}

			for (int i = 0; i < Groups.Length; i++) {
				Groups[i].UpdateForceFade(aForcedFadeDelta);
			}
		}
		else {
			for (int i = 0; i < Groups.Length; i++) {
				Groups[i].SetCanvasGroupAlpha(Groups[i].AlphaCurve.Evaluate(aAlpha));
			}
		}
	}

	[ContextMenu("Setup Zone Tags")]
	void SetupZoneTags() {
		// Rebuilds the list as exactly two groups: the first takes one CanvasGroup from the first
		// child's first child, and the second takes one from each of the next six children.
		if (Groups.Length != 2) {
			Groups = new UICrossfadeLinkGroup[2];
			for (int i = 0; i < Groups.Length; i++)
				Groups[i] = new UICrossfadeLinkGroup();
		}

		Groups[0].CanvasGroups = new CanvasGroup[1];
		Groups[0].CanvasGroups[0] = transform.GetChild(0).GetChild(0).GetComponent<CanvasGroup>();

		Groups[1].CanvasGroups = new CanvasGroup[6];
		for (int i = 0; i < 6; i++)
			Groups[1].CanvasGroups[i] = transform.GetChild(i + 1).GetComponentInChildren<CanvasGroup>();
	}
}

[System.Serializable]
public class UICrossfadeLinkGroup {
	public CanvasGroup[] CanvasGroups;
	public AnimationCurve AlphaCurve;

	public float groupAlphaInternal = 0f; // Stores the group alpha before UI alpha (mainly now used for force fade)
	public bool isFadingIn = false;

	/// <summary>
	/// Moves the stored alpha towards 1 when fading in and towards 0 otherwise, clamped to 0–1.
	/// </summary>
	public void UpdateForceFade(float deltaFade) {
		if (!isFadingIn)
			deltaFade = -deltaFade;

		SetCanvasGroupAlpha(Mathf.Clamp01(groupAlphaInternal + deltaFade));
	}

	public void SetCanvasGroupAlpha(float aAlpha) {
		// The value is stored so that later forced fades carry on from it.
		groupAlphaInternal = aAlpha;
		for (int i = 0; i < CanvasGroups.Length; i++) {
			CanvasGroups[i].alpha = aAlpha;
		}
	}
}
