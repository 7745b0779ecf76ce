/*
 * Holds the saved state of one race, built from a TRace template. Serialization is opt-in, so only
 * members marked JsonProperty reach the save. The template supplies only the discovery flag; every
 * other counter starts at zero or empty.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

[Serializable]
[JsonObjectAttribute(MemberSerialization.OptIn)]
public class DRace : DBase
{
    #region Variables

    [JsonProperty("isDiscovered")]
    public bool IsDiscovered;
    [JsonProperty("rep")]
    public int Reputation = 0;
    [JsonProperty("year")]
    public int YearOfDiscovery = 0;
    [JsonProperty("lvl")]
    public int Level = 0;
    [JsonProperty("nextreward")]
    public BaseItem NextReward = null;
    [JsonProperty("qtyNextReward")]
    public int QtyNextReward = 0;
    [JsonProperty("TensionFactors")]
    public List<TensionFactor> TensionFactors = new List<TensionFactor>();
    /// <summary>
    /// With no JsonProperty, NodeUseCount is not saved under opt-in serialization and comes back as
    /// 0 after a load.
    /// </summary>
    public int NodeUseCount = 0;
    [JsonProperty("ResLvDiscovered")]
    public int ResourceLevelDiscovered = 0;

    #endregion

    #region Functions

    public DRace() { }

    public DRace(TRace aTemplate) : base(aTemplate)
    {
        IsDiscovered = aTemplate.IsDiscovered;
    }

    #endregion
}
