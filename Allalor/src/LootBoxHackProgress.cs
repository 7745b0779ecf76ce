using System;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// Progress of the loot box hacking event: which loot box hack is current and how much card
/// currency has been spent on it. The hack is complete when the spending reaches its total price.
/// </summary>
[Serializable]
[JsonObject(MemberSerialization.OptIn)]
public class LootBoxHackProgress : LiveEventProgress
{
    [JsonProperty("hackId")]
    string m_CurrentHackId = string.Empty;

    [JsonProperty("moneySpent")]
    public float HackMoneySpent;

    public TLootBoxHack CurrentHack
    {
        get { return TemplateConfig.GetLootBoxHack(m_CurrentHackId); }
    }

    /// <summary>
    /// The price of one hack step of the current hack.
    /// </summary>
    public TemplateItemLot HackPriceStep
    {
        get { return CurrentHack.HackPriceStep; }
    }

    /// <summary>
    /// Moves to another hack, starting it from nothing spent.
    /// </summary>
    public void SetCurrentHackId(string aHackId)
    {
        m_CurrentHackId = aHackId;
        HackMoneySpent = 0;
    }

    /// <summary>
    /// Spent over total price, from 0 to 1. A hack without a price counts as complete.
    /// </summary>
    public float GetProgressPercent()
    {
        float total = CurrentHack.TotalHackPrice.Quantity;
        if (total <= 0)
        {
            return 1f;
        }
        return Mathf.Clamp01(HackMoneySpent / total);
    }
}
