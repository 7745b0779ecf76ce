/*
 * Describes a quantity of one item template. The Chance subclass adds a weight and a quantity
 * range for random picks. GetRandomItem rolls a number in [0, total weight] and walks the list,
 * adding weights until the running sum reaches the roll. It then draws the chosen entry's quantity
 * from its range and writes it onto that entry before returning it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

[Serializable, JsonObject(MemberSerialization.OptIn)]
public class TemplateItemLot
{
    [JsonProperty("Quantity")]
    public float Quantity = 1;

    [JsonProperty("templateId")]
    public TemplateId TemplateId = new TemplateId(ETemplateType.Stackable);

    public TemplateItemLot()
    {
    }

    public TemplateItemLot(TemplateId aTemplateId, float aQuantity = 1)
    {
        TemplateId = aTemplateId;
        Quantity = aQuantity;
    }

    public TItem GetItem()
    {
        // Looks up by Id alone; the TemplateId's Type is not passed.
        return TemplateConfig.GetItem(TemplateId.Id);
    }
}

[JsonObject(MemberSerialization.OptIn)]
public class TemplateItemLotChance : TemplateItemLot
{
    /// <summary>
    /// Stored under the JSON key "Chance" although the field is named Weight.
    /// </summary>
    [JsonProperty("Chance")]
    public float Weight;

    /// <summary>
    /// Defaults to 1..1, so the constructor's quantity is overwritten with 1 on each pick unless a
    /// range is set.
    /// </summary>
    [JsonProperty("QuantityRange")]
    public Rint QuantityRange = new Rint(1, 1);

    public TemplateItemLotChance()
    {
    }

    public TemplateItemLotChance(TemplateId aTemplateId, int aQuantity, float aChance)
        : base(aTemplateId, aQuantity)
    {
        Weight = aChance;
    }

    public static TemplateItemLot GetRandomItem(List<TemplateItemLotChance> aList)
    {
        if (aList.Count > 0)
        {
            float weightSum = aList.Sum(aItem => aItem.Weight);

            if (weightSum > 0)
            {
                // Example: weights 2, 3, 5 give a total of 10; a roll of 4 passes 2, then reaches
                // 5 on the second entry, which is returned.
                float lRandomWeight = UnityEngine.Random.Range(0f, weightSum);
                float lWeightSum = 0;
                foreach (TemplateItemLotChance item in aList)
                {
                    // Entries with a null id or Id "NULL" add nothing to the running sum. If the
                    // roll passes the sum reached by the counted entries, the loop ends and a
                    // default lot is returned.
                    if (item.TemplateId != null && item.TemplateId.Id != "NULL")
                    {
                        lWeightSum += item.Weight;

                        if (lRandomWeight <= lWeightSum)
                        {
                            // This writes onto the list's own entry, so the rolled quantity
                            // persists in the list until the next pick.
                            item.Quantity = item.QuantityRange.GetRandomValue();
                            return item;
                        }
                    }
                }
            }
            else
            {
                // When the total weight is zero or less, the pick is uniform over all entries,
                // with no "NULL" filter.
                int lRandomIndex = UnityEngine.Random.Range(0, aList.Count);
                var lRandomItem = aList[lRandomIndex];
                lRandomItem.Quantity = lRandomItem.QuantityRange.GetRandomValue();

                return lRandomItem;
            }
        }

        // Reached for an empty list or a roll that no counted entry covers; the result has
        // quantity 1 and a Stackable id with an empty Id.
        return new TemplateItemLot();
    }
}
