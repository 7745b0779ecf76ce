/*
 * Picks a template id at random from a list weighted by RollChance. It can optionally remove the
 * picked entry, so repeated calls on one list draw without replacement.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

[Serializable, JsonObject(MemberSerialization.OptIn)]
public class TemplateRollChance
{
    [JsonProperty("rollChance")]
    public float RollChance;

    [JsonProperty("templateId")]
    public TemplateId TemplateId;

    /// <summary>
    /// Get random item based on its rollChance value.
    /// </summary>
    /// <param name="aList">Item list.</param>
    /// <returns>Item id.</returns>
    public static TemplateId GetRandomItem(List<TemplateRollChance> aList, bool aRemoveItemFromList = false)
    {
        if (aList.Count > 0)
        {
            float weightSum = aList.Sum(aItem => aItem.RollChance);
            if (weightSum > 0)
            {
                float lRandomWeight = UnityEngine.Random.Range(0f, weightSum);
                float lWeightSum = 0;

                // Example: chances 1, 1, 2 total 4; a roll of 2.5 reaches running sums 1 and 2
                // without covering it, then 4 on the third entry.
                for (int i = 0; i < aList.Count; i++)
                {
                    // Entries with a null id or Id "NULL" are skipped but their chance still
                    // counts in weightSum, so a roll beyond the counted sum falls through to the
                    // None id.
                    if (aList[i].TemplateId != null && aList[i].TemplateId.Id != "NULL")
                    {
                        lWeightSum += aList[i].RollChance;

                        if (lRandomWeight <= lWeightSum)
                        {
                            TemplateId itemFound = aList[i].TemplateId;
                            // The id is captured before RemoveAt, so removal shifts later entries
                            // but does not change the returned value.
                            if (aRemoveItemFromList)
                            {
                                aList.RemoveAt(i);
                            }
                            return itemFound;
                        }
                    }
                }
            }
            // Default random
            else
            {
                // With zero or negative total, any entry can come back, including one whose
                // TemplateId is null or "NULL".
                int randomIndex = UnityEngine.Random.Range(0, aList.Count);
                TemplateId itemFound = aList[randomIndex].TemplateId;
                if (aRemoveItemFromList)
                {
                    aList.RemoveAt(randomIndex);
                }
                return itemFound;
            }
        }

        // Empty lists, and rolls that no counted entry covers, yield a None-typed id with an empty
        // Id string.
        return new TemplateId(ETemplateType.None);
    }
}
