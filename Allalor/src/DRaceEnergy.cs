/*
 * Item data bound to a race. The constructor copies only the Id string out of the template's
 * RaceId reference, so the saved form stores a plain string.
 */
using System;
using Newtonsoft.Json;

[Serializable]
[JsonObjectAttribute(MemberSerialization.OptIn)]
public class DRaceEnergy : DItem
{
    #region Variables

    [JsonProperty("RaceId")]
    public string RaceId;

    #endregion

    #region Functions

    public DRaceEnergy() { }

    public DRaceEnergy(TRaceEnergy aTemplate) : base(aTemplate)
    {
        RaceId = aTemplate.RaceId.Id;
    }

    #endregion
}
