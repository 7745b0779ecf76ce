using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// Game-wide settings: the currencies, what a new game starts with, the milestone chain, the main
/// menu, the space map's travel and mission costs, the stat caps and the mission roll tables.
/// </summary>
[Serializable, JsonObject(MemberSerialization.OptIn)]
public class TGlobalConfig : TBase
{
    #region Currencies

    [JsonProperty("SoftCurrency")]
    public TemplateId SoftCurrency = new TemplateId(ETemplateType.Currency);

    [JsonProperty("HardCurrency")]
    public TemplateId HardCurrency = new TemplateId(ETemplateType.Currency);

    [JsonProperty("CardCurrency")]
    public TemplateId CardCurrency = new TemplateId(ETemplateType.Currency);

    #endregion

    #region New game

    [JsonProperty("StartingItems")]
    public List<TemplateItemLot> StartingItems = new List<TemplateItemLot>();

    /// <summary>
    /// The starter kit offer (a TTransactionStarterKit); an empty id offers none.
    /// </summary>
    [JsonProperty("StartingKit")]
    public TemplateId StartingKit = new TemplateId(ETemplateType.TransactionSpecialOffer);

    /// <summary>
    /// Batteries spawned in each unlocked zone of a new game.
    /// </summary>
    [JsonProperty("StartingBatteries")]
    public int StartingBatteries;

    /// <summary>
    /// The milestones in play order; a new game starts on the first.
    /// </summary>
    [JsonProperty("MilestoneList")]
    public List<TemplateId> MilestoneList = new List<TemplateId>();

    /// <summary>
    /// The milestone an old save's milestone index is moved to by the save converters.
    /// </summary>
    [JsonProperty("ConvertMilestoneList")]
    public List<TemplateId> ConvertMilestoneList = new List<TemplateId>();

    [JsonProperty("FirstTutorial")]
    public TemplateId FirstTutorial = new TemplateId(ETemplateType.Tutorial);

    #endregion

    #region Menus and display

    [JsonProperty("MainMenuConfig")]
    public List<MainMenuConfig> MainMenuConfig = new List<MainMenuConfig>();

    /// <summary>
    /// Quantities above it are shown as this value followed by "+".
    /// </summary>
    [JsonProperty("MaxQuantityDisplay")]
    public int MaxQuantityDisplay = 999999;

    [JsonProperty("MobileZoomSpeed")]
    public float MobileZoomSpeed = 1f;

    [JsonProperty("FocusDataList")]
    public List<FocusData> FocusDataList = new List<FocusData>();

    #endregion

    #region Cost tables

    [JsonProperty("DefaultSpeedUpCost")]
    public TemplateId DefaultSpeedUpCost = new TemplateId(ETemplateType.BracketCostTable);

    [JsonProperty("RefillEnergyCost")]
    public TemplateId RefillEnergyCost = new TemplateId(ETemplateType.BracketCostTable);

    [JsonProperty("DefaultReputationRewardTable")]
    public TemplateId DefaultReputationRewardTable = new TemplateId(ETemplateType.ReputationRewardTable);

    #endregion

    #region Space map

    /// <summary>
    /// Shuttle energy spent per unit of distance flown.
    /// </summary>
    [JsonProperty("TravelCost")]
    public float TravelCost;

    /// <summary>
    /// Scale of the flight time of a recall to Alpha.
    /// </summary>
    [JsonProperty("RecallMultiplier")]
    public float RecallMultiplier = 1f;

    /// <summary>
    /// Distance between two neighbouring zones (zone numbers one apart).
    /// </summary>
    [JsonProperty("DistanceBetweenZones")]
    public float DistanceBetweenZones;

    /// <summary>
    /// Shuttle energy a mission costs in zone 0, and what each zone further out adds.
    /// </summary>
    [JsonProperty("MissionBaseCost")]
    public int MissionBaseCost;

    [JsonProperty("MissionCostPerZone")]
    public int MissionCostPerZone;

    /// <summary>
    /// Energy regained per regeneration period by a shuttle docked in Alpha, on top of its own.
    /// </summary>
    [JsonProperty("RegenBonusInAlpha")]
    public float RegenBonusInAlpha;

    #endregion

    #region Missions and stats

    [JsonProperty("RandomMissionsRiskTable")]
    public TemplateId RandomMissionsRiskTable = new TemplateId(ETemplateType.RiskRewardTable);

    [JsonProperty("StoryMissionsRiskTable")]
    public TemplateId StoryMissionsRiskTable = new TemplateId(ETemplateType.RiskRewardTable);

    /// <summary>
    /// Success chance of a mission choice by danger level, and the delay a failed situation adds.
    /// </summary>
    [JsonProperty("DangerLevels")]
    public List<TemplateDangerLevel> DangerLevels = new List<TemplateDangerLevel>();

    /// <summary>
    /// Scale of each kind of mission consequence.
    /// </summary>
    [JsonProperty("ConsequenceMultipliers")]
    public List<TemplateConsequenceMultiplier> ConsequenceMultipliers = new List<TemplateConsequenceMultiplier>();

    /// <summary>
    /// Bounds of each stat; a stat without an entry is not bounded.
    /// </summary>
    [JsonProperty("StatCaps")]
    public List<TemplateStatCap> StatCaps = new List<TemplateStatCap>();

    #endregion

    public TGlobalConfig()
    {
    }

    public float GetStatMinCap(ECharacteristic aType)
    {
        TemplateStatCap lCap = StatCaps.Find(aCap => aCap.Characteristic == aType);
        return lCap != null ? lCap.CapMin : float.MinValue;
    }

    public float GetStatMaxCap(ECharacteristic aType)
    {
        TemplateStatCap lCap = StatCaps.Find(aCap => aCap.Characteristic == aType);
        return lCap != null ? lCap.CapMax : float.MaxValue;
    }

    /// <summary>
    /// Distance between two zones: DistanceBetweenZones times the gap between their numbers.
    /// </summary>
    public float GetTravelDistance(string aZoneIdA, string aZoneIdB)
    {
        return DistanceBetweenZones * Mathf.Abs(GetZoneNumber(aZoneIdA) - GetZoneNumber(aZoneIdB));
    }

    /// <summary>
    /// Energy cost of aQuantity missions in a zone: with a base of 10 and 5 per zone, one mission
    /// in zone 2 costs 20.
    /// </summary>
    public int GetMissionCost(string aZoneId, int aQuantity)
    {
        return (MissionBaseCost + MissionCostPerZone * GetZoneNumber(aZoneId)) * aQuantity;
    }

    /// <summary>
    /// An unknown zone counts as zone 0, Alpha's.
    /// </summary>
    private static int GetZoneNumber(string aZoneId)
    {
        TZone lZone = TemplateConfig.GetZone(aZoneId);
        return lZone != null ? lZone.ZoneNumber : 0;
    }
}
