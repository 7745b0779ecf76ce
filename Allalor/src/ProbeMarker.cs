/*
 * Shows a probe's marker on the space map and, while a ProbeExpireAction exists for that probe,
 * refreshes its remaining time every frame. Init binds the probe and looks up an existing
 * expiration. A later TIMED_ACTION_ADD dispatch for the same probe shows the timer and binds the
 * new action.
 */
using System;
using UnityEngine;
using TMPro;

public class ProbeMarker : MonoBehaviour, ICDReportListener
{
	#region Public properties ----
	public Probe Probe { get; private set; }
	#endregion ----

	#region Inspector variables ----
	[SerializeField]
	private TextMeshProUGUI m_TxtExpirationTime = null;
	#endregion ----

	#region Private variables ----
	/// <summary>
	/// Held weakly so the marker does not keep the timed action alive; once the action is
	/// collected, OnUpdate stops writing the text.
	/// </summary>
	private WeakReference m_ExpirationAction;
	#endregion ----

	#region Unity API ----
	private void Start()
	{
		Manager.CDCore.Register(this);
		Manager.Update.Register(EUpdateType.Normal, OnUpdate);
	}

	private void OnDestroy()
	{
		if(Manager.CDCore != null)
		{
			Manager.CDCore.Unregister(this);
		}

		if(Manager.Update != null)
		{
			Manager.Update.Unregister(EUpdateType.Normal, OnUpdate);
		}
	}
	#endregion ----

	#region ICDReportListener implementation ----
	public void OnReport(CDDispatch aCDDispatch)
	{
		CDDispatchId lDispatchID = aCDDispatch.m_DispatchID;
		switch (lDispatchID)
		{
		case CDDispatchId.TIMED_ACTION_ADD:
			OnTimedActionAdd((BaseTimedAction)aCDDispatch.m_Params[0]);
			break;
		}
	}
	#endregion ----

	#region Public methods ----
	public void Init(Probe aProbe)
	{
		Probe = aProbe;

		BaseTimedAction lAction = Manager.TimedAction.Find((BaseTimedAction aX)=> aX is ProbeExpireAction && (aX as ProbeExpireAction).Probe == aProbe);
		if(lAction == null)
		{
			EnableExpirationTimeTxtDisplay(false);
		}
		else
		{
			m_ExpirationAction = new WeakReference(lAction);
		}
	}
	#endregion ----

	#region Private methods ----
	private void OnTimedActionAdd(BaseTimedAction aAction)
	{
		ProbeExpireAction lExpirationAction = aAction as ProbeExpireAction;
		if(lExpirationAction != null && lExpirationAction.Probe == Probe)
		{
			EnableExpirationTimeTxtDisplay(true);
			m_ExpirationAction = new WeakReference(lExpirationAction);
		}
	}

	private void EnableExpirationTimeTxtDisplay(bool aEnable)
	{
		// Hides or shows the timer's parent object, not just the text itself.
		m_TxtExpirationTime.transform.parent.gameObject.SetActive(aEnable);
	}

	private void OnUpdate()
	{
		// Nothing is written until an expiration action has been bound.
		if(m_ExpirationAction != null && m_ExpirationAction.IsAlive)
		{
			m_TxtExpirationTime.text = (m_ExpirationAction.Target as BaseTimedAction).GetTimeRemainingInText();
		}
	}
	#endregion ----
}
