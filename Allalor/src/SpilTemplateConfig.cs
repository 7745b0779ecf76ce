/*
 * Holds every game template read from one JSON document: six single config objects followed by one
 * list per template kind. Under MemberSerialization.OptIn, Json.NET maps only members that carry
 * JsonProperty. For those members, the key named in the attribute, not the field name, is what the
 * data must match. The class has no logic; it only holds the deserialized values.
 */
using System;
using System.Collections.Generic;
using Allalor.Igloo.ExtensionMethods;
using Newtonsoft.Json;
using UnityEngine;

[Serializable, JsonObject(MemberSerialization.OptIn)]
public class SpilTemplateConfig
{
    /// <summary>
    /// Version has no JsonProperty, so under OptIn Json.NET neither reads nor writes it; only
    /// serializers that follow the Serializable public-field rule, such as Unity's, see it.
    /// </summary>
    public string Version;

    /// <summary>
    /// The single config objects start null and stay null when their key is absent from the JSON,
    /// unlike the lists below, which start empty.
    /// </summary>
    [JsonProperty("TAgencyConfig")]
    public TAgency TAgencyConfig;

    [JsonProperty("TFactoryConfig")]
    public TFactory TFactoryConfig;

    [JsonProperty("TSpacemapConfig")]
    public TSpacemap TSpacemapConfig;

    [JsonProperty("THangarConfig")]
    public THangar THangarConfig;

    [JsonProperty("TVideo")]
    public TVideoConfig TVideoConfig;
    
    [JsonProperty("TLocalNotifConfig")]
    public TLocalNotifConfig TLocalNotifConfig;
    
    /// <summary>
    /// Each list starts empty, so a missing key leaves an empty list rather than null and callers
    /// can iterate without a null check.
    /// </summary>
    [JsonProperty("TSkillRollTables")]
    public List<TSkillRollTable> TSkillRollTables = new List<TSkillRollTable>();

    [JsonProperty("TAgentTiers")]
    public List<TAgentTier> TAgentTiers = new List<TAgentTier>();

    [JsonProperty("TZones")]
    public List<TZone> TZones = new List<TZone>();

    [JsonProperty("TSubZones")]
    public List<TSubZone> TSubZones = new List<TSubZone>();

    [JsonProperty("TMissions")]
    public List<TMission> TMissions = new List<TMission>();

    [JsonProperty("TStoryMissions")]
    public List<TStoryMission> TStoryMissions = new List<TStoryMission>();

    [JsonProperty("TSituations")]
    public List<TSituation> TSituations = new List<TSituation>();

    [JsonProperty("TChoices")]
    public List<TChoice> TChoices = new List<TChoice>();

    [JsonProperty("TConsequences")]
    public List<TConsequence> TConsequences = new List<TConsequence>();

    [JsonProperty("TItems")]
    public List<TItem> TItems = new List<TItem>();

    [JsonProperty("TRecipes")]
    public List<TRecipe> TRecipes = new List<TRecipe>();

    /// <summary>
    /// The JSON key "TProductions" fills TTimedActions; renaming the field is harmless, but
    /// changing the key would stop existing data from loading into it.
    /// </summary>
    [JsonProperty("TProductions")]
    public List<TTimedAction> TTimedActions = new List<TTimedAction>();

    [JsonProperty("TRaces")]
    public List<TRace> TRaces = new List<TRace>();

    [JsonProperty("TRandomStrings")]
    public List<TRandomString> TRandomStrings = new List<TRandomString>();

    [JsonProperty("TLoots")]
    public List<TLoot> TLoots = new List<TLoot>();

    [JsonProperty("TReputationRewardTables")]
    public List<TReputationRewardTable> TReputationRewardTables = new List<TReputationRewardTable>();

    [JsonProperty("TSpeedUpCostTables")]
    public List<TBracketCostTable> TSpeedUpCostTables = new List<TBracketCostTable>();

    [JsonProperty("TItemCategories")]
    public List<TItemCategory> TItemCategories = new List<TItemCategory>();

    /// <summary>
    /// The key "TDailyRewards" fills TTDailyRewards, and from here on singular keys such as
    /// "TDialogue" hold lists, so the data must keep these exact spellings.
    /// </summary>
    [JsonProperty("TDailyRewards")]
    public List<TDailyRewards> TTDailyRewards = new List<TDailyRewards>();

    [JsonProperty("TDialogue")]
    public List<TDialogueConfig> TDialogues = new List<TDialogueConfig>();

    [JsonProperty("TBaseTask")]
    public List<TBaseTask> TBaseTasks = new List<TBaseTask>();

    [JsonProperty("TMilestone")]
    public List<TMilestone> TMilestones = new List<TMilestone>();

    [JsonProperty("TTransaction")]
    public List<TTransaction> TTransactions = new List<TTransaction>();

    [JsonProperty("TGrid")]
    public List<TGrid> TGrids = new List<TGrid>();

    [JsonProperty("TTutorial")]
    public List<TTutorial> TTutorials = new List<TTutorial>();

    [JsonProperty("TTutorialStep")]
    public List<TTutorialStep> TTutorialSteps = new List<TTutorialStep>();

    [JsonProperty("TNotification")]
    public List<TNotification> TNotifications = new List<TNotification>();

    [JsonProperty("TBaseLocalNotif")]
    public List<TBaseLocalNotif> TBaseLocalNotifs = new List<TBaseLocalNotif>();

    [JsonProperty("TMerchant")]
    public List<TMerchant> TMerchants = new List<TMerchant>();

    [JsonProperty("TTaskDetail")]
    public List<TTaskDetail> TTaskDetails = new List<TTaskDetail>();

    [JsonProperty("TBundle")]
    public List<TBundle> TBundles = new List<TBundle>();

    [JsonProperty("TLootBoxHack")]
    public List<TLootBoxHack> TLootBoxHacks = new List<TLootBoxHack>();
}
