using System;
using Newtonsoft.Json;

/// <summary>
/// An offer paid in game currency.
/// </summary>
[Serializable, JsonObject(MemberSerialization.OptIn)]
public class TTransactionNormal : TTransaction
{
    [JsonProperty("Cost")]
    public TemplateItemLot Cost = new TemplateItemLot();

    public TTransactionNormal()
    {
    }
}
