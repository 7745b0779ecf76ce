/*
 * Shows one shuttle in the space-map crew list and keeps it in step with dispatches from
 * Manager.CDCore. Setup registers the element, stores the shuttle, builds the energy panel and
 * then fills the name, icon and state. Later dispatches do one of three things: recompute the
 * state, change the selection highlight and the energy cost shown, or refill the whole display.
 * State and selection are kept in fields and pushed to the Animator as integer parameters.
 * OnEnable pushes them again, so values set while the Animator was not initialised still take
 * effect. Tapping the element broadcasts its shuttle back through the same dispatch hub.
 */
using allalor.common.patterns;
using allalor.localization.driver;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PanelCrewElement : MonoBehaviour, ICDReportListener
{
	/// <summary>
	/// The integer value goes to the Animator's "Selection" parameter: Normal is 0 and Unselected
	/// is 1.
	/// </summary>
	public enum ESelection
	{
		Normal,
		Unselected
	}

	/// <summary>
	/// The integer value goes to the Animator's "State" parameter: Travelling 0, Exploring 1,
	/// Patrolling 2, InAlpha 3, OutOfEnergy 4. Reordering changes which animator state each value
	/// selects.
	/// </summary>
	public enum EState
	{
		Travelling,
		Exploring,
		Patrolling,
		InAlpha,
		OutOfEnergy
	}

	[SerializeField]
	private Animator m_Animator;

	[SerializeField]
	private GameObject m_BadgePrefab;

	[SerializeField]
	private RectTransform m_BadgeContainer;

	[SerializeField]
	private ShuttleEnergyPanel m_ShuttleEnergyPanelPrefab;

	[SerializeField]
	private RectTransform m_ShuttleEnergyPanelContainer;

	[SerializeField]
	private TextMeshProUGUI m_TxtShuttleName;

	[SerializeField]
	private Image m_ShuttleIcon;

	/// <summary>
	/// Badge instance, created only when UpdateState reaches Patrolling.
	/// </summary>
	private GameObject m_Badge;

	private ShuttleEnergyPanel m_ShuttleEnergyPanel;

	/// <summary>
	/// Last requested state, kept so OnEnable can apply it again to the Animator.
	/// </summary>
	private PanelCrewElement.EState m_State;

	private PanelCrewElement.ESelection m_Selection;

	public Shuttle Shuttle
	{
		get;
		private set;
	}

	/// <summary>
	/// CreateDisplay has to run before UpdateDisplay, because UpdateDisplay calls Setup on the
	/// energy panel that CreateDisplay instantiates.
	/// </summary>
	public void Setup(Shuttle aShuttle)
	{
		Manager.CDCore.Register(this);
		this.Shuttle = aShuttle;
		this.CreateDisplay();
		this.UpdateDisplay();
	}

	private void OnDestroy()
	{
		// Unregistering is skipped when the dispatch hub is null.
		if (Manager.CDCore != null)
		{
			Manager.CDCore.Unregister(this);
		}
	}

	private void OnEnable()
	{
		this.SetState(this.m_State);
		this.SetSelection(this.m_Selection);
	}

	public void OnReport(CDDispatch aCDDispatch)
	{
		CDDispatchId cDDispatchID = aCDDispatch.m_DispatchID;
		// Shuttle taps and deselects reset this element to Normal and hide the cost. Subzone and
		// mission taps decide per element. Timed-action, travel, mission-end and energy dispatches
		// recompute the state.
		switch (cDDispatchID)
		{
		case CDDispatchId.SPACEMAP_SHUTTLE_TAP:
		case CDDispatchId.SPACEMAP_DESELECT:
			this.OnDeselect();
			return;
		case CDDispatchId.SPACEMAP_SUBZONE_TAP:
			this.OnSubZoneTap((SubZone)aCDDispatch.m_Params[0]);
			return;
		case CDDispatchId.SPACEMAP_MISSION_TAP:
			this.OnMissionTap((DMission)aCDDispatch.m_Params[0]);
			return;
		default:
			if (cDDispatchID == CDDispatchId.TIMED_ACTION_ADD)
			{
				this.OnTimedActionAdd((BaseTimedAction)aCDDispatch.m_Params[0]);
				return;
			}
			if (cDDispatchID == CDDispatchId.TRAVEL_SHUTTLE_COMPLETE)
			{
				this.OnTravelShuttleComplete((BaseTimedAction)aCDDispatch.m_Params[0]);
				return;
			}
			if (cDDispatchID == CDDispatchId.MISSION_END)
			{
				this.UpdateState();
				return;
			}
			if (cDDispatchID == CDDispatchId.SHUTTLE_ENERGY_CHANGE)
			{
				this.OnShuttleEnergyChange((Shuttle)aCDDispatch.m_Params[0]);
				return;
			}
			// Only SPACEMAP_RESET and CULTURE_CHANGE lead to a full redraw, which also reads the
			// localized name again.
			if (cDDispatchID != CDDispatchId.SPACEMAP_RESET && cDDispatchID != CDDispatchId.CULTURE_CHANGE)
			{
				return;
			}
			this.UpdateDisplay();
			return;
		}
	}

	private void OnShuttleEnergyChange(Shuttle aShuttle)
	{
		// Energy changes are broadcast to every element, so each one compares the shuttle against
		// its own.
		if (this.Shuttle == aShuttle)
		{
			this.UpdateState();
		}
	}

	private void OnDeselect()
	{
		this.SetSelection(PanelCrewElement.ESelection.Normal);
		this.m_ShuttleEnergyPanel.DisplayCost(false, 0f);
	}

	private void OnSubZoneTap(SubZone aSubZone)
	{
		// An empty subzone keeps the element Normal and previews its own shuttle's cost to travel
		// there. An occupied subzone keeps only the element whose shuttle is there Normal and dims
		// the others.
		if (aSubZone.Data.Shuttle == null)
		{
			this.SetSelection(PanelCrewElement.ESelection.Normal);
			this.m_ShuttleEnergyPanel.DisplayCost(true, Manager.SpaceMap.GetTravelCost(this.Shuttle, aSubZone.Id));
			return;
		}
		this.SetSelection((aSubZone.Data.Shuttle == this.Shuttle) ? PanelCrewElement.ESelection.Normal : PanelCrewElement.ESelection.Unselected);
		this.m_ShuttleEnergyPanel.DisplayCost(false, 0f);
	}

	private void OnMissionTap(DMission aMissionData)
	{
		// Only the shuttle already in the mission's subzone shows the mission cost; every other
		// element is dimmed.
		if (aMissionData.SubZoneId == this.Shuttle.Data.SubZoneId)
		{
			this.SetSelection(PanelCrewElement.ESelection.Normal);
			this.m_ShuttleEnergyPanel.DisplayCost(true, Manager.SpaceMap.GetMissionCostBySubZone(aMissionData.SubZoneId));
			return;
		}
		this.SetSelection(PanelCrewElement.ESelection.Unselected);
		this.m_ShuttleEnergyPanel.DisplayCost(false, 0f);
	}

	private void OnTimedActionAdd(BaseTimedAction aAction)
	{
		// Other kinds of timed action are ignored; only a TravelShuttleAction for this shuttle
		// changes the state.
		TravelShuttleAction travelShuttleAction = aAction as TravelShuttleAction;
		if (travelShuttleAction == null)
		{
			return;
		}
		if (travelShuttleAction.Shuttle == this.Shuttle)
		{
			this.UpdateState();
		}
	}

	private void OnTravelShuttleComplete(BaseTimedAction aAction)
	{
		TravelShuttleAction travelShuttleAction = aAction as TravelShuttleAction;
		if (travelShuttleAction.Shuttle == this.Shuttle)
		{
			this.UpdateState();
		}
	}

	private void CreateDisplay()
	{
		this.m_ShuttleEnergyPanel = UnityEngine.Object.Instantiate<ShuttleEnergyPanel>(this.m_ShuttleEnergyPanelPrefab);
		this.m_ShuttleEnergyPanel.transform.SetParent(this.m_ShuttleEnergyPanelContainer, false);
	}

	private void UpdateDisplay()
	{
		this.m_TxtShuttleName.text = LocalizationDriver.Instance.GetString(ELocSections.content.ToString(), this.Shuttle.ShuttleName);
		this.m_ShuttleIcon.sprite = AssetDictionaryUtil.GetRewardSprite(this.Shuttle.Data.AssetDictKey);
		this.m_ShuttleEnergyPanel.Setup(this.Shuttle, true);
		this.m_ShuttleEnergyPanel.SetEnergyTxt(ShuttleEnergyPanel.EEnergyTxt.EnergyTxt);
		this.UpdateState();
	}

	private void UpdateState()
	{
		// The order of the checks sets precedence: InAlpha beats Travelling, Travelling beats
		// OutOfEnergy, and Patrolling is the fallback. For example, a travelling shuttle with no
		// energy shows Travelling.
		DShuttle data = this.Shuttle.GetData<DShuttle>();
		if (data.SubZoneId == SpaceMapManager.ALPHA_ID)
		{
			this.SetState(PanelCrewElement.EState.InAlpha);
			return;
		}
		if (data.IsTravelling)
		{
			this.SetState(PanelCrewElement.EState.Travelling);
			// The InAlpha and OutOfEnergy branches leave the badge as it was; only Travelling
			// removes it.
			this.EnableBadge(false);
			return;
		}
		if (this.Shuttle.IsOutOfEnergy)
		{
			this.SetState(PanelCrewElement.EState.OutOfEnergy);
			return;
		}
		this.SetState(PanelCrewElement.EState.Patrolling);
		this.EnableBadge(true);
	}

	public void SetState(PanelCrewElement.EState aState)
	{
		this.m_State = aState;
		// The parameter is not set while the Animator is uninitialised; OnEnable applies the
		// stored m_State again.
		if (this.m_Animator.isInitialized)
		{
			this.m_Animator.SetInteger("State", (int)aState);
		}
	}

	private void SetSelection(PanelCrewElement.ESelection aSelection)
	{
		this.m_Selection = aSelection;
		if (this.m_Animator.isInitialized)
		{
			this.m_Animator.SetInteger("Selection", (int)aSelection);
		}
	}

	public void BtnSelect_OnClick()
	{
		// The shuttle is the only parameter of the broadcast.
		Manager.CDCore.BroadcastReport(CDDispatchId.SPACEMAP_PANEL_CREW_SELECT, new object[]
		{
			this.Shuttle
		});
	}

	private void EnableBadge(bool aActivate)
	{
		// A second activation keeps the existing badge instead of creating another.
		if (aActivate && this.m_Badge == null)
		{
			this.m_Badge = UnityEngine.Object.Instantiate<GameObject>(this.m_BadgePrefab);
			this.m_Badge.transform.SetParent(this.m_BadgeContainer, false);
			return;
		}
		if (!aActivate && this.m_Badge != null)
		{
			UnityEngine.Object.Destroy(this.m_Badge);
		}
	}
}
