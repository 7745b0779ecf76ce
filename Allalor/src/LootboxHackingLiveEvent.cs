using System;
using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>
/// Loot box hacking event: the player spends card currency, in steps, to hack the event's loot
/// boxes one after the other (PopupEventLootboxHacking). It starts the player with some cards and
/// adds more with each daily login reward.
/// </summary>
[Serializable]
[JsonObject(MemberSerialization.OptIn)]
public class LootboxHackingLiveEvent : BaseLiveEvent
{
    /// <summary>
    /// TLootBoxHack template ids, hacked in this order and then again from the first.
    /// </summary>
    [JsonProperty("lootboxHackIds")]
    public List<string> LootboxHackIds = new List<string>();

    [JsonProperty("initialCardsAmount")]
    public int InitialCardsAmount;

    [JsonProperty("dailyBonusCardsAmount")]
    public int DailyBonusCardsAmount;

    public override ELiveEventType Type
    {
        get { return ELiveEventType.LootboxHacking; }
    }
}
