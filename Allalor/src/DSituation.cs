/*
 * Builds the runtime situation by choosing which choices a player is shown. The constructor draws
 * a choice count from the template range and may force in the template's first choice. It then
 * fills the remaining slots in rounds: one random choice matching the caller's recommended skills,
 * then choices matching the sub-zone's recommended skills, then any unused choice. Each picked
 * TemplateId becomes a DChoice through TemplateConfig. The list is then shuffled, and the choices
 * are given risk/reward entries from the table in rotation.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Newtonsoft.Json;
using UnityEngine;

[Serializable]
[JsonObjectAttribute(MemberSerialization.OptIn)]
public class DSituation : DBase
{
	#region Variables
	
	[JsonProperty("suceeded")]
	public bool Succeeded;
	[JsonProperty("choices")]
	public List<DChoice> Choices = new List<DChoice>();
	[JsonProperty("choiceselected"), DefaultValue(-1)]
	public int ChoiceSelected = -1;

	#endregion

	#region Functions

	public DSituation() { }

	public DSituation(TSituation aTemplate, List<string> aRecommendedSkills, string aSubZoneId, TRiskRewardTable aRiskTable) : base(aTemplate)
	{
		// With no template choices the constructor returns early, leaving Choices empty and
		// skipping the shuffle and the risk assignment.
		if(aTemplate.Choices.Count == 0)
		{
			Debug.LogError("DSituation["+aTemplate.TemplateId.Id+"] - Choices List is empty. This Situation will have 0 Choices, making it unusable.");
			return;
		}

		int aNbChoice = aTemplate.NbChoices.GetRandomValue(false);
		// This pool starts as a copy of the template list and loses its first entry when that
		// entry has been forced in.
		List<TemplateId> choicesWithoutFleeChoice = new List<TemplateId>();

        if (aTemplate.Choices.Count > 0 && aNbChoice > 0)
        {
			choicesWithoutFleeChoice.AddRange(aTemplate.Choices);

			if (aTemplate.AlwaysDisplayFirstChoice)
			{
				if(aTemplate.Choices[0] != null && aTemplate.Choices[0].Id != "NULL")
                {
					Choices.Add(TemplateConfig.TemplateChoices[aTemplate.Choices[0].Id].GenerateData());
				}
				else
				{
					Debug.LogWarning("A TChoice in the TSituation["+TemplateId.Id+"] is null");
				}
				// Index 0 is removed from the pool even when it was null or "NULL", so the forced
				// slot can never be picked a second time.
				choicesWithoutFleeChoice.RemoveAt(0);
            }
		}

        // Filling runs only while slots remain, so a count of 1 with a forced first choice adds
        // nothing more.
        if (aNbChoice - Choices.Count > 0)
		{
            // Skill-based selection runs only when candidates outnumber free slots. Otherwise
            // every valid pool entry is added. Example: count 4 with the first choice forced
            // leaves 3 free slots and 3 candidates; 3 > 3 is false, so all three are taken.
            if (choicesWithoutFleeChoice.Count > aNbChoice - Choices.Count)
			{
				List<TemplateId> createAvailableChoiceList = new List<TemplateId>();
				List<TemplateId> selectedChoices = new List<TemplateId>();
				// This first pass adds at most one choice, picked at random among those whose
				// required skill the caller recommends. selectedChoices records it so later passes
				// skip it.
				if (aRecommendedSkills.Count > 0)
				{
					for (int x = 0; x < choicesWithoutFleeChoice.Count; x++)
					{
						if (choicesWithoutFleeChoice[x] != null && choicesWithoutFleeChoice[x].Id != "NULL")
						{
							if (aRecommendedSkills.Contains(TemplateConfig.GetChoice(choicesWithoutFleeChoice[x].Id).RequiredSkill.Id))
							{
								createAvailableChoiceList.Add(choicesWithoutFleeChoice[x]);
							}
						}
						else
						{
							Debug.LogWarning("A TChoice in the TSituation[" + TemplateId.Id + "] is null");
						}
					}
					if (createAvailableChoiceList.Count > 0)
					{
						int rnd = UnityEngine.Random.Range(0, createAvailableChoiceList.Count);
						selectedChoices.Add(createAvailableChoiceList[rnd]);
						Choices.Add(TemplateConfig.GetChoice(createAvailableChoiceList[rnd].Id).GenerateData());
						createAvailableChoiceList.RemoveAt(rnd);
					}
				}

				// The same list is reused for the sub-zone pass, so the first pass's leftovers
				// must be cleared.
				createAvailableChoiceList.Clear();
				// Second pass collects unselected entries whose required skill appears in the
				// sub-zone's RecommendedSkills list.
				List<string> recommendedSkillsBySubZone = Manager.SpaceMap.GetSubZone(aSubZoneId).RecommendedSkills;
				for (int i = 0; i < choicesWithoutFleeChoice.Count; i++)
				{
					if (choicesWithoutFleeChoice[i] != null && choicesWithoutFleeChoice[i].Id != "NULL")
					{
						if (!selectedChoices.Contains(choicesWithoutFleeChoice[i]) && recommendedSkillsBySubZone.Contains(TemplateConfig.GetChoice(choicesWithoutFleeChoice[i].Id).RequiredSkill.Id))
						{
							createAvailableChoiceList.Add(choicesWithoutFleeChoice[i]);
						}
					}
					else
					{
						Debug.LogWarning("A TChoice in the TSituation[" + TemplateId.Id + "] is null");
					}
				}
				// The target is the number of slots still free after the earlier picks.
				int nbRemaining = aNbChoice - Choices.Count;
				// When the sub-zone matches cover every free slot, random picks fill exactly those
				// slots without repeats, because each pick is removed. Example: 2 free slots and 5
				// matches give 2 distinct picks.
				if (createAvailableChoiceList.Count >= nbRemaining)
				{
					for (int i = 0; i < nbRemaining; i ++)
					{
						if (createAvailableChoiceList.Count > 0)
						{
							int rnd = UnityEngine.Random.Range(0, createAvailableChoiceList.Count);
							selectedChoices.Add(createAvailableChoiceList[rnd]);
							Choices.Add(TemplateConfig.GetChoice(createAvailableChoiceList[rnd].Id).GenerateData());
							createAvailableChoiceList.RemoveAt(rnd);
						}
					}
				}
				else
                {
					// Too few sub-zone matches: all of them are taken. The pool is then rebuilt
					// from every unselected valid entry to fill the rest.
					if (createAvailableChoiceList.Count > 0)
					{
						foreach (TemplateId x in createAvailableChoiceList)
						{
							if (!selectedChoices.Contains(x))
							{
								selectedChoices.Add(x);
								Choices.Add(TemplateConfig.GetChoice(x.Id).GenerateData());
							}
						}
					}
					createAvailableChoiceList.Clear();
					for (int i = 0; i < choicesWithoutFleeChoice.Count; i++)
					{
						if (choicesWithoutFleeChoice[i] != null && choicesWithoutFleeChoice[i].Id != "NULL")
						{
							if (!selectedChoices.Contains(choicesWithoutFleeChoice[i]))
							{
								createAvailableChoiceList.Add(choicesWithoutFleeChoice[i]);
							}
						}
						else
						{
							Debug.LogWarning("A TChoice in the TSituation[" + TemplateId.Id + "] is null");
						}
					}
					// maxLoop is fixed before the loop starts, because Choices.Count grows inside
					// it. Null entries can leave fewer candidates than slots.
					for (int i = 0, maxLoop = aNbChoice - Choices.Count; i < maxLoop && createAvailableChoiceList.Count > 0; i ++)
					{
						int rnd = UnityEngine.Random.Range(0, createAvailableChoiceList.Count);
						selectedChoices.Add(createAvailableChoiceList[rnd]);
						Choices.Add(TemplateConfig.GetChoice(createAvailableChoiceList[rnd].Id).GenerateData());
						createAvailableChoiceList.RemoveAt(rnd);
					}
				}
			}
            else
			{
				foreach (TemplateId x in choicesWithoutFleeChoice)
				{
					if (x != null && x.Id != "NULL")
					{
						Choices.Add(TemplateConfig.GetChoice(x.Id).GenerateData());
					}
					else
					{
						Debug.LogWarning("A TChoice in the TSituation[" + TemplateId.Id + "] is null");
					}
				}
			}
		}

		// Risk/reward entries are handed out after this reordering, so which choice gets which
		// entry follows the post-shuffle order.
		Choices.Shuffle();
		for (int i = 0; i < Choices.Count; i ++)
		{
			// Entries repeat in rotation by modulo. For example, 4 choices and a 3-entry table
			// receive entries 0, 1, 2, 0. The table needs at least one entry for the modulo to
			// work.
			Choices[i].RiskReward = aRiskTable.riskRewardList[i%aRiskTable.riskRewardList.Count];
		}
	}

	#endregion
}
