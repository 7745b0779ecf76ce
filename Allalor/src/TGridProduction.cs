using System;
using Newtonsoft.Json;

/// <summary>
/// A production of a race's habitat cluster: it runs once the cluster has RequiredClusterSize
/// habitats and the recipe's ingredients.
/// </summary>
[Serializable, JsonObject(MemberSerialization.OptIn)]
public class TGridProduction : TProduction
{
    [JsonProperty("RequiredClusterSize")]
    public int RequiredClusterSize = 1;

    public TGridProduction()
    {
        ProductionType = EProductionType.Grid;
    }

    // used by GridProductionAction: the quantity each habitat of the cluster stores before the production stops
    [JsonProperty("ProductionLimit")]
    public int ProductionLimit = 100;
}
