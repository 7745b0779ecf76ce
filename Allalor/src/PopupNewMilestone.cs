/*
 * Shows the current objective milestone's rewards and, on confirmation, hands them out. Setup
 * reads the milestone from the objective manager, fills the year label, and instantiates one
 * reward panel per unlock, plus one for an optional loot box. BtnOk_OnClick notifies the objective
 * manager, closes the popup, opens the loot box screen with freshly created loot, and spawns the
 * milestone's batteries through the timed battery action of each target zone. The back button and
 * culture changes are routed in through OnCommand and OnReport.
 */
using UnityEngine;
using TMPro;
using System.Collections.Generic;
using Allalor.Igloo.ExtensionMethods;
using allalor.common.patterns;
using allalor.localization.driver;

public class PopupNewMilestone : BaseScreen
{
	const string LOC_ID_AD_TEXT = "UI_Generic_Date_AD";

	[SerializeField]
	PanelNewMilestoneReward m_PanelNewMilestoneRewardPrefab;

	[SerializeField]
	RectTransform m_PanelNewMilestoneRewardContainer;

	[SerializeField]
	TextMeshProUGUI m_TxtYear;

	[SerializeField]
	GameObject m_PanelRewardContainer;

	/// <summary>
	/// Captured in Setup and read again in BtnOk_OnClick, after the close command has been
	/// broadcast, so the rewards are taken from the same milestone that was displayed.
	/// </summary>
	Milestone m_Milestone;

	public override void Setup(object aInfo)
	{
		base.Setup(aInfo);

		m_Milestone = Manager.Objective.CurrentMilestone;
		// Also called on every CULTURE_CHANGE report, so the year label is rebuilt from the new
		// language's format string.
		OnCultureChange();

		SetUnlock(m_Milestone.Data.UnlockList);
		// Only a milestone with a loot box gets the extra panel, added after all unlock panels so
		// it appears last in the container.
		if (m_Milestone.Data.LootboxReward != null)
		{
			DisplayLootBoxReward(m_Milestone.Data.LootboxReward);
		}
	}

	private void SetUnlock(List<MilestoneUnlockInfo> aUnlockList)
	{
		// Adds one panel per unlock, in list order; an empty list adds none. Each panel gets a
		// text from GetUnlockText and a key from GetUnlockIconAssetKey, both chosen by the
		// unlock's type.
		for (int i = 0; i < aUnlockList.Count; i++)
		{
			var panelNewMilestoneReward = Instantiate<PanelNewMilestoneReward>(m_PanelNewMilestoneRewardPrefab);
			panelNewMilestoneReward.transform.SetParent(m_PanelNewMilestoneRewardContainer, false);
			panelNewMilestoneReward.Setup(GetUnlockText(aUnlockList[i]));
			panelNewMilestoneReward.SetRewardIcon(GetUnlockIconAssetKey(aUnlockList[i]));
		}
	}

	private void DisplayLootBoxReward(TLootBox aLootBox)
	{
		var panelNewMilestoneReward = Instantiate<PanelNewMilestoneReward>(m_PanelNewMilestoneRewardPrefab);
		panelNewMilestoneReward.transform.SetParent(m_PanelNewMilestoneRewardContainer, false);

		panelNewMilestoneReward.Setup(Singleton<LocalizationDriver>.Instance.GetString(ELocSections.content, aLootBox.Name));
		panelNewMilestoneReward.SetRewardIcon(aLootBox.AssetDictKey);
	}

	/// <summary>
	/// Picks a localized string from the general section by unlock type and passes it to
	/// SetRewardIcon as the icon key.
	/// </summary>
	private string GetUnlockIconAssetKey(MilestoneUnlockInfo aUnlockInfo)
	{
		switch (aUnlockInfo.Type)
		{
			case EMilestoneUnlock.Alpha: return Singleton<LocalizationDriver>.Instance.GetString(ELocSections.general.ToString(), "Objective_Alpha");
			case EMilestoneUnlock.Grid: return Singleton<LocalizationDriver>.Instance.GetString(ELocSections.general.ToString(), "Objective_District");
			case EMilestoneUnlock.Zone: return Singleton<LocalizationDriver>.Instance.GetString(ELocSections.general.ToString(), "Objective_Zone");
			case EMilestoneUnlock.SubZone: return Singleton<LocalizationDriver>.Instance.GetString(ELocSections.general.ToString(), "Objective_Subzone");

			case EMilestoneUnlock.Feature:
				switch (aUnlockInfo.Feature)
				{
					case EGameFeature.Agency: return Singleton<LocalizationDriver>.Instance.GetString(ELocSections.general.ToString(), "Objective_Agency");
					case EGameFeature.Hangar: return Singleton<LocalizationDriver>.Instance.GetString(ELocSections.general.ToString(), "Objective_ShuttleBay");
					case EGameFeature.Factory: return Singleton<LocalizationDriver>.Instance.GetString(ELocSections.general.ToString(), "Objective_Factory");
				}
				// A Feature unlock whose feature is not Agency, Hangar or Factory falls back to
				// the Agency key.
				return Singleton<LocalizationDriver>.Instance.GetString(ELocSections.general.ToString(), "Objective_Agency");

			// An unknown type is logged and falls back to the Alpha key, so a panel is still
			// created.
			default:
				Debug.LogError("ABL: EMileStoneUnlock: " + aUnlockInfo.Type);
				return Singleton<LocalizationDriver>.Instance.GetString(ELocSections.general.ToString(), "Objective_Alpha");
		}
	}

	private string GetUnlockText(MilestoneUnlockInfo aUnlockInfo)
	{
		switch (aUnlockInfo.Type)
		{
			case EMilestoneUnlock.Alpha:	return Singleton<LocalizationDriver>.Instance.GetString(ELocSections.general.ToString(), "UI_POPUP_NewMilestone_AlphaGrown");
			case EMilestoneUnlock.Grid:     return Singleton<LocalizationDriver>.Instance.GetString(ELocSections.general.ToString(), "UI_POPUP_NewMilestone_DistrictUnlocked");
			case EMilestoneUnlock.Zone:     return Singleton<LocalizationDriver>.Instance.GetString(ELocSections.general.ToString(), "UI_POPUP_NewMilestone_NewZoneUnlocked");
			case EMilestoneUnlock.SubZone:  return Singleton<LocalizationDriver>.Instance.GetString(ELocSections.general.ToString(), "UI_POPUP_NewMilestone_NewSubzoneUnlocked");
			// The generic feature message is formatted with the localized screen name as its
			// argument. A feature other than the three listed leaves featureName empty, so the
			// message is formatted with an empty name.
			case EMilestoneUnlock.Feature:  
				string msg = Singleton<LocalizationDriver>.Instance.GetString(ELocSections.general.ToString(), "UI_POPUP_NewMilestone_FeatureUnlocked");
				string featureName = string.Empty;

				switch (aUnlockInfo.Feature)
				{
					case EGameFeature.Agency: featureName = Singleton<LocalizationDriver>.Instance.GetString(ELocSections.general.ToString(), "UI_GENERIC_ScreenName_Agency"); break;
					case EGameFeature.Hangar: featureName = Singleton<LocalizationDriver>.Instance.GetString(ELocSections.general.ToString(), "UI_GENERIC_ScreenName_Hangar"); break;
					case EGameFeature.Factory: featureName = Singleton<LocalizationDriver>.Instance.GetString(ELocSections.general.ToString(), "UI_GENERIC_ScreenName_Factory"); break;
				}

				return string.Format(msg, featureName);

			// An unknown type is logged and shown with a generic unknown-unlock text instead of
			// throwing.
			default:
				Debug.LogError("ABL: EMileStoneUnlock: " + aUnlockInfo.Type);
				return Singleton<LocalizationDriver>.Instance.GetString(ELocSections.general.ToString(), "UI_POPUP_NewMilestone_UnknownUnlocked");
		}
	}

	/// <summary>
	/// Also reached from the back button through ManageSubMenuBackButtonAction, so both paths grant
	/// the same rewards.
	/// </summary>
	public void BtnOk_OnClick()
	{
		Manager.Objective.OnMilestoneUnlockShow();
		Manager.CDCore.BroadcastCommand(CDDispatchId.PLAYSOUND, SoundStringHolder.COMMAND_CENTER_TIMELINE_COMPLETED);

		Manager.CDCore.BroadcastCommand(CDDispatchId.SCREEN_CLOSE, EScreen.PopupNewMilestone);

		// Loot is generated here, at confirmation, with the template's m_RewardQuantity. The loot
		// box screen is opened with those results and returns to no screen when closed.
		if (m_Milestone.Data.LootboxReward != null)
		{
			var lootBox = m_Milestone.Data.LootboxReward;
			var lootResults = lootBox.CreateLoot(lootBox.m_RewardQuantity, "DeepLink Popup", "DeepLink: Loot box reward");

			LootBoxScreen.SScreenConfig screenConfig;
			screenConfig.m_ScreenToGoWhenClosed = EScreen.None;
			screenConfig.m_LootBoxTemplate = lootBox;
			screenConfig.m_LootResults = lootResults;

			Manager.CDCore.BroadcastCommand(CDDispatchId.SCREEN_OPEN, EScreen.LootBoxScreen, screenConfig);
		}

		var batterySpawns = m_Milestone.Data.BatterySpawns;
		// Each entry spawns Quantity batteries one call at a time. For example, entries with
		// quantities 2 and 1 give three SpawnBattery calls, and a quantity of 0 gives none.
		for (int i = 0; i < batterySpawns.Count; ++i)
		{
			var batterySpawn = batterySpawns[i];
			for(int quantity = 0; quantity < batterySpawn.Quantity; ++quantity)
				SpawnBattery(batterySpawn);
		}
	}

	/// <summary>
	/// Resolves the battery template by id and the zone that owns the target subzone. It then finds
	/// the BatterySpawnAction whose ZoneId matches that zone and spawns into the subzone. A
	/// matching action must be registered with the timed action manager for the cast and call to
	/// work.
	/// </summary>
	private void SpawnBattery(BatterySpawn aBatterySpawn)
	{
		TBattery template = TemplateConfig.GetBattery(aBatterySpawn.Battery.Id);

		string reference = aBatterySpawn.Subzone.Id;
		DZone zone = Manager.SpaceMap.GetZoneBySubZone(reference);
		BatterySpawnAction action = (BatterySpawnAction)Manager.TimedAction.Find(x => x is BatterySpawnAction && ((BatterySpawnAction)x).ZoneId == zone.Id);
		action.SpawnBattery(template, reference);
	}

	public override void OnCommand(CDDispatch aCDDispatch)
	{
		if(aCDDispatch.m_DispatchID == CDDispatchId.EXECUTE_BACK_BUTTON_CODE)
		{
			// Handles the back button first and then still passes the command to the base screen.
			ManageSubMenuBackButtonAction((EBackButtonHandle)aCDDispatch.m_Params[0]);
		}

		base.OnCommand(aCDDispatch);
	}

	public override void OnReport(CDDispatch aCDDispatch)
	{
		switch (aCDDispatch.m_DispatchID)
		{
			case CDDispatchId.CULTURE_CHANGE:
				OnCultureChange();
				break;
		}

		base.OnReport(aCDDispatch);
	}

	void OnCultureChange()
	{
		// The localized pattern is formatted with the objective manager's current year as its one
		// argument.
		m_TxtYear.text = string.Format(Singleton<LocalizationDriver>.Instance.GetString(ELocSections.general, LOC_ID_AD_TEXT), Manager.Objective.GetCurrentYear());
	}

	void ManageSubMenuBackButtonAction(EBackButtonHandle aBackButtonId)
	{
		if (aBackButtonId == EBackButtonHandle.NewMilestonePopup)
		{
			BtnOk_OnClick();
		}
	}
}
