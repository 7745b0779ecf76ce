using System;
using Newtonsoft.Json;

/// <summary>
/// A black market offer: what it gives (RewardItem; for a bundle, the TBundle's id), how it shows
/// and when it is on sale.
/// </summary>
[Serializable, JsonObject(MemberSerialization.OptIn)]
public class TTransaction : TBase
{
    [JsonProperty("TransactionCategory")]
    public ETransactionCategory TransactionCategory;

    [JsonProperty("RewardItem")]
    public TemplateItemLot RewardItem = new TemplateItemLot();

    /// <summary>
    /// Part of the price taken off, 0.25 for 25%.
    /// </summary>
    [JsonProperty("Discount")]
    public float Discount;

    [JsonProperty("ActiveTag")]
    public ETagState ActiveTag;

    [JsonProperty("IsEnabled")]
    public bool IsEnabled = true;

    [JsonProperty("IsFeatured")]
    public bool IsFeatured;

    /// <summary>
    /// Shown only while a live event of EventType runs.
    /// </summary>
    [JsonProperty("IsLiveEventOnly")]
    public bool IsLiveEventOnly;

    [JsonProperty("EventType")]
    public ELiveEventType EventType;

    /// <summary>
    /// Text logged with the purchase.
    /// </summary>
    [JsonProperty("ReasonDetails")]
    public string ReasonDetails = string.Empty;

    public TTransaction()
    {
    }
}
