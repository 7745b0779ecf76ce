/*
 * Shows the details of one space-map mission: name, description, picture, race and energy type,
 * power compared with the shuttle in the mission's subzone, required skills, start cost and
 * remaining time. CreateDisplay builds the child widgets once and hooks OnUpdate into the update
 * manager. UpdateDisplay then fills those widgets for a given mission and stores the two callbacks
 * so later redraws can reuse them. The current mission is held only through a WeakReference, so
 * each path checks CurrentMission for null first. A redraw happens on a culture change or when a
 * shuttle travel ends at the mission's subzone.
 */
using allalor.common.patterns;
using allalor.localization.driver;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PanelMission : MonoBehaviour, ICDReportListener
{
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
	private PowerEfficiencyPanel m_PowerEfficiencyPrefab;

	[SerializeField]
	private RectTransform m_PowerEfficiencyContainer;

	[SerializeField]
	private TextMeshProUGUI m_TxtMissionName;

	[SerializeField]
	private TextMeshProUGUI m_TxtMissionDesc;

	[SerializeField]
	private TextMeshProUGUI m_TxtMissionTimeLeft;

	[SerializeField]
	private TextMeshProUGUI m_TxtRaceName;

	[SerializeField]
	private RawImage m_ImgMission;

	[SerializeField]
	private EnergyTransactionButton m_BtnStart;

	/// <summary>
	/// These are attached to the power texts only if a tutorial is playing when CreateDisplay runs.
	/// </summary>
	[Header("Tutorial"), SerializeField]
	private TutorialElement m_CrewPowerLevelTutorialElement;

	[SerializeField]
	private TutorialElement m_MissionPowerLevelTutorialElement;

	/// <summary>
	/// Four skill slots created by CreateDisplay; UpdateSkillInfo fills them in order.
	/// </summary>
	private ButtonSkill[] m_ButtonSkillArray;

	private ButtonRace m_ButtonRace;

	private ButtonEnergyType m_ButtonEnergy;

	private PowerEfficiencyPanel m_PowerEfficiency;

	/// <summary>
	/// Held weakly so this panel does not keep a Mission alive. CurrentMission returns null once
	/// the Mission has been collected, or when no mission has been shown yet.
	/// </summary>
	private WeakReference m_CurrentMission;

	/// <summary>
	/// Stored so that OnTimedActionCompleted and OnCultureChange can call UpdateDisplay again with
	/// the same callbacks.
	/// </summary>
	private Action m_StartMissionCallback;

	private Action m_RecallShuttleCallback;

	/// <summary>
	/// Cached localized text for missions with unlimited time. It is read on each update and
	/// refreshed on culture change.
	/// </summary>
	private string m_LocInfiniteDuration;

	/// <summary>
	/// Cost passed to the start button: the subzone's mission cost, adjusted by the shuttle when
	/// one is present.
	/// </summary>
	private int m_MissionCost;

	public Mission CurrentMission
	{
		get
		{
			if (this.m_CurrentMission == null || !this.m_CurrentMission.IsAlive)
			{
				return null;
			}
			return this.m_CurrentMission.Target as Mission;
		}
	}

	private void Awake()
	{
		// Registration happens in Awake, so dispatches can arrive before UpdateDisplay. The
		// handlers do nothing while CurrentMission is null.
		Manager.CDCore.Register(this);
		this.m_LocInfiniteDuration = LocalizationDriver.Instance.GetString(ELocSections.general, "UI_SCREEN_SpaceMap_Mission_TimeUnlimited");
	}

	public void CreateDisplay()
	{
		// Four slots are filled by UpdateSkillInfo; the slots a mission does not use are set to
		// Empty.
		this.m_ButtonSkillArray = new ButtonSkill[4];
		for (int i = 0; i < this.m_ButtonSkillArray.Length; i++)
		{
			ButtonSkill buttonSkill = UnityEngine.Object.Instantiate<ButtonSkill>(this.m_ButtonSkillPrefab);
			buttonSkill.transform.SetParent(this.m_ButtonSkillContainer, false);
			this.m_ButtonSkillArray[i] = buttonSkill;
		}
		this.m_ButtonRace = UnityEngine.Object.Instantiate<ButtonRace>(this.m_ButtonRacePrefab);
		this.m_ButtonRace.transform.SetParent(this.m_ButtonRaceContainer, false);
		this.m_ButtonEnergy = UnityEngine.Object.Instantiate<ButtonEnergyType>(this.m_ButtonEnergyPrefab);
		this.m_ButtonEnergy.transform.SetParent(this.m_ButtonEnergyContainer, false);
		this.m_PowerEfficiency = UnityEngine.Object.Instantiate<PowerEfficiencyPanel>(this.m_PowerEfficiencyPrefab);
		this.m_PowerEfficiency.transform.SetParent(this.m_PowerEfficiencyContainer, false);
		// Tutorial hooks are injected only here, so a tutorial that starts later does not get them
		// on a panel that already exists.
		if (Manager.Tutorial.IsTutorialPlaying)
		{
			this.m_PowerEfficiency.TxtShuttlePower.transform.InjectTutorialElement(this.m_CrewPowerLevelTutorialElement);
			this.m_PowerEfficiency.TxtPowerRequirement.transform.InjectTutorialElement(this.m_MissionPowerLevelTutorialElement);
		}
		// From this point OnUpdate runs on each normal update until OnDestroy unregisters it.
		Manager.Update.Register(EUpdateType.Normal, new Action(this.OnUpdate));
	}

	private void OnDestroy()
	{
		if (Manager.CDCore != null)
		{
			Manager.CDCore.Unregister(this);
		}
		if (Manager.Update != null)
		{
			// A new delegate for the same method on the same instance compares equal to the
			// registered one, because delegate equality compares the target and the method.
			Manager.Update.Unregister(EUpdateType.Normal, new Action(this.OnUpdate));
		}
	}

	public void OnReport(CDDispatch aCDDispatch)
	{
		CDDispatchId dispatchID = aCDDispatch.m_DispatchID;
		if (dispatchID == CDDispatchId.TIMED_ACTION_COMPLETE)
		{
			this.OnTimedActionCompleted((BaseTimedAction)aCDDispatch.m_Params[0]);
			return;
		}
		if (dispatchID != CDDispatchId.CULTURE_CHANGE)
		{
			return;
		}
		this.OnCultureChange();
	}

	private void OnTimedActionCompleted(BaseTimedAction aAction)
	{
		if (this.CurrentMission == null || this.CurrentMission.MissionData == null)
		{
			return;
		}
		TravelShuttleAction travelShuttleAction = aAction as TravelShuttleAction;
		// Only an arrival at this mission's subzone changes which shuttle is there, so other
		// completed actions are ignored.
		if (travelShuttleAction != null && travelShuttleAction.DestinationId == this.CurrentMission.MissionData.SubZoneId)
		{
			this.UpdateDisplay(this.CurrentMission.MissionData, this.m_StartMissionCallback, this.m_RecallShuttleCallback);
		}
	}

	public void UpdateDisplay(DMission aMissionData, Action aStartMissionCallback, Action aRecallShuttleCallback)
	{
		// The weak reference is replaced even when no Mission is found. That clears CurrentMission
		// and leaves the widgets showing their previous content.
		Mission mission = Manager.Mission.GetMission(aMissionData);
		this.m_CurrentMission = new WeakReference(mission);
		if (mission == null)
		{
			return;
		}
		this.m_TxtMissionName.text = LocalizationDriver.Instance.GetString(ELocSections.content.ToString(), aMissionData.Name);
		Shuttle shuttle = Manager.SpaceMap.GetSubZone(aMissionData.SubZoneId).Shuttle;
		// With no shuttle in the subzone, the power is 0 and the cost stays the subzone's base
		// mission cost. With a shuttle, GetNetEnergyCost turns the base cost into the shuttle's
		// net cost.
		int aShuttlePower = (shuttle == null) ? 0 : ((int)shuttle.GetTotalStat(ECharacteristic.Power).Total);
		this.m_MissionCost = Manager.SpaceMap.GetMissionCostBySubZone(mission.MissionData.SubZoneId);
		this.m_MissionCost = ((shuttle == null) ? this.m_MissionCost : shuttle.GetNetEnergyCost(this.m_MissionCost));
		this.m_StartMissionCallback = aStartMissionCallback;
		this.m_RecallShuttleCallback = aRecallShuttleCallback;
		// The button gets IsBtnStartInteractable as a predicate rather than a fixed flag, so it
		// can check again whether a shuttle is present and not travelling.
		this.m_BtnStart.Setup(this.m_MissionCost, shuttle, this.m_StartMissionCallback, this.m_RecallShuttleCallback, new Func<bool>(this.IsBtnStartInteractable));
		this.m_TxtMissionDesc.text = LocalizationDriver.Instance.GetString(ELocSections.content, aMissionData.Description);
		// A mission without a background image keeps the texture that was already shown.
		if (!string.IsNullOrEmpty(aMissionData.BackgroundImage))
		{
			this.m_ImgMission.texture = AssetDictionaryUtil.GetSmallTexture(aMissionData.BackgroundImage);
		}
		this.UpdateRaceInfo(aMissionData);
		this.UpdatePowerInfo(aMissionData, aShuttlePower);
		this.UpdateSkillInfo(aMissionData);
	}

	private bool IsBtnStartInteractable()
	{
		if (this.CurrentMission == null)
		{
			return false;
		}
		Shuttle shuttle = Manager.SpaceMap.GetSubZone(this.CurrentMission.MissionData.SubZoneId).Shuttle;
		// Starting needs a shuttle that is in the mission's subzone and is not travelling.
		return shuttle != null && !shuttle.Data.IsTravelling;
	}

	private void UpdateRaceInfo(DMission aMissionData)
	{
		Race race = Manager.Race.GetRace(aMissionData.RaceId);
		// An undiscovered race shows the generic unknown-species name and an Unknown energy icon
		// instead of its real name and energy type.
		bool isDiscovered = Manager.Race.IsRaceDiscovered(race.Data.Id);
		ButtonRace.EState eState;
		if (isDiscovered)
		{
			this.m_TxtRaceName.text = LocalizationDriver.Instance.GetString(ELocSections.content, race.Data.Name);
			eState = ButtonRace.EState.Normal;
		}
		else
		{
			this.m_TxtRaceName.text = LocalizationDriver.Instance.GetString(ELocSections.general, "UI_SCREEN_SpaceMap_Subzone_UnknownSpecieName");
			eState = ButtonRace.EState.NotYetMet;
		}
		this.m_ButtonRace.Setup(race, ButtonRace.EName.NoName, ButtonRace.EQty.NoQty, eState, ButtonRace.EIsReputation.No);
		this.m_ButtonEnergy.Setup(race.Energy.EnergyType, isDiscovered ? ButtonEnergyType.EState.Normal : ButtonEnergyType.EState.Unknown);
	}

	private void OnCultureChange()
	{
		this.m_LocInfiniteDuration = LocalizationDriver.Instance.GetString(ELocSections.general, "UI_SCREEN_SpaceMap_Mission_TimeUnlimited");
		if (this.CurrentMission != null)
		{
			this.UpdateDisplay(this.CurrentMission.MissionData, this.m_StartMissionCallback, this.m_RecallShuttleCallback);
		}
	}

	private void UpdatePowerInfo(DMission aMissionData, int aShuttlePower)
	{
		// Portraits are set only when a shuttle is present; otherwise the images from an earlier
		// call remain.
		this.m_PowerEfficiency.Setup(aShuttlePower, aMissionData.PowerLevel, true);
		if (Manager.SpaceMap.GetSubZone(aMissionData.SubZoneId).Shuttle != null)
		{
			List<Agent> agents = Manager.SpaceMap.GetSubZone(aMissionData.SubZoneId).Shuttle.GetAgents();
			Texture fullTexture = AssetDictionaryUtil.GetFullTexture(Manager.SpaceMap.GetSubZone(aMissionData.SubZoneId).Shuttle.Data.AssetDictKey);
			Texture fullTexture2 = null;
			Texture fullTexture3 = null;
			// The first two agents fill the two portrait slots. A slot with no agent gets null.
			if (agents.Count >= 1)
			{
				fullTexture2 = AssetDictionaryUtil.GetFullTexture(agents[0].GetData().AssetDictKey);
			}
			if (agents.Count >= 2)
			{
				fullTexture3 = AssetDictionaryUtil.GetFullTexture(agents[1].GetData().AssetDictKey);
			}
			this.m_PowerEfficiency.SetImages(fullTexture, fullTexture2, fullTexture3);
		}
	}

	private void UpdateSkillInfo(DMission aMissionData)
	{
		Shuttle shuttle = Manager.SpaceMap.GetSubZone(aMissionData.SubZoneId).Shuttle;
		Dictionary<string, int> dictionary = null;
		if (shuttle != null)
		{
			shuttle.GetCrewSkillLevel(out dictionary);
		}
		// More than four skills only logs a warning; the skills after the fourth are not shown.
		if (this.m_ButtonSkillArray.Length < aMissionData.Skills.Count)
		{
			Debug.LogWarning(aMissionData.Id + " has too many skills to display properly");
		}
		int i = 0;
		for (; i < aMissionData.Skills.Count && i < this.m_ButtonSkillArray.Length; i++)
		{
			string text = aMissionData.Skills[i];
			ButtonSkill.EState estate = ButtonSkill.EState.None;
			if (aMissionData.Epic)
			{
				estate = ButtonSkill.EState.None;
			}
			// With a shuttle present, a skill the crew has at level 0 or below is Disabled,
			// otherwise Normal. Without a shuttle the state stays None. For example, crew level 2
			// gives Normal and 0 gives Disabled.
			if (shuttle != null && estate == ButtonSkill.EState.None)
			{
				estate = ((dictionary[text] <= 0) ? ButtonSkill.EState.Disabled : ButtonSkill.EState.Normal);
			}
			Debug.Log(text);
			this.m_ButtonSkillArray[i].Setup(TemplateConfig.GetSkill(text), estate, ButtonSkill.ELevel.NoLevel, ButtonSkill.EName.NoName, ButtonSkill.ESelection.Unselected);
		}
		// i continues from where the filling loop stopped, so a mission with two skills sets slots
		// 2 and 3 to Empty.
		for (; i < this.m_ButtonSkillArray.Length; i++)
		{
			this.SetSkillButtonEmpty(this.m_ButtonSkillArray[i]);
		}
	}

	private void SetSkillButtonEmpty(ButtonSkill aButtonSkill)
	{
		aButtonSkill.Setup(null, ButtonSkill.EState.Empty, ButtonSkill.ELevel.NoLevel, ButtonSkill.EName.NoName, ButtonSkill.ESelection.Unselected);
	}

	private void OnUpdate()
	{
		if (this.CurrentMission == null || this.CurrentMission.MissionData == null)
		{
			return;
		}
		// Missions with unlimited time show the cached text. Otherwise the template is fetched on
		// each update and formatted with the timed action's remaining time. Nothing is written
		// when there is no timed action.
		if (this.CurrentMission.MissionData.IllimitedTime)
		{
			this.m_TxtMissionTimeLeft.text = this.m_LocInfiniteDuration;
			return;
		}
		string @string = LocalizationDriver.Instance.GetString(ELocSections.general, "UI_SCREEN_SpaceMap_Mission_TimeLeft");
		if (this.CurrentMission != null && this.CurrentMission.TimedAction != null)
		{
			this.m_TxtMissionTimeLeft.text = string.Format(@string, this.CurrentMission.TimedAction.GetTimeRemainingInText());
		}
	}
}
