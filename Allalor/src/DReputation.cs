/*
 * Reputation item data tied to a race. When built from a TReputation, it stores the race Id as a
 * string and draws Power from the template's range once, at creation.
 */
using Newtonsoft.Json;
using UnityEngine;

[JsonObjectAttribute(MemberSerialization.OptIn)]
public class DReputation : DItem
{
    #region Variables

    [JsonProperty("RaceId")]
    public string RaceId;
    [JsonProperty("Power")]
    public int Power;

    #endregion

    #region Functions

    public DReputation() { }

    public DReputation(TReputation aTemplate) : base(aTemplate)
    {
        RaceId = aTemplate.RaceId.Id;
        Power = aTemplate.Power.GetRandomValue(false);
    }

    #endregion
}
