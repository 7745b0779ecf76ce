/*
 * Consequence template plus a static picker that builds consequence data for one danger level. The
 * picker gathers every template tagged with that level and draws one by weight, or uniformly when
 * the weights sum to zero. It then adds random others without repeats until the list holds six or
 * the pool is empty. With no match for the level it logs and returns one random consequence from
 * all templates, and with no templates at all it logs an error and returns an empty list.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.ComponentModel;
using System.Linq;

[Serializable]
[JsonObject( MemberSerialization.OptIn )]
public class TConsequence : TBase
{
	[JsonProperty( "DangerLevelTag" )]
	public EDangerLevel DangerLevelTag;
	
	[JsonProperty( "consequenceType" )]
	public EConsequenceType ConsequenceType;
	
	[DefaultValue( 1f ), JsonProperty( "consequence" )]
	public float ConsequenceMultiplier = 1f;

	[JsonProperty( "scripted" )]
	public bool IsScripted;

	[JsonProperty( "power" )]
	public int ConsequencePower;

	[JsonProperty("Weight")]
	public float Weight;

	public TConsequence()
	{
	}
	
	
	public DConsequence GenerateData()
	{
		return new DConsequence( this );
	}


	public static List<DConsequence> GetConsequenceList( EDangerLevel aDangerLevel )
	{
		//Sanity check, there is no template loaded
		if (TemplateConfig.TemplateConsequences.Count == 0)
		{
			UnityEngine.Debug.LogError("TConsequence.GetConsequenceList() - TemplateConfig.TemplateConsequences is empty.");
			return new List<DConsequence>();
		}

		List<TConsequence> lTemplateList = new List<TConsequence>();
		List<DConsequence> lResult = new List<DConsequence>();

		foreach (KeyValuePair<string, TConsequence> lPair in TemplateConfig.TemplateConsequences)
		{
			if (lPair.Value.DangerLevelTag == aDangerLevel)
			{
				lTemplateList.Add(lPair.Value);
			}
		}

		if (lTemplateList.Count > 0)
		{
			//Generating random with weight
			float lWeightTotal = lTemplateList.Sum(aItem => aItem.Weight);
			if (lWeightTotal > 0)
			{
				// The float overload includes both ends, so a draw equal to the total still
				// reaches a template in the loop.
				float lRandomVal = UnityEngine.Random.Range(0, lWeightTotal);
				float lComputeVal = 0f;

				//Backward to ensure last added item has higher chance to look for
				for (int i = lTemplateList.Count - 1; i >= 0; i--)
				{
					//If its not null or "NULL" or empty
					if (lTemplateList[i].TemplateId != null && lTemplateList[i].TemplateId.Id != "NULL" && lTemplateList[i].TemplateId.Id != string.Empty)
					{
						// Weights accumulate from the end of the list. Take weights 1 then 3 in
						// list order: a draw of 2.5 is at most 3 and picks the last template,
						// while a draw of 3.5 moves on and picks the first at 4. Templates with a
						// null, empty or NULL id add no weight here.
						lComputeVal += lTemplateList[i].Weight;

						if (lRandomVal <= lComputeVal)
						{
							lResult.Add(lTemplateList[i].GenerateData());
							// Removing the pick keeps the filler loop below from adding it again.
							lTemplateList.RemoveAt(i);
							break;
						}
					}
				}
			}
			else
			{
				//Sanity check
				int lRandIdx = UnityEngine.Random.Range(0, lTemplateList.Count);
				lResult.Add(lTemplateList[lRandIdx].GenerateData());
				lTemplateList.RemoveAt(lRandIdx);
			}

            // Count <= 5 lets the list reach six entries. These extra picks ignore both weight and
            // the id checks.
            while (lTemplateList.Count > 0 && lResult.Count <= 5)
            {
                int lRandIdx = UnityEngine.Random.Range(0, lTemplateList.Count);
                lResult.Add(lTemplateList[lRandIdx].GenerateData());
                lTemplateList.RemoveAt(lRandIdx);
            }
        }
		else
		{
			UnityEngine.Debug.Log( "TConsequence.GetConsequenceList() - TemplateConfig.TemplateConsequences does not contain a single Consequence for DangerLevel " + aDangerLevel );

            //Put something at least! - Fallback
            TConsequence[] lAllConsequences = TemplateConfig.TemplateConsequences.Values.ToArray();
            // The int overload excludes its max, so the index is always within the array.
            lResult.Add(lAllConsequences[UnityEngine.Random.Range(0, lAllConsequences.Length)].GenerateData());
        }

		return lResult;
	}
}
