using System;
using Newtonsoft.Json;

/// <summary>
/// The starter kit: a store offer on sale for OfferDuration from a new game's start.
/// </summary>
[Serializable, JsonObject(MemberSerialization.OptIn)]
public class TTransactionStarterKit : TTransactionIAP
{
    [JsonProperty("OfferDuration")]
    public TimeSpan OfferDuration;

    public TTransactionStarterKit()
    {
    }
}
