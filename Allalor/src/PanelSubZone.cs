/*
 * Shows one sub-zone of the space map: its name, the species and energy type living there, its
 * power range, the probes and shuttles that could be sent to it, and up to four recommended
 * skills. CreateDisplay must run first to instantiate the skill, race and energy buttons.
 * UpdateDisplay then stores the DSubZone and runs each Update*Info step against it. The panel
 * registers with Manager.CDCore in Awake and redraws from the stored m_Data when a shuttle or
 * probe arrives, a probe expires, the space map resets or the culture changes.
 */
using System.Text;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using allalor.localization.driver;

public class PanelSubZone : MonoBehaviour, ICDReportListener
{
	#region Inspector variables ----
	[SerializeField]
	private ButtonSkill m_ButtonSkillPrefab;
	[SerializeField]
	private RectTransform m_ButtonSkillContainer;

	[SerializeField]
	private ButtonRace m_ButtonRacePrefab;
	[SerializeField]
	private RectTransform m_ButtonRaceContainer;

	[SerializeField]
	private ButtonEnergyType m_ButtonEnergyPrefab;
	[SerializeField]
	private RectTransform m_ButtonEnergyContainer;

	[SerializeField]
	private Animator m_EnergyAnimator;

	[SerializeField]
	private TextMeshProUGUI m_TxtSubZoneName;

	[SerializeField]
	private TextMeshProUGUI m_TxtSpecieName;
	[SerializeField]
	private TextMeshProUGUI m_TxtEnergyName;

	[SerializeField]
	private TextMeshProUGUI m_TxtPowerValue;

	[SerializeField]
	private TextMeshProUGUI m_TxtAvailableProbeQty;

	[SerializeField]
	private Selectable m_BtnAssignProbe;
	[SerializeField]
	private Selectable m_BtnAssignCrew;
	#endregion ----

	#region Private variables ----
	/// <summary>
	/// Sub-zone last passed to UpdateDisplay; it stays null until then, and each event handler
	/// checks it before redrawing.
	/// </summary>
	private DSubZone m_Data = null;
	/// <summary>
	/// Filled by CreateDisplay with four instances; its length caps how many recommended skills
	/// UpdateSkillInfo can show.
	/// </summary>
	private ButtonSkill[] m_ButtonSkillArray = null;
	private ButtonRace m_ButtonRace = null;
	private ButtonEnergyType m_ButtonEnergy = null;
	#endregion ----

	#region Unity API ----
	private void Awake()
	{
		Manager.CDCore.Register(this);
	}

	private void OnDestroy()
	{
		// Manager.CDCore may already be null during teardown, so unregistering only happens when
		// it still exists.
		if(Manager.CDCore != null)
		{
			Manager.CDCore.Unregister(this);
		}
	}
	#endregion ----

	#region ICDReportListener implementation ----
	/// <summary>
	/// Each dispatch carries its payload in m_Params[0], which is cast to the type its dispatch ID
	/// implies.
	/// </summary>
	public void OnReport(CDDispatch aCDDispatch)
	{
		switch(aCDDispatch.m_DispatchID)
		{
		case CDDispatchId.TRAVEL_SHUTTLE_COMPLETE:
			OnTravelShuttleComplete((TravelShuttleAction)aCDDispatch.m_Params[0]);
			break;
		case CDDispatchId.TRAVEL_PROBE_COMPLETE:
			OnTravelProbeComplete((TravelProbeAction)aCDDispatch.m_Params[0]);
			break;
		case CDDispatchId.PROBE_EXPIRE_COMPLETE:
			OnProbeExpireComplete((ProbeExpireAction)aCDDispatch.m_Params[0]);
			break;
		case CDDispatchId.SPACEMAP_RESET:
			OnSpaceMapReset();
			break;
		case CDDispatchId.CULTURE_CHANGE:
			if(m_Data != null)
			{
				UpdateDisplay(m_Data);
			}
			break;
		}
	}
	#endregion ----

	#region Event handlers ----
	/// <summary>
	/// Redraws after any finished shuttle trip, whatever its destination, because the free-shuttle
	/// count shown here is computed across all shuttles.
	/// </summary>
	private void OnTravelShuttleComplete(TravelShuttleAction aAction)
	{
		if(m_Data == null)
		{
			return;
		}

		UpdateDisplay(m_Data);
	}

	private void OnTravelProbeComplete(TravelProbeAction aAction)
	{
		// Skips probes bound for another sub-zone. When m_Data is null the call falls through to
		// UpdateDisplay(null), which returns at once.
		if((m_Data != null) &&
			(aAction.Destination != m_Data.Id))
		{
			return;
		}

		UpdateDisplay(m_Data);
	}

	private void OnProbeExpireComplete(ProbeExpireAction aAction)
	{
		// An expiry only matters when the expired probe was stationed on this sub-zone.
		if(m_Data != null &&
			aAction.Probe.GetData<DProbe>().SubZoneId == m_Data.Id)
		{
			UpdateDisplay(m_Data);
		}
	}
	#endregion ----

	#region Public methods ----
	public void CreateDisplay()
	{
		// The four skill slots are fixed here; UpdateSkillInfo clears any slot it has no skill
		// for.
		m_ButtonSkillArray = new ButtonSkill[4];

		for(int i = 0; i < m_ButtonSkillArray.Length; i++)
		{
			ButtonSkill lButton = GameObject.Instantiate(m_ButtonSkillPrefab);
			// Passing false for worldPositionStays lets the button take its layout from the
			// container instead of keeping its prefab world position.
			lButton.transform.SetParent(m_ButtonSkillContainer, false);

			m_ButtonSkillArray[i] = lButton;
		}

		m_ButtonRace = GameObject.Instantiate(m_ButtonRacePrefab);
		m_ButtonRace.transform.SetParent(m_ButtonRaceContainer, false);

		m_ButtonEnergy = GameObject.Instantiate(m_ButtonEnergyPrefab);
		m_ButtonEnergy.transform.SetParent(m_ButtonEnergyContainer, false);
	}

	/// <summary>
	/// Requires CreateDisplay to have run, since the race, energy and skill steps write into the
	/// instantiated buttons. A null argument leaves the previous m_Data and texts untouched.
	/// </summary>
	public void UpdateDisplay(DSubZone aData)
	{
		if(aData == null)
		{
			return;
		}

		m_Data = aData;

		m_TxtSubZoneName.text = Manager.Localization.GetString(ELocSections.content, aData.Name);

		UpdateRaceInfo();
		UpdatePowerInfo();
		UpdateProbeInfo();
		UpdateShuttleInfo();
		UpdateSkillInfo();
	}
	#endregion ----

	#region Private methods ----
	private void UpdateRaceInfo()
	{
		Race lRace = Manager.Race.GetRace(m_Data.Race);

		ButtonRace.EState lState;
		ButtonRace.EName lName;

		// Discovery drives the texts, both buttons and the animator together. An undiscovered race
		// shows placeholder names and NotYetMet buttons.
		bool lIsRaceDiscovered = Manager.Race.IsRaceDiscovered(lRace.Data.Id);
		if(lIsRaceDiscovered)
		{
			m_TxtSpecieName.text = Manager.Localization.GetString(ELocSections.content, lRace.Data.Name);
			m_TxtEnergyName.text = Manager.Localization.GetString(ELocSections.content, lRace.Energy.Name);
			lState = ButtonRace.EState.Normal;
		}
		else
		{
			m_TxtSpecieName.text = Manager.Localization.GetString(ELocSections.general, "UI_SCREEN_SpaceMap_Subzone_UnknownSpecieName");
			m_TxtEnergyName.text = Manager.Localization.GetString(ELocSections.general, "UI_SCREEN_SpaceMap_Subzone_UnknownSpecieEnergie");
			lState = ButtonRace.EState.NotYetMet;
		}

		lName = ButtonRace.EName.Name;
		m_ButtonRace.Setup(lRace, lName, ButtonRace.EQty.NoQty, lState, ButtonRace.EIsReputation.No);

		ButtonEnergyType.EState lBtnEnergyState = lIsRaceDiscovered ? ButtonEnergyType.EState.Normal : ButtonEnergyType.EState.NotYetMet;
		m_ButtonEnergy.Setup(lRace.Energy.EnergyType, lBtnEnergyState);

		m_EnergyAnimator.SetInteger("EnergyType", (int)lRace.Energy.EnergyType);
		// The animator's State is 0 for a discovered race and 1 for one not yet met.
		m_EnergyAnimator.SetInteger("State", lIsRaceDiscovered ? 0 : 1);
	}

	private void UpdatePowerInfo()
	{
		// The localized format receives the spaced minimum and maximum as arguments 0 and 1.
		string lFormat = Manager.Localization.GetString(ELocSections.content, "SPACEMAP_Subzone_PowerLevelRange");
		string lMin = FormatUtil.SpacedThousandsInteger(m_Data.PowerLevelRange.Min);
		string lMax = FormatUtil.SpacedThousandsInteger(m_Data.PowerLevelRange.Max);

		m_TxtPowerValue.text = string.Format(lFormat, lMin, lMax);
	}

	private void UpdateProbeInfo()
	{
		List<BaseItem> lProbeArray = Manager.Inventory.TryGetItems(EItemCategory.Probe);

		// Probes are counted in two buckets: those waiting in Alpha, which form the assignable
		// pool, and those already on this sub-zone. Probes elsewhere are ignored.
		int lProbeInAlpha = 0;
		int lProbeOnSubZone = 0;
		for(int i = 0; i < lProbeArray.Count; i++)
		{
			DProbe lProbeData = lProbeArray[i].GetData<DProbe>();
			if(lProbeData.SubZoneId == SpaceMapManager.ALPHA_ID)
			{
				lProbeInAlpha++;
			}
			else if(lProbeData.SubZoneId == m_Data.Id)
			{
				lProbeOnSubZone++;
			}
		}

		// Assigning needs a probe in Alpha and fewer than three on this sub-zone. With 2 here and
		// 1 in Alpha the button is enabled; with 3 here, or 0 in Alpha, it is not.
		m_BtnAssignProbe.interactable = lProbeOnSubZone < 3 && lProbeInAlpha > 0;
		string lFormat = Manager.Localization.GetString(ELocSections.general, "UI_SCREEN_SpaceMap_Subzone_ProbeAvailable");
		m_TxtAvailableProbeQty.text = string.Format(lFormat, lProbeInAlpha);
	}

	private void UpdateShuttleInfo()
	{
		int lFreeShuttleCount = 0;

		List<BaseItem> lShuttleArray = Manager.Inventory.TryGetItems(EItemCategory.Shuttle);
		for(int i = 0; i < lShuttleArray.Count; i++)
		{
			DShuttle lData = lShuttleArray[i].GetData<DShuttle>();

			// A shuttle counts as free when it is neither parked at this sub-zone nor travelling.
			if( lData.SubZoneId != m_Data.Id &&
				lData.IsTravelling == false)
			{
				lFreeShuttleCount++;
			}
		}

		// Crew assignment is allowed only when the sub-zone has no shuttle yet and at least one
		// free shuttle exists.
		m_BtnAssignCrew.interactable = (m_Data.Shuttle == null && lFreeShuttleCount > 0);
	}

	private void UpdateSkillInfo()
	{
		List<string> lRequiredSkill = m_Data.RecommendedSkills;
		// Extra skills are only logged. With 5 recommended skills and 4 buttons, the first four
		// are shown and the fifth is dropped.
		if(lRequiredSkill.Count > m_ButtonSkillArray.Length)
		{
			Debug.LogWarning(m_Data.Id + " has too many skills to display properly");
		}

		int i = 0;
		for(;
			i < m_Data.RecommendedSkills.Count &&
			i < m_ButtonSkillArray.Length;
			i++)
		{
			ButtonSkill.EState lState = ButtonSkill.EState.Normal;
			m_ButtonSkillArray[i].Setup(TemplateConfig.GetSkill(lRequiredSkill[i]), lState, ButtonSkill.ELevel.NoLevel, ButtonSkill.EName.NoName, ButtonSkill.ESelection.Unselected);
		}

		//Fill all the remaining button
		for(; i < m_ButtonSkillArray.Length; i++)
		{
			// Starts where the first loop stopped. With 2 skills, slots 2 and 3 get a null skill
			// and EState.None.
			m_ButtonSkillArray[i].Setup(null, ButtonSkill.EState.None, ButtonSkill.ELevel.NoLevel, ButtonSkill.EName.NoName, ButtonSkill.ESelection.Unselected);
		}
	}

	private void OnSpaceMapReset()
	{
		if(m_Data == null)
		{
			return;
		}

		// Fetches the sub-zone afresh by Id from Manager.SpaceMap instead of reusing m_Data, so
		// the panel shows whatever object the map holds after the reset. A null result leaves the
		// display as it was.
		UpdateDisplay(Manager.SpaceMap.GetSubZone(m_Data.Id));
	}
	#endregion ----
}
