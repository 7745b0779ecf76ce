/*
 * Shows the details of a selected shuttle: name, total power, energy panel, shuttle and agent
 * portraits, energy regeneration and the crew's highest skills. CreateDisplay builds the skill
 * slots and energy panel once. UpdateDisplay then records the shuttle, fills everything and plays
 * a description sound each time it runs. The panel registers with the dispatch hub in Awake and
 * redraws the same shuttle on culture change or when a recall dispatch names it.
 */
using allalor.common.patterns;
using allalor.localization.driver;
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PanelShuttle : MonoBehaviour, ICDReportListener
{
	public enum EState
	{
		Normal,
		Unavailable
	}

	[SerializeField]
	private ButtonSkill m_ButtonSkillPrefab;

	[SerializeField]
	private RectTransform m_ButtonSkillContainer;

	[SerializeField]
	private ShuttleEnergyPanel m_ShuttleEnergyPanelPrefab;

	[SerializeField]
	private RectTransform m_ShuttleEnergyPanelContainer;

	[SerializeField]
	private RawImage m_ImgShuttle;

	[SerializeField]
	private RawImage m_ImgAgent1;

	[SerializeField]
	private RawImage m_ImgAgent2;

	[SerializeField]
	private TextMeshProUGUI m_TxtShuttleName;

	[SerializeField]
	private TextMeshProUGUI m_TxtPowerValue;

	[SerializeField]
	private TextMeshProUGUI m_TxtEnergyRegen;

	[SerializeField]
	private Selectable m_BtnRecall;

	[SerializeField]
	private TransactionButton m_BtnSpeedUp;

	/// <summary>
	/// Shuttle last passed to UpdateDisplay. It stays null until then, and while it is null
	/// culture-change dispatches have no effect.
	/// </summary>
	private Shuttle m_Shuttle;

	private ButtonSkill[] m_ButtonSkillArray;

	private ShuttleEnergyPanel m_ShuttleEnergyPanel;

	private void Awake()
	{
		Manager.CDCore.Register(this);
	}

	private void OnDestroy()
	{
		if (Manager.CDCore != null)
		{
			Manager.CDCore.Unregister(this);
		}
	}

	public void OnReport(CDDispatch aCDDispatch)
	{
		CDDispatchId dispatchID = aCDDispatch.m_DispatchID;
		// Only SPACEMAP_SHUTTLE_RECALL and CULTURE_CHANGE are handled; any other dispatch falls
		// through with no effect.
		if (dispatchID != CDDispatchId.SPACEMAP_SHUTTLE_RECALL)
		{
			if (dispatchID == CDDispatchId.CULTURE_CHANGE)
			{
				if (this.m_Shuttle != null)
				{
					this.UpdateDisplay(this.m_Shuttle);
					return;
				}
			}
		}
		else
		{
			this.OnSpaceMapShuttleRecall((Shuttle)aCDDispatch.m_Params[0]);
		}
	}

	public void CreateDisplay()
	{
		this.m_ButtonSkillArray = new ButtonSkill[4];
		for (int i = 0; i < this.m_ButtonSkillArray.Length; i++)
		{
			ButtonSkill buttonSkill = UnityEngine.Object.Instantiate<ButtonSkill>(this.m_ButtonSkillPrefab);
			buttonSkill.transform.SetParent(this.m_ButtonSkillContainer, false);
			this.m_ButtonSkillArray[i] = buttonSkill;
		}
		this.m_ShuttleEnergyPanel = UnityEngine.Object.Instantiate<ShuttleEnergyPanel>(this.m_ShuttleEnergyPanelPrefab);
		this.m_ShuttleEnergyPanel.transform.SetParent(this.m_ShuttleEnergyPanelContainer, false);
	}

	public void UpdateDisplay(Shuttle aShuttle)
	{
		this.m_Shuttle = aShuttle;
		DShuttle data = aShuttle.GetData<DShuttle>();
		this.m_TxtShuttleName.text = LocalizationDriver.Instance.GetString(ELocSections.content.ToString(), data.Name);
		this.m_TxtPowerValue.text = aShuttle.GetTotalStat(ECharacteristic.Power).Total.ToString();
		// Recall is not interactable for a shuttle in Alpha and is interactable in any other
		// subzone.
		if (data.SubZoneId == SpaceMapManager.ALPHA_ID)
		{
			this.m_BtnRecall.interactable = false;
		}
		else
		{
			this.m_BtnRecall.interactable = true;
		}
		this.m_ShuttleEnergyPanel.Setup(aShuttle, true);
		this.m_ShuttleEnergyPanel.SetEnergyTxt(ShuttleEnergyPanel.EEnergyTxt.EnergyTxt);
		List<Agent> agents = aShuttle.GetAgents();
		this.m_ImgShuttle.texture = AssetDictionaryUtil.GetFullTexture(aShuttle.Data.AssetDictKey);
		// A portrait is hidden when the crew has fewer agents than its slot needs. For example,
		// one agent shows the first portrait and hides the second.
		if (agents.Count >= 1)
		{
			this.m_ImgAgent1.gameObject.SetActive(true);
			this.m_ImgAgent1.texture = AssetDictionaryUtil.GetFullTexture(agents[0].GetData().AssetDictKey);
		}
		else
		{
			this.m_ImgAgent1.gameObject.SetActive(false);
		}
		if (agents.Count >= 2)
		{
			this.m_ImgAgent2.gameObject.SetActive(true);
			this.m_ImgAgent2.texture = AssetDictionaryUtil.GetFullTexture(agents[1].GetData().AssetDictKey);
		}
		else
		{
			this.m_ImgAgent2.gameObject.SetActive(false);
		}
		// The localized template gets the total EnergyRegenerate stat as its only format argument.
		string @string = LocalizationDriver.Instance.GetString(ELocSections.general, "UI_PREFAB_ShuttleCard_EnergyRegenValue");
		this.m_TxtEnergyRegen.text = string.Format(@string, this.m_Shuttle.GetTotalStat(ECharacteristic.EnergyRegenerate).Total);
		this.UpdateSkillInfo();
		// The sound is broadcast inside UpdateDisplay, so redraws after a culture change or a
		// recall play it too.
		Manager.CDCore.BroadcastCommand(CDDispatchId.PLAYSOUND, new object[]
		{
			SoundStringHolder.SPACEMAP_SHUTTLE_DESCRIPTION
		});
	}

	private void UpdateSkillInfo()
	{
		Dictionary<string, int> source;
		this.m_Shuttle.GetCrewSkillLevel(out source);
		int num = 0;
		// Crew skills are sorted by level, highest first, and the first four fill the slots in
		// that order. OrderBy is stable, so skills with the same level keep the dictionary's
		// enumeration order.
		foreach (KeyValuePair<string, int> keyValuePair in from key in source
		orderby key.Value descending
		select key)
		{
			if (num >= this.m_ButtonSkillArray.Length)
			{
				break;
			}
			// A level of 0 shows the skill as Empty with NoLevel, and any other value shows it
			// Normal with Level. SetLevel runs in both cases.
			if (keyValuePair.Value != 0)
			{
				this.m_ButtonSkillArray[num].Setup(TemplateConfig.GetSkill(keyValuePair.Key), ButtonSkill.EState.Normal, ButtonSkill.ELevel.Level, ButtonSkill.EName.NoName, ButtonSkill.ESelection.Unselected);
			}
			else
			{
				this.m_ButtonSkillArray[num].Setup(TemplateConfig.GetSkill(keyValuePair.Key), ButtonSkill.EState.Empty, ButtonSkill.ELevel.NoLevel, ButtonSkill.EName.NoName, ButtonSkill.ESelection.Unselected);
			}
			this.m_ButtonSkillArray[num].SetLevel(keyValuePair.Value);
			num++;
		}
	}

	private void OnSpaceMapShuttleRecall(Shuttle aShuttle)
	{
		// Recall dispatches for other shuttles are ignored.
		if (this.m_Shuttle == aShuttle)
		{
			this.UpdateDisplay(aShuttle);
		}
	}
}
