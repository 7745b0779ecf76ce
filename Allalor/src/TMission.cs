/*
 * Mission template data and mission selection. GenerateData turns one template into a DMission for
 * a sub-zone, race and skill list. GenerateMission picks a random non-epic template tagged with
 * the sub-zone's zone, or any named non-epic one when none is tagged, and generates it. The
 * sub-zone overload supplies a power level roll, recommended skills, a random race and the
 * sub-zone id.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using System;

[Serializable]
[JsonObject(MemberSerialization.OptIn)]
public class TMission : TBase
{
	[JsonProperty("epic")]
	public bool Epic;

	[JsonProperty("isLinear")]
	public bool IsLinear;

	[JsonProperty("illimitedTime")]
	public bool IllimitedTime;

	/// <summary>
	/// A negative value means the mission takes its power level from the sub-zone at creation; zero
	/// or more is used as is.
	/// </summary>
	[JsonProperty("ForcedPowerLevel")]
	public int ForcedPowerLevel = -1;

	[JsonProperty("expirationTime")]
	public Rint ExpirationTime = new Rint(1, 1);

	[JsonProperty("delayTime")]
	public Rint DelayTime = new Rint(1, 1);

	[JsonProperty("Backgrounds")]
	public List<string> Backgrounds = new List<string>();

	[JsonProperty("startDialog")]
	public TemplateId StartDialog = new TemplateId();

	[JsonProperty("endDialog")]
	public TemplateId EndDialog = new TemplateId();

	[JsonProperty("ZoneTags")]
	public List<TemplateId> ZoneTags = new List<TemplateId>();

	[JsonProperty("nbSituations")]
	public Rint NbSituations = new Rint(1, 1);

	[JsonProperty("Situations")]
	public List<TemplateId> Situations = new List<TemplateId>();

	public TMission()
	{
	}

	public TMission(List<TemplateId> aZoneTags)
	{
		ZoneTags = aZoneTags;
	}

	public DMission GenerateData(string aSubZoneId, string aRaceId, List<string> aSkills = null)
	{
		return new DMission(this, aSubZoneId, aRaceId, aSkills);
	}

	public static DMission GenerateMission(DSubZone aSubZoneData)
	{
		int lvl = aSubZoneData.PowerLevelRange.GetRandomValue();
		return GenerateMission(lvl, aSubZoneData.RecommendedSkills, aSubZoneData.GetRandomMissionRace(), aSubZoneData.TemplateId.Id);
	}

	public static DMission GenerateMission(int aPowerLevel, List<string> aRecommendedSkills, string aRaceId, string aSubZoneId)
	{
		List<TMission> templateAll = TemplateConfig.GetAllMissionsWithoutEpic();

		List<TMission> templateFinal = new List<TMission>();

		string zoneId = TSubZone.GetZoneBySubZone(aSubZoneId).Id;

		foreach (TMission t in templateAll)
		{
			// Templates that are null or have an empty or NULL id are logged and left out.
			if (t != null && t.TemplateId.Id != "NULL" && t.TemplateId.Id != string.Empty)
			{
				// Find returns null when no zone tag has the sub-zone's zone id.
				if (t.ZoneTags.Find(x => x.Id == zoneId) != null)
				{
					templateFinal.Add(t);
				}
			}
			else
			{
				UnityEngine.Debug.Log("A TMission in TemplateMissions is null.");
			}
		}

		// No zone match falls back to every named non-epic mission. An empty set makes the index 0
		// lookup throw.
		if (templateFinal.Count == 0)
		{
			templateFinal = templateAll.FindAll(t => t != null && t.TemplateId.Id != "NULL" && t.TemplateId.Id != string.Empty);
		}

		return templateFinal[UnityEngine.Random.Range(0, templateFinal.Count)].GenerateData(aSubZoneId, aRaceId, aRecommendedSkills);
	}
}
