using System;
using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>
/// A pack of daily login rewards, one per day claimed in a row.
/// </summary>
[Serializable, JsonObject(MemberSerialization.OptIn)]
public class TDailyRewards : TBase
{
    [JsonProperty("Rewards")]
    public List<TemplateItemLot> Rewards = new List<TemplateItemLot>();

    public TDailyRewards()
    {
    }
}
