/*
 * Draws a shuttle on the space map: its localized name, a status line, a selection effect and a
 * visual that turns toward its travel destination. Init must set the shuttle before Start, since
 * Start reads the shuttle's data to build the status. UpdateStatus caches the shuttle's
 * TravelShuttleAction. OnUpdate uses it every frame for the remaining-time text, and
 * LookAtTravelDestination uses it to aim the visual and schedule the turn back. CDCore dispatches
 * about taps, timed actions, energy, resets and culture changes drive the redraws.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using TMPro;

public class ShuttleMarker : MonoBehaviour, ICDReportListener
{
	#region Public properties ----
	public Shuttle Shuttle { get; private set; }
	#endregion ----

	#region Inspector variables ----
	[SerializeField]
	private Transform m_ShuttleVisualTransform;
	[SerializeField]
	private TextMeshProUGUI m_TxtShuttleName;
	[SerializeField]
	private TextMeshProUGUI m_TxtStatus;
	/// <summary>
	/// Degrees per second, used both to turn the visual and to estimate how long a turn takes.
	/// </summary>
	[SerializeField]
	private float m_RotationSpeed;
	[SerializeField]
	private GameObject m_SelectedFX;
	#endregion ----

	#region Private fields ----
	/// <summary>
	/// Null unless the shuttle is travelling and a matching action was found; UpdateStatus clears
	/// it on every call.
	/// </summary>
	private TravelShuttleAction m_TravelShuttleAction = null;
	#endregion ----

	#region Unity API ----
	private void Start()
	{
		Manager.CDCore.Register( this );
		Manager.Update.Register( EUpdateType.Normal, OnUpdate );
		// The visual starts at the base rotation before any turn toward a destination is applied.
		ResetRotation(true);

		UpdateStatus();

		if(m_TravelShuttleAction != null)
		{
			LookAtTravelDestination();
		}
	}

	private void OnDestroy()
	{
		if(Manager.CDCore != null)
		{
			Manager.CDCore.Unregister( this );
		}

		if(Manager.Update != null)
		{
			Manager.Update.Unregister( EUpdateType.Normal, OnUpdate );
		}
	}
	#endregion ----

	#region ICDReportListener implementation ----
	public void OnReport(CDDispatch aCDDispatch)
	{
		switch(aCDDispatch.m_DispatchID)
		{
		case CDDispatchId.SPACEMAP_SHUTTLE_TAP:
			OnShuttleTap((Shuttle)aCDDispatch.m_Params[0]);
			break;

		// Tapping anything other than a shuttle clears this marker's selection effect.
		case CDDispatchId.SPACEMAP_SUBZONE_TAP:
		case CDDispatchId.SPACEMAP_MISSION_TAP:
		case CDDispatchId.SPACEMAP_MERCHANT_TAP:
		case CDDispatchId.SPACEMAP_DESELECT:
			UpdateSelection(false);
			break;

		case CDDispatchId.TIMED_ACTION_ADD:
		case CDDispatchId.TIMED_ACTION_ADD_OWNER:
			OnTimedActionAdd((BaseTimedAction)aCDDispatch.m_Params[0]);
			break;
		case CDDispatchId.TIMED_ACTION_REMOVE:
			OnTimedActionRemove((BaseTimedAction)aCDDispatch.m_Params[0]);
			break;
		case CDDispatchId.TIMED_ACTION_COMPLETE:
			OnTimedActionComplete((BaseTimedAction)aCDDispatch.m_Params[0]);
			break;

		case CDDispatchId.SHUTTLE_OUT_OF_ENERGY:
			OnShuttleOutOfEnergy((Shuttle)aCDDispatch.m_Params[0]);
			break;

		case CDDispatchId.SPACEMAP_RESET:
		case CDDispatchId.CULTURE_CHANGE:
			UpdateDisplay();
			break;
		}
	}
	#endregion ----

	#region Event handlers ----
	private void OnShuttleTap( Shuttle aShuttle )
	{
		// Every marker receives the tap, so only the tapped shuttle's marker turns its effect on
		// and all others turn theirs off.
		UpdateSelection(aShuttle == Shuttle);
	}

	private void OnTimedActionAdd(BaseTimedAction aAction)
	{
		if(aAction is TravelShuttleAction)
		{
			TravelShuttleAction lTravelShuttleAction = aAction as TravelShuttleAction;
			if(lTravelShuttleAction.Shuttle == Shuttle)
			{
				UpdateDisplay();
				LookAtTravelDestination();
			}
		}
	}

	private void OnTimedActionRemove(BaseTimedAction aAction)
	{
		if(aAction is TravelShuttleAction)
		{
			TravelShuttleAction lTravelShuttleAction = aAction as TravelShuttleAction;
			if(lTravelShuttleAction.Shuttle == Shuttle)
			{
				UpdateDisplay();
			}
		}
	}

	private void OnTimedActionComplete(BaseTimedAction aAction)
	{
		if(aAction is RegenEnergyAction)
		{
			RegenEnergyAction lRegenAction = aAction as RegenEnergyAction;
			if(lRegenAction.Shuttle == Shuttle)
			{
				UpdateDisplay();
			}
		}

		if(aAction is TravelShuttleAction)
		{
			TravelShuttleAction lTravelShuttleAction = aAction as TravelShuttleAction;
			if(lTravelShuttleAction.Shuttle == Shuttle)
			{
				UpdateDisplay();
			}
		}
	}

	private void OnShuttleOutOfEnergy( Shuttle aShuttle )
	{
		if(aShuttle == Shuttle)
		{
			UpdateDisplay();
		}
	}
	#endregion ----

	#region Public methods ----
	public void Init(Shuttle aShuttle)
	{
		Shuttle = aShuttle;

		UpdateDisplay();
	}
	#endregion ----

	#region Private methods ----
	private void UpdateDisplay()
	{
		m_TxtShuttleName.text = Manager.Localization.GetString(ELocSections.content, Shuttle.ShuttleName);
		UpdateStatus();
	}

	private void UpdateStatus()
	{
		m_TravelShuttleAction = null;

		DShuttle lData = Shuttle.GetData<DShuttle>();
		// While the shuttle is travelling, the status text is left to OnUpdate, which rewrites it
		// every frame from the cached action. Only the first matching action is kept.
		if(lData.IsTravelling)
		{
			List<BaseTimedAction> lActionArray = Manager.TimedAction.FindAll(( BaseTimedAction aX )=> aX is TravelShuttleAction && ((TravelShuttleAction)aX).Shuttle == Shuttle );
			m_TravelShuttleAction = lActionArray.Count > 0 ? lActionArray[0] as TravelShuttleAction : null;
		}
		else
		{
			m_TxtStatus.text = Manager.Localization.GetString(ELocSections.general, Shuttle.IsOutOfEnergy ? "UI_SCREEN_SpaceMap_Crew_OutOfEnergy" : "UI_SCREEN_SpaceMap_Crew_Patrolling");
		}
	}

	private void LookAtTravelDestination()
	{
		if(m_TravelShuttleAction != null)
		{
			// Find the direction
			var subZone = Manager.SpaceMap.GetSubZone(m_TravelShuttleAction.DestinationId);
			// The destination is moved to the visual's own height so the turn stays horizontal.
			var closestDest = new Vector3(subZone.Center.x, m_ShuttleVisualTransform.position.y, subZone.Center.z);

			var relativePos = (closestDest - m_ShuttleVisualTransform.position).normalized;
			var targetRotation = Quaternion.LookRotation(relativePos);

			float lRotationApplyDelayInSec = 0;
			float lArriveDelayTimeInSec = 0;

			// get the time needed in seconds to make the rotation
			float lRequiredRotationForArriveInDegrees = Quaternion.Angle(m_ShuttleVisualTransform.rotation, targetRotation);
			// The time the turn takes: 90 degrees at 45 degrees per second gives 2 seconds.
			lArriveDelayTimeInSec = lRequiredRotationForArriveInDegrees / m_RotationSpeed;

			// The return to the base rotation is scheduled after TimeSpanCompletion minus that
			// turn time. A 10-second TimeSpanCompletion with a 2-second turn waits 8 seconds.
			float lTimeSpentRotationInSec = (float)(m_TravelShuttleAction.TimeSpanCompletion - TimeSpan.FromMilliseconds( (int)(lArriveDelayTimeInSec * 1000) )).TotalSeconds;
			lRotationApplyDelayInSec = lTimeSpentRotationInSec;

			//Make the rotation
			StopCoroutine("UpdateOrientationCo");
			StartCoroutine( UpdateOrientationCo(targetRotation) );

			//Reset shuttle rotation on arrive
			StopCoroutine("PrepareResetRotationForArrivalCo");
			StartCoroutine( PrepareResetRotationForArrivalCo(lRotationApplyDelayInSec) );
		}
	}

	private void ResetRotation(bool aInstant = false)
	{
		// The base orientation is a 180-degree turn around the vertical axis.
		Quaternion lBaseRotation = Quaternion.Euler(0, 180, 0);
		if(aInstant)
		{
			m_ShuttleVisualTransform.rotation = lBaseRotation;
		}
		else
		{
			StopCoroutine("UpdateOrientationCo");
			StartCoroutine( UpdateOrientationCo(lBaseRotation) );
		}
	}

	private IEnumerator PrepareResetRotationForArrivalCo(float aDelay=0)
	{
		yield return new WaitForSeconds(aDelay);
		ResetRotation(false);
	}

	private IEnumerator UpdateOrientationCo(Quaternion aTargetRotation)
	{
		// Stops when the rotation matches exactly, or within the tolerance of Quaternion's !=
		// operator, whichever comes first.
		while(!m_ShuttleVisualTransform.rotation.Equals(aTargetRotation) && m_ShuttleVisualTransform.rotation != aTargetRotation)
		{
			// Each frame turns at most m_RotationSpeed times the frame time toward the target,
			// then yields until the next frame.
			float lMaxDegrees = m_RotationSpeed * Time.deltaTime;
			m_ShuttleVisualTransform.rotation = Quaternion.RotateTowards(m_ShuttleVisualTransform.rotation, aTargetRotation, lMaxDegrees);
			yield return 0;
		}
	}

	private void UpdateSelection(bool aIsSelected)
	{
		m_SelectedFX.SetActive(aIsSelected);
	}

	private void OnUpdate()
	{
		// Skips frames before Init has set a shuttle.
		if(Shuttle == null)
		{
			return;
		}

		if(m_TravelShuttleAction != null)
		{
			string lFormat = Manager.Localization.GetString(ELocSections.general, "UI_SCREEN_SpaceMap_Crew_Travelling_Time");
			m_TxtStatus.text = string.Format(lFormat, m_TravelShuttleAction.GetTimeRemainingInText());
		}
	}
	#endregion ----
}
