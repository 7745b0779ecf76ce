/*
 * Situation template holding a choice-count range (4 to 4 by default), a flag that forces the
 * first listed choice in, and the choice list. GenerateData hands skills, sub-zone and risk table
 * to DSituation. ContainSkills is true when any valid choice requires one of the given skills.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

[Serializable]
[JsonObjectAttribute(MemberSerialization.OptIn)]
public class TSituation : TBase
{
	#region Variables

	[JsonProperty("nbChoices")]
	public Rint NbChoices = new Rint(4,4);
	[JsonProperty("forceFleeChoice")]
	public bool AlwaysDisplayFirstChoice = true;
	[JsonProperty("choices")]
	public List<TemplateId> Choices = new List<TemplateId>();
	#endregion

	#region Functions

	public DSituation GenerateData(List<string> aRecommendedSkills, string aSubZoneId, TRiskRewardTable aRiskReward)
	{
		return new DSituation(this, aRecommendedSkills, aSubZoneId, aRiskReward);
	}

	public bool ContainSkills(List<string> aSkills)
	{
		foreach (TemplateId x in Choices)
		{
			if (x != null && x.Id != "NULL" && aSkills.Contains(TemplateConfig.GetChoice(x.Id).RequiredSkill.Id))
			{
				return true;
			}
		}
		return false;
	}


	#endregion
}
