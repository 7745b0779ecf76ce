/*
 * Template for a race-bound energy item. GenerateData builds a DRaceEnergy, which stores the Id
 * taken from RaceId.
 */
using System;
using Newtonsoft.Json;

[Serializable]
[JsonObjectAttribute(MemberSerialization.OptIn)]
public class TRaceEnergy : TItem
{
    #region Variables

    [JsonProperty("RaceId")]
    public TemplateId RaceId = new TemplateId(ETemplateType.Race, string.Empty);

    #endregion

    #region Functions

    public override DItem GenerateData()
    {
        return new DRaceEnergy(this);
    }

    #endregion
}
