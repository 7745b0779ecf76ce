using System;
using Newtonsoft.Json;

/// <summary>
/// A kind of energy a race produces; Color is its tint as a hex string ("#RRGGBB").
/// </summary>
[Serializable, JsonObject(MemberSerialization.OptIn)]
public class TEnergy : TItem
{
    [JsonProperty("EnergyType")]
    public EEnergyTypeUI EnergyType;

    [JsonProperty("Color")]
    public string Color = "#FFFFFF";

    public TEnergy()
    {
        Category = EItemCategory.Energy;
    }

    public override DItem GenerateData()
    {
        return new DEnergy(this);
    }
}
