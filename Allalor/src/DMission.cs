/*
 * Describes one generated mission: a unique id, rolled timings, a background, race, sub-zone and
 * skills, and a power level fixed at creation, with static flags and dialog ids read back from the
 * TMission template. After construction, GenerateSituations fills the situation list from the
 * template's situation ids, using a risk/reward table chosen by whether the mission has unlimited
 * time. The situation list has no JSON name, so under opt-in serialization it is not saved and
 * must be generated again. The method appends without clearing, so each call adds another set.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

[Serializable]
[JsonObject(MemberSerialization.OptIn)]
public class DMission : DBase
{
	[JsonProperty("unique_id")]
	public string UniqueId;

	[JsonProperty("powerLevel")]
	public int PowerLevel;

	[JsonProperty("expirationTime")]
	public int ExpirationTime;

	[JsonProperty("delayTime")]
	public int DelayTime;

	[JsonProperty("BackgroundImage")]
	public string BackgroundImage;

	[JsonProperty("race")]
	public string RaceId;

	[JsonProperty("subZone")]
	public string SubZoneId;

	[JsonProperty("complete")]
	public bool Completed;

	[JsonProperty("skills")]
	public List<string> Skills = new List<string>();

	public List<DSituation> m_Situations = new List<DSituation>();

	public DMission()
		: base()
	{
	}

	public DMission(TMission aTemplate, string aSubZoneId, string aRaceId, List<string> aSkills = null)
		: base(aTemplate)
	{
		// Template id, a pipe, then a fresh GUID, so two missions from the same template still get
		// distinct ids.
		UniqueId = aTemplate.TemplateId.Id + "|" + Guid.NewGuid();
		// Expiration and delay are rolled once here from the template ranges and then saved.
		ExpirationTime = aTemplate.ExpirationTime.GetRandomValue();
		DelayTime = aTemplate.DelayTime.GetRandomValue();

		// Backgrounds are optional; with none, BackgroundImage stays null.
		if (aTemplate.Backgrounds.Count > 0)
			BackgroundImage = aTemplate.Backgrounds[UnityEngine.Random.Range(0, aTemplate.Backgrounds.Count)];

		RaceId = aRaceId;
		SubZoneId = aSubZoneId;
		// A null skill list becomes empty, so missions built here carry a non-null list for the
		// skill filter in GenerateSituations.
		Skills = aSkills ?? new List<string>();

		//Burning time. You only have one save, don't re compute that on load or it can fuck up with dialogs and abort
		if (aTemplate.ForcedPowerLevel >= 0)
			PowerLevel = aTemplate.ForcedPowerLevel;
		else
			PowerLevel = Manager.SpaceMap.GetSubZone(aSubZoneId).PowerLevel;
	}

	public Rint PowerLevelRange
	{
		// Looked up live from the space map, unlike PowerLevel, which was stored at creation.
		get { return Manager.SpaceMap.GetSubZone(SubZoneId).PowerLevelRange; }
	}

	public int ForcedPowerLevel
	{
		get { return ((TMission)Template).ForcedPowerLevel; }
	}

	public void GenerateSituations()
	{
		TMission asset = TemplateConfig.GetMission(TemplateId.Id);
		TRiskRewardTable rtable;
		// Unlimited-time missions use the story risk table; all others use the random-missions
		// table.
		if (asset.IllimitedTime)
			rtable = TemplateConfig.TemplateRiskRewardTables[TemplateConfig.GlobalConfig().StoryMissionsRiskTable.Id];
		else
			rtable = TemplateConfig.TemplateRiskRewardTables[TemplateConfig.GlobalConfig().RandomMissionsRiskTable.Id];

		int situationNb = asset.NbSituations.GetRandomValue();

		// When there are no more templates than the rolled target, every usable template is taken
		// in order. Entries that are null or named NULL are logged and skipped, so fewer
		// situations than rolled can result.
		if (asset.Situations.Count <= situationNb)
		{
			if (asset.Situations.Count < situationNb)
			{
				UnityEngine.Debug.Log("Not enough SituationTemplates in this MissionTemplate, all available SituationTemplate will be used");
			}

			foreach (TemplateId id in asset.Situations)
			{
				if (id != null && id.Id != "NULL")
				{
					m_Situations.Add(TemplateConfig.GetSituation(id.Id).GenerateData(Skills, SubZoneId, rtable));
				}
				else
				{
					UnityEngine.Debug.LogWarning("A SituationTemplate in the MissionTemplate " + TemplateId.Id + " is null.");
				}
			}
		}
		else if (asset.IsLinear)
		{
			// Linear missions take every usable template in list order and ignore the rolled
			// count, even when it is smaller.
			foreach (TemplateId id in asset.Situations)
			{
				if (id != null && id.Id != "NULL")
				{
					m_Situations.Add(TemplateConfig.GetSituation(id.Id).GenerateData(Skills, SubZoneId, rtable));
				}
				else
				{
					UnityEngine.Debug.LogWarning("A SituationTemplate in the MissionTemplate " + TemplateId.Id + " is null.");
				}
			}
		}
		else
		{
			// Random pick: first draw without replacement from templates matching the skills, then
			// fill any shortfall from templates not yet used. Example: with a target of 3, five
			// templates and one match, the first pass takes the match and breaks, and the second
			// draws two from the other four.
			var validSituationTemplates = new List<TemplateId>();
			var usedSituationTemplates = new List<TemplateId>();

			if (Skills != null)
			{
				foreach (TemplateId id in asset.Situations)
				{
					if (id != null && id.Id != "NULL")
					{
						TSituation sit = TemplateConfig.GetSituation(id.Id);
						if (sit.ContainSkills(Skills))
						{
							validSituationTemplates.Add(id);
						}
					}
					else
					{
						UnityEngine.Debug.LogWarning("A SituationTemplate in the MissionTemplate " + TemplateId.Id + " is null.");
					}
				}

				for (int i = 0; i < situationNb; i++)
				{
					if (validSituationTemplates.Count > 0)
					{
						int chosen = UnityEngine.Random.Range(0, validSituationTemplates.Count);

						m_Situations.Add(TemplateConfig.GetSituation(validSituationTemplates[chosen].Id).GenerateData(Skills, SubZoneId, rtable));
						// Remembered so the fill pass cannot pick the same template twice.
						usedSituationTemplates.Add(validSituationTemplates[chosen]);
						validSituationTemplates.RemoveAt(chosen);
					}
					else
					{
						break;
					}
				}
			}

			if (m_Situations.Count < situationNb)
			{
				if (Skills != null)
				{
					UnityEngine.Debug.Log("Not enough SituationTemplates in this MissionTemplate fits the Skill filter, random Situations will be used");
				}
				// Rebuilt from the full list minus the used ones, with the skill filter dropped.
				validSituationTemplates.Clear();

				foreach (TemplateId id in asset.Situations)
				{
					if (id != null && id.Id != "NULL")
					{
						if (!usedSituationTemplates.Contains(id))
						{
							validSituationTemplates.Add(id);
						}
					}
					else
					{
						UnityEngine.Debug.LogWarning("A SituationTemplate in the MissionTemplate " + TemplateId.Id + " is null.");
					}
				}

				// Stops at the target or when candidates run out, whichever comes first.
				while (m_Situations.Count < situationNb && validSituationTemplates.Count > 0)
				{ 
					int chosen = UnityEngine.Random.Range(0, validSituationTemplates.Count);

					m_Situations.Add(TemplateConfig.GetSituation(validSituationTemplates[chosen].Id).GenerateData(Skills, SubZoneId, rtable));
					validSituationTemplates.RemoveAt(chosen);

					if (validSituationTemplates.Count == 0)
					{
						break;
					}
				}
			}
		}
	}

	public bool Epic
	{
		get { return ((TMission)Template).Epic; }
	}

	public bool IsLinear
	{
		get { return ((TMission)Template).IsLinear; }
	}

	public bool IllimitedTime
	{
		get { return ((TMission)Template).IllimitedTime; }
	}

	public string StartDialogId
	{
		get { return ((TMission)Template).StartDialog.Id; }
	}

	public string EndDialogId
	{
		get { return ((TMission)Template).EndDialog.Id; }
	}
}
