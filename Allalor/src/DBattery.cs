/*
 * Battery data rolled from a TBattery template for one sub-zone. Its unique id joins the template
 * id and a fresh GUID with a pipe, and its restored energy is rolled once from the template range.
 */
using System;
using Newtonsoft.Json;


[Serializable]
[JsonObject( MemberSerialization.OptIn )]
public class DBattery : DBase
{
    [JsonProperty("unique_id")]
    public string UniqueId;

    [JsonProperty("energyRestored")]
    public int EnergyRestored;

    [JsonProperty("subZone")]
    public string SubZoneId;

    public DBattery()
    {

    }


    public DBattery(TBattery aTemplate, string aSubZoneId)
        : base(aTemplate)
    {
        UniqueId = aTemplate.TemplateId.Id + "|" + Guid.NewGuid();
        EnergyRestored = aTemplate.EnergyRestored.GetRandomValue();
        SubZoneId = aSubZoneId;
    }
}
