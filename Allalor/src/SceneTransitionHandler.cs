/*
 * Plays scene intro and outro animations in response to CDCore commands and reports their start
 * and end. The handler registers with CDCore on Start and unregisters on destroy, and subclasses
 * can hook OnPlayIntro and OnPlayOutro.
 */
using System.Collections;
using UnityEngine;

public class SceneTransitionHandler : MonoBehaviour, ICDCommandListener
{
	[SerializeField]
	protected InOutTransitionAnimator m_InOutTransitionAnimator;

	public virtual void Start()
	{
		Manager.CDCore.Register( this );
	}

	private void OnDestroy()
	{
		if( Manager.CDCore != null )
		{
			Manager.CDCore.Unregister( this );
		}
	}

	public void OnCommand( CDDispatch aCDDispatch )
	{
		switch( aCDDispatch.m_DispatchID )
		{
			case CDDispatchId.SCENE_TRANSITION_IN:
				{
					StartCoroutine( PlayIntroAndNotify( aCDDispatch.m_Params ) );
					break;
				}

			case CDDispatchId.SCENE_TRANSITION_OUT:
				{
					StartCoroutine( PlayOutroAndNotify( aCDDispatch.m_Params ) );
					break;
				}
		}
	}

	/// <summary>
	/// aParams holds the from and to screens, and for the intro a third value that is forwarded in
	/// the over report.
	/// </summary>
	private IEnumerator PlayIntroAndNotify( object[] aParams )
	{
		OnPlayIntro( (EScreen) aParams[0], (EScreen) aParams[1] );
		StartCoroutine( m_InOutTransitionAnimator.PlayIntro() );

		// A negative WaitEndAnimTimer skips the wait, and the over report follows immediately.
		// Otherwise the start report comes one frame later with the clip duration, then the
		// coroutine waits until the timer reaches zero.
		if( m_InOutTransitionAnimator.WaitEndAnimTimer >= 0f )
		{
			yield return 0;
			Manager.CDCore.BroadcastReport( CDDispatchId.SCENE_TRANSITION_IN_START, aParams[0], m_InOutTransitionAnimator.GetCurrentClipDuration() );
			while( m_InOutTransitionAnimator.WaitEndAnimTimer > 0f )
			{
				yield return 0;
			}
		}
		Manager.CDCore.BroadcastReport( CDDispatchId.SCENE_TRANSITION_IN_OVER, aParams[0], aParams[1], aParams[2] );
	}

	protected virtual void OnPlayIntro( EScreen aFromScreen, EScreen aToScreen )
	{

	}

	private IEnumerator PlayOutroAndNotify( object[] aParams )
	{
		OnPlayOutro( (EScreen) aParams[0], (EScreen) aParams[1] );
		StartCoroutine( m_InOutTransitionAnimator.PlayOutro() );

		if( m_InOutTransitionAnimator.WaitEndAnimTimer >= 0f )
		{
			yield return 0;
			Manager.CDCore.BroadcastReport( CDDispatchId.SCENE_TRANSITION_OUT_START, aParams[0], m_InOutTransitionAnimator.GetCurrentClipDuration() );
			while( m_InOutTransitionAnimator.WaitEndAnimTimer > 0f )
			{
				yield return 0;
			}
		}
		// The outro's over report carries only the first two parameters.
		Manager.CDCore.BroadcastReport( CDDispatchId.SCENE_TRANSITION_OUT_OVER, aParams[0], aParams[1] );
	}

	protected virtual void OnPlayOutro( EScreen aFromScreen, EScreen aToScreen )
	{

	}
}
