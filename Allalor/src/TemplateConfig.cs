/*
 * Keeps game template data in two forms: an instance whose JsonProperty fields Newtonsoft.Json
 * reads and writes, and static per-kind dictionaries keyed by template id that the rest of the
 * game queries. ExtractAllTemplates moves a loaded instance into the static store by passing each
 * list entry to AddTemplate, which picks a dictionary from the entry's TemplateId.Type.
 * MergeTemplates layers an overriding config on top, and AddTemplateToList fills an instance for
 * saving. The static store is shared by the whole process, so lookups see nothing until something
 * is extracted or added. Kinds without their own switch case go through the TemplatesInfo table.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using System.IO;
using UnityEngine;

/// <summary>
/// Because of MemberSerialization.OptIn, Newtonsoft.Json reads and writes only members tagged
/// JsonProperty. The static dictionaries, constants and helpers are never part of the JSON, so a
/// new instance field needs JsonProperty to survive a save and reload.
/// </summary>
[Serializable,JsonObject(MemberSerialization.OptIn)]
public class TemplateConfig
{
    #region Paths Declaration

    #region Config

    /// <summary>
    /// Project-relative folder of the config asset itself. GetTemplateLocation also returns it for
    /// any template type that has neither an explicit case nor a TemplatesInfo row.
    /// </summary>
    public const string TEMPLATE_LOCATION_CONFIG = "Assets/Resources/";
    public const string TEMPLATE_LOCATION_CONFIG_RUNTIME = "";
    public const string TEMPLATE_FILENAME_CONFIG = "TemplateConfig";

    #endregion

    #region Global

    /// <summary>
    /// One folder for the six singleton config kinds. GetTemplateLocation maps GlobalConfig,
    /// VersionsConfig, Hangar, Factory, Agency and Spacemap all here.
    /// </summary>
    public const string TEMPLATE_LOCATION_GLOBAL = "Assets/Config/Templates/";

    #endregion

    #region Skill

    /// <summary>
    /// Each folder constant is a project-relative path ending in '/', so a file name can be
    /// appended directly. Several kinds share one folder: for example Currency, Stackable and
    /// Blueprint all resolve to the Stackable folder.
    /// </summary>
    public const string TEMPLATE_LOCATION_SKILLROLLTABLE = "Assets/Config/Templates/SkillRollTable/";

    #endregion

    #region AgentTier

    public const string TEMPLATE_LOCATION_AGENTTIER = "Assets/Config/Templates/AgentTier/";
    /// <summary>
    /// GetTemplateLocation has no case for AgentTierReward, so this folder is reached only through
    /// the AgentTierReward row of TemplatesInfo.
    /// </summary>
    public const string TEMPLATE_LOCATION_AGENTTIER_REWARD = "Assets/Config/Templates/AgentTier/Reward/";

    #endregion

    #region Zone

    public const string TEMPLATE_LOCATION_ZONE = "Assets/Config/Templates/Zone/";

    #endregion

    #region ZoneElement

    public const string TEMPLATE_LOCATION_SUBZONE = "Assets/Config/Templates/SubZone/";

    #endregion

    #region Mission

    public const string TEMPLATE_LOCATION_MISSION = "Assets/Config/Templates/Mission/";

    #endregion

    #region StoryMission
    public const string TEMPLATE_LOCATION_STORY_MISSION = "Assets/Config/Templates/StoryMission/";
    #endregion

    #region Situation

    /// <summary>
    /// Nested inside the Mission folder, like the Choice, Consequence and Risk folders below, so
    /// the Mission path is a prefix of all four.
    /// </summary>
    public const string TEMPLATE_LOCATION_SITUATION = "Assets/Config/Templates/Mission/Situation/";

    #endregion

    #region Choice

    public const string TEMPLATE_LOCATION_CHOICE = "Assets/Config/Templates/Mission/Choice/";

    #endregion

    #region Consequence

    public const string TEMPLATE_LOCATION_CONSEQUENCE = "Assets/Config/Templates/Mission/Consequence/";

    #endregion

    #region RiskRewardTable

    /// <summary>
    /// GetTemplateLocation has no explicit case for RiskRewardTable, so this folder is reached only
    /// through that type's row in TemplatesInfo.
    /// </summary>
    public const string TEMPLATE_LOCATION_RISKTABLE = "Assets/Config/Templates/Mission/Risk/";

    #endregion

    #region Characteristic

    /// <summary>
    /// Despite the region name, this is the folder for ETemplateType.Equipment, whose class is
    /// TCharacteristic.
    /// </summary>
    public const string TEMPLATE_LOCATION_EQUIPMENT = "Assets/Config/Templates/Equipment/";

    #endregion

    #region AgentRandom

    /// <summary>
    /// Sits under the Agent folder, next to the Scripted folder used by TEMPLATE_LOCATION_AGENT.
    /// </summary>
    public const string TEMPLATE_LOCATION_AGENT_RANDOM = "Assets/Config/Templates/Agent/Random/";

    #endregion

    #region Shuttle

    /// <summary>
    /// GetTemplateLocation has no Shuttle case, so this folder is used only through the Shuttle row
    /// of TemplatesInfo.
    /// </summary>
    public const string TEMPLATE_LOCATION_SHUTTLE = "Assets/Config/Templates/Shuttle/";

    #endregion

    #region Probe

    public const string TEMPLATE_LOCATION_PROBE = "Assets/Config/Templates/Probe/";

    #endregion

    #region Agent

    public const string TEMPLATE_LOCATION_AGENT = "Assets/Config/Templates/Agent/Scripted/";
    #endregion

    #region Skill

    public const string TEMPLATE_LOCATION_SKILL = "Assets/Config/Templates/Skill/";

    #endregion

    #region Stackable

    public const string TEMPLATE_LOCATION_STACKABLE = "Assets/Config/Templates/Stackable/";

    #endregion

    #region Energy

    public const string TEMPLATE_LOCATION_ENERGY = "Assets/Config/Templates/Energy/";

    #endregion

    #region Recipe

    public const string TEMPLATE_LOCATION_RECIPE = "Assets/Config/Templates/Recipe/";

    #endregion

    #region ItemCategory
    public const string TEMPLATE_LOCATION_ITEMCATEGORY = "Assets/Config/Templates/ItemCategory/";

    #endregion

    #region TimedAction

    public const string TEMPLATE_LOCATION_TIMEDACTION = "Assets/Config/Templates/TimedAction/";

    #endregion
    #region Race

    public const string TEMPLATE_LOCATION_RACE = "Assets/Config/Templates/Race/";

    #endregion

    #region RandomString

    public const string TEMPLATE_LOCATION_RANDOMSTRING = "Assets/Config/Templates/RandomString/";

    #endregion

    #region Loot

    public const string TEMPLATE_LOCATION_LOOT = "Assets/Config/Templates/Loot/";
    /// <summary>
    /// Folder for TBundle templates. It sits in the Loot region but is reached through the Bundle
    /// row of TemplatesInfo.
    /// </summary>
    public const string TEMPLATE_LOCATION_BUNDLE = "Assets/Config/Templates/Bundle/";

    #endregion

    #region ReputationRewardTable
    public const string TEMPLATE_LOCATION_REPUTATIONREWARDTABLE = "Assets/Config/Templates/ReputationRewardTable/";
    #endregion

    #region BracketCostTable
    public const string TEMPLATE_LOCATION_BRACKETCOSTTABLE = "Assets/Config/Templates/BracketCostTable/";
    #endregion

    #region Lore

    public const string TEMPLATE_LOCATION_LORE = "Assets/Config/Templates/Lore/";

    #endregion

    #region Reputation

    public const string TEMPLATE_LOCATION_REPUTATION = "Assets/Config/Templates/Reputation/";

    #endregion
    #region DailyRewards
    public const string TEMPLATE_LOCATION_DAILYREWARDS = "Assets/Config/Templates/DailyRewards/";
    #endregion

    #region Dialogue
    public const string TEMPLATE_LOCATION_DIALOGUES = "Assets/Config/Templates/Dialogues/";
    #endregion

    #region Video
    public const string TEMPLATE_LOCATION_VIDEO = "Assets/Config/Templates/Video/";
    #endregion

    #region BaseTask
    public const string TEMPLATE_LOCATION_BASE_TASK = "Assets/Config/Templates/Task/";
    /// <summary>
    /// Task details live in a subfolder of the Task folder that all nine task kinds share. They are
    /// located through the TaskDetail row of TemplatesInfo.
    /// </summary>
    public const string TEMPLATE_LOCATION_TASK_DETAIL = "Assets/Config/Templates/Task/Detail/";

    #endregion

    #region Milestone
    public const string TEMPLATE_LOCATION_MILESTONE = "Assets/Config/Templates/Milestone/";
    #endregion

    #region Tutorial
    public const string TEMPLATE_LOCATION_TUTORIAL = "Assets/Config/Templates/Tutorial/";
    /// <summary>
    /// Every tutorial step kind resolves to this one folder through TemplatesInfo. The folder alone
    /// does not tell which step class a file holds; the template type passed in decides that.
    /// </summary>
    public const string TEMPLATE_LOCATION_TUTORIAL_STEP = "Assets/Config/Templates/Tutorial/Step/";

    #endregion

    #region Transaction

    public const string TEMPLATE_LOCATION_TRANSACTION = "Assets/Config/Templates/Transaction/";

    #endregion

    #region Grid

    public const string TEMPLATE_LOCATION_GRID = "Assets/Config/Templates/Grid/";

    #endregion

    #region Notification

    public const string TEMPLATE_LOCATION_NOTIFICATION = "Assets/Config/Templates/Notification/";

    #endregion

    #region LocalNotificationConfig
    /// <summary>
    /// LocalNotifConfig, a single config object, gets this subfolder from an explicit case in
    /// GetTemplateLocation. The two local notification kinds use the parent folder through
    /// TemplatesInfo.
    /// </summary>
    public const string TEMPLATE_LOCATION_LOCAL_NOTIFICATION_CONFIG = "Assets/Config/Templates/LocalNotification/Config/";
    public const string TEMPLATE_LOCATION_LOCAL_NOTIFICATION = "Assets/Config/Templates/LocalNotification/";
    #endregion

    #region Merchant
    public const string TEMPLATE_LOCATION_MERCHANT = "Assets/Config/Templates/Merchant/";
    #endregion

    #region LootBox
    /// <summary>
    /// Loot box files live in their own folder, but the templates are stored in TemplateItems with
    /// the other item kinds.
    /// </summary>
    public const string TEMPLATE_LOCATION_LOOTBOX = "Assets/Config/Templates/LootBox/";
    #endregion
    #region LootBoxHack
    public const string TEMPLATE_LOCATION_LOOTBOXHACK = "Assets/Config/Templates/LootBoxHack/";
    #endregion

    #region Battery

    /// <summary>
    /// Reached through the Battery row of TemplatesInfo, which also sends batteries to their own
    /// dictionary.
    /// </summary>
    public const string TEMPLATE_LOCATION_BATTERY = "Assets/Config/Templates/Battery/";
    #endregion

    #region Extention

    /// <summary>
    /// Common to all Json templates
    /// </summary>
    public const string FILE_EXTENTION = ".json";

    #endregion

    #region Null Template

    public const string NULL_ID = "NULL";

    #endregion

    #endregion

    #region Variables Declaration
    
    /// <summary>
    /// Carried through serialization under the lowercase key "version". ExtractAllTemplates and
    /// MergeTemplates do not copy it into the static store, so it describes only the loaded
    /// instance.
    /// </summary>
    [JsonProperty("version")]public string Version;

    /// <summary>
    /// The field and its type share the name TGlobalConfig; inside instance methods the bare name
    /// refers to this field. The JSON key string, not the field name, is what existing files depend
    /// on.
    /// </summary>
    [JsonProperty("TGlobalConfig")]public TGlobalConfig TGlobalConfig = new TGlobalConfig(); 

    /// <summary>
    /// The JSON key is "TVersionsConfig" while the field is TVersionConfig. Renaming the field is
    /// harmless, but changing the key string stops existing files from filling it.
    /// </summary>
    [JsonProperty("TVersionsConfig")]public TVersionsConfig TVersionConfig = new TVersionsConfig(); 

    /// <summary>
    /// Lists like this one are the serialized form only. Lookups never read them; they go through
    /// the static dictionaries that ExtractAllTemplates builds from them.
    /// </summary>
    [JsonProperty("TSkillRollTables")]public List<TSkillRollTable> TSkillRollTables = new List<TSkillRollTable>(); 

    [JsonProperty("TAgentTiers")] public List<TAgentTier> TAgentTiers = new List<TAgentTier> ();

    [JsonProperty("THangarConfig")]public THangar THangarConfig = new THangar(); 

    [JsonProperty("TAgencyConfig")]public TAgency TAgencyConfig = new TAgency(); 

    [JsonProperty("TFactoryConfig")]public TFactory TFactoryConfig = new TFactory(); 

    [JsonProperty("TSpacemapConfig")]public TSpacemap TSpacemapConfig = new TSpacemap(); 

    /// <summary>
    /// After extraction, each entry is keyed by its template id. If two entries in one list share
    /// an id, only the later one stays in the dictionary.
    /// </summary>
    [JsonProperty("TZones")] public List<TZone> TZones = new List<TZone> ();

    [JsonProperty("TSubZones")] public List<TSubZone> TSubZones = new List<TSubZone> ();

    /// <summary>
    /// Epic and non-epic missions share this list. GetAllMissionsWithoutEpic and
    /// GetAllMissionsOnlyEpic split them after extraction.
    /// </summary>
    [JsonProperty("TMissions")] public List<TMission> TMissions = new List<TMission> ();

    [JsonProperty("TStoryMissions")] public List<TStoryMission> TStoryMissions = new List<TStoryMission> ();

    [JsonProperty("TSituations")] public List<TSituation> TSituations = new List<TSituation> ();

    [JsonProperty("TChoices")] public List<TChoice> TChoices = new List<TChoice> ();

    [JsonProperty("TConsequences")] public List<TConsequence> TConsequences = new List<TConsequence> ();

    /// <summary>
    /// One list for every item-like kind. AddTemplateToList appends equipment, agents, shuttles,
    /// probes, skills, stackables, currencies, blueprints, energies, loot boxes, tier rewards, lore
    /// and reputations here, and extraction puts them all in the single TemplateItems dictionary.
    /// </summary>
    [JsonProperty("TItems")] public List<TItem> TItems = new List<TItem> ();

    [JsonProperty("TRecipes")] public List<TRecipe> TRecipes = new List<TRecipe> ();

    /// <summary>
    /// The JSON key is "TProductions", but the list holds every TTimedAction, including the
    /// TProduction and TGridProduction subclasses. When read with GetJsonSettings, a $type name in
    /// the JSON lets the subclass be restored.
    /// </summary>
    [JsonProperty("TProductions")] public List<TTimedAction> TTimedActions = new List<TTimedAction> ();

    [JsonProperty("TRaces")] public List<TRace> TRaces = new List<TRace> ();

    [JsonProperty("TRandomStrings")] public List<TRandomString> TRandomStrings = new List<TRandomString> ();

    [JsonProperty("TLoots")] public List<TLoot> TLoots = new List<TLoot> ();

    [JsonProperty("TReputationRewardTables")] public List<TReputationRewardTable> TReputationRewardTables = new List<TReputationRewardTable> ();

    /// <summary>
    /// Holds TBracketCostTable entries under the key "TSpeedUpCostTables"; extraction places them
    /// in TemplateBracketCosts.
    /// </summary>
    [JsonProperty("TSpeedUpCostTables")] public List<TBracketCostTable> TSpeedUpCostTables = new List<TBracketCostTable> ();

    [JsonProperty("TItemCategories")] public List<TItemCategory> TItemCategories = new List<TItemCategory> ();

    /// <summary>
    /// Unlike the keyed kinds, daily rewards also stay a plain list in the static store
    /// (TemplateDailyRewards). Duplicates are kept rather than replaced.
    /// </summary>
    [JsonProperty("TDailyRewards")] public List<TDailyRewards> TTDailyRewards = new List<TDailyRewards> ();

    /// <summary>
    /// From here on, JSON keys such as "TDialogue", "TBaseTask" and "TTutorial" are singular while
    /// the field names are plural. Existing files use the key strings.
    /// </summary>
    [JsonProperty("TDialogue")] public List<TDialogueConfig> TDialogues = new List<TDialogueConfig>();

    [JsonProperty("TVideo")] public TVideoConfig TVideoConfig = new TVideoConfig();

    /// <summary>
    /// Holds all nine task subclasses under their base TBaseTask. When reading, each subclass is
    /// restored from the $type name that the settings from GetJsonSettings allow.
    /// </summary>
    [JsonProperty("TBaseTask")] public List<TBaseTask> TBaseTasks = new List<TBaseTask>();

    [JsonProperty("TMilestone")] public List<TMilestone> TMilestones = new List<TMilestone>();

    /// <summary>
    /// The IAP, normal and special-offer transaction classes share this list, and after extraction
    /// they share TemplateTransactions.
    /// </summary>
    [JsonProperty("TTransaction")] public List<TTransaction> TTransactions = new List<TTransaction>();

    [JsonProperty("TGrid")] public List<TGrid> TGrids = new List<TGrid>();

    [JsonProperty("TTutorial")] public List<TTutorial> TTutorials = new List<TTutorial>();

    /// <summary>
    /// Holds every tutorial step subclass. AddTemplate has no explicit case for them; it files each
    /// one into TemplateTutorialSteps through the TemplatesInfo row that matches its exact class.
    /// </summary>
    [JsonProperty("TTutorialStep")] public List<TTutorialStep> TTutorialSteps = new List<TTutorialStep>();

    [JsonProperty("TNotification")] public List<TNotification> TNotifications = new List<TNotification>();

    /// <summary>
    /// A single object, not a list. ExtractAllTemplates copies it straight into the static
    /// TemplateLocalNotifConfig.
    /// </summary>
    [JsonProperty("TLocalNotification")] public TLocalNotifConfig TLocalNotifConfig = new TLocalNotifConfig();

    /// <summary>
    /// Holds both TLocalNotifSimple and TLocalNotifLaunchReminder entries, which TemplatesInfo
    /// sends to the same TemplateBaseLocalNotifs dictionary.
    /// </summary>
    [JsonProperty("TBaseLocalNotif")] public List<TBaseLocalNotif> TBaseLocalNotifs = new List<TBaseLocalNotif>();

    [JsonProperty("TMerchant")] public List<TMerchant> TMerchants = new List<TMerchant>();

    [JsonProperty("TTaskDetail")] public List<TTaskDetail> TTaskDetails = new List<TTaskDetail>();

    [JsonProperty("TBundle")] public List<TBundle> TBundles = new List<TBundle>();

    [JsonProperty("TBattery")] public List<TBattery> TBatteries = new List<TBattery>();

    /// <summary>
    /// No getter in this class reads the TemplateRiskRewardTables dictionary that these entries go
    /// into. Other code reaches them through that public dictionary or through GetTemplate.
    /// </summary>
    [JsonProperty("TRiskRewardTable")] public List<TRiskRewardTable> TRiskRewardTables = new List<TRiskRewardTable>();

    [JsonProperty("TLootBoxHack")] public List<TLootBoxHack> TLootBoxHacks = new List<TLootBoxHack>();

    #endregion

    /// <summary>
    /// The field initializers give every list and config a fresh empty object, so a default
    /// instance serializes with empty collections rather than nulls.
    /// </summary>
    public TemplateConfig()
    {
    }

    /// <summary>
    /// Extract All Templates from config file
    /// </summary>
    public void ExtractAllTemplates()
    {
		// Singleton configs are copied by reference into the static fields first, so static
		// accessors return this instance's objects and later edits show through both. Nothing is
		// cleared beforehand: entries already in the static dictionaries stay, and a template
		// whose id is already present is replaced by the one from this instance.
		TemplateGlobalConfig = TGlobalConfig;
		TemplateVersionsConfig = TVersionConfig;
		TemplateAgencyConfig = TAgencyConfig;
        TemplateFactoryConfig = TFactoryConfig;
		TemplateSpacemapConfig = TSpacemapConfig;
		TemplateHangarConfig = THangarConfig;
        TemplateVideoConfig = TVideoConfig;
        TemplateLocalNotifConfig = TLocalNotifConfig;

        // Each loop passes entries to AddTemplate, which routes them by the entry's own
        // TemplateId.Type, not by the list they came from. An entry whose class does not fit its
        // type makes an explicit case's cast throw InvalidCastException, and extraction stops
        // partway.
        foreach (TSkillRollTable template in TSkillRollTables)
        {
			AddTemplate (template);
		}

        foreach (TAgentTier template in TAgentTiers)
        {
			AddTemplate (template);
		}

		foreach (TZone template in TZones)
        {
			AddTemplate (template);
		}

		foreach (TSubZone template in TSubZones)
        {
			AddTemplate (template);
		}

        foreach (TMission template in TMissions)
        {
			AddTemplate (template);
		}

        // AddTemplate has no TStoryMission case. Story missions reach TemplateStoryMissions
        // through the StoryMission row of TemplatesInfo.
        foreach (TStoryMission template in TStoryMissions)
        {
			AddTemplate (template);
		}

        foreach (TSituation template in TSituations)
        {
			AddTemplate (template);
		}

        foreach (TChoice template in TChoices)
        {
			AddTemplate (template);
		}

        foreach (TConsequence template in TConsequences)
        {
			AddTemplate (template);
		}

        // Items of every kind come from this one list. AddTemplate switches on each item's own
        // type, but all of them end up in TemplateItems.
        foreach (TItem template in TItems)
        {
			AddTemplate (template);
		}

        foreach (TRecipe template in TRecipes)
        {
			AddTemplate (template);
		}

        // Timed actions, productions and grid productions share TemplateTimedActions, so a
        // production and a timed action with the same id overwrite each other.
        foreach (TTimedAction template in TTimedActions)
        {
			AddTemplate (template);
		}

        foreach (TRace template in TRaces)
        {
			AddTemplate (template);
		}

        foreach (TRandomString template in TRandomStrings)
        {
			AddTemplate (template);
		}

        foreach (TLoot template in TLoots)
        {
			AddTemplate (template);
		}

        foreach (TReputationRewardTable template in TReputationRewardTables)
        {
            AddTemplate(template);
        }

        foreach (TBracketCostTable template in TSpeedUpCostTables)
        {
            AddTemplate(template);
        }

        // Each category is stored twice, by string id and by its EItemCategory. If two categories
        // have the same enum value, only the later one can be reached through GetItemCategory.
        foreach (TItemCategory template in TItemCategories)
        {
            AddTemplate(template);
        }

        // Daily rewards are appended to a list, not keyed. Extracting the same data twice doubles
        // them: three rewards become six.
        foreach (TDailyRewards template in TTDailyRewards)
        {
            AddTemplate(template);
        }

        foreach (TDialogueConfig template in TDialogues)
        {
            AddTemplate(template);
        }

        foreach(TBaseTask template in TBaseTasks)
        {
            AddTemplate(template);
        }

        foreach(TMilestone template in TMilestones)
        {
            AddTemplate(template);
        }

        foreach (TTransaction template in TTransactions)
        {
        	AddTemplate (template);
        }

        foreach (TGrid template in TGrids)
        {
            AddTemplate (template);
        }

        // Tutorials, tutorial steps, local notifications, merchants, task details, bundles,
        // batteries, risk tables and loot box hacks all go to AddTemplate's default branch. They
        // are stored only if TemplatesInfo has a row for their exact class.
        foreach (TTutorial template in TTutorials)
        {
            AddTemplate (template);
		}

        foreach (TTutorialStep template in TTutorialSteps)
        {
			AddTemplate (template);
		}

        foreach (TNotification template in TNotifications)
        {
			AddTemplate (template);
		}

        // Both local notification kinds end up in TemplateBaseLocalNotifs through their
        // TemplatesInfo rows.
        foreach(TBaseLocalNotif template in TBaseLocalNotifs)
        {
            AddTemplate(template);
        }

        foreach(TMerchant template in TMerchants)
        {
            AddTemplate(template);
        }

        foreach (TTaskDetail template in TTaskDetails)
        {
            AddTemplate(template);
        }

        foreach (TBundle template in TBundles)
        {
            AddTemplate(template);
        }

        foreach (TBattery template in TBatteries)
        {
            AddTemplate(template);
        }

        foreach (TRiskRewardTable template in TRiskRewardTables)
        {
            AddTemplate(template);
        }

        foreach (TLootBoxHack template in TLootBoxHacks)
        {
            AddTemplate(template);
        }
    }

    /// <summary>
    /// Replaces the static global config with the given one, or keeps the current one when null is
    /// passed. The instance field TGlobalConfig is left untouched, so saving this instance
    /// afterwards would not include the override.
    /// </summary>
    public void MergeTemplates(TGlobalConfig overridingGlobalConfig)
    {
        TemplateGlobalConfig = overridingGlobalConfig ?? TemplateGlobalConfig;
    }

    /// <summary>
    /// Same null-keeping replacement for the versions config; passing null changes nothing.
    /// </summary>
    public void MergeTemplates(TVersionsConfig overridingVersionsConfig)
    {
        TemplateVersionsConfig = overridingVersionsConfig ?? TemplateVersionsConfig;    
    }

    /// <summary>
    /// Layers an overriding config over the static store that ExtractAllTemplates already filled.
    /// Each singleton config is replaced only when the override supplies one. Every listed template
    /// goes through AddTemplate, so an entry with an existing id replaces the stored one and a new
    /// id is added. Templates missing from the override stay. The loops expect every list on the
    /// override to be non-null.
    /// </summary>
    public void MergeTemplates(SpilTemplateConfig overridingConfig)
    {
        // The null-coalescing keeps the current object when the override leaves a config out. For
        // example, an override that sets only THangarConfig changes just the hangar.
        TemplateAgencyConfig = overridingConfig.TAgencyConfig ?? TemplateAgencyConfig;
        TemplateFactoryConfig = overridingConfig.TFactoryConfig ?? TemplateFactoryConfig;
        TemplateSpacemapConfig = overridingConfig.TSpacemapConfig ?? TemplateSpacemapConfig;
        TemplateHangarConfig = overridingConfig.THangarConfig ?? TemplateHangarConfig;
        TemplateVideoConfig = overridingConfig.TVideoConfig ?? TemplateVideoConfig;
        TemplateLocalNotifConfig = overridingConfig.TLocalNotifConfig ?? TemplateLocalNotifConfig;

        // AddTemplate keys by id alone, so an override entry can replace a loaded template or add
        // a new one, but it can never delete a loaded template.
        foreach (TSkillRollTable template in overridingConfig.TSkillRollTables)
        {
            AddTemplate (template);
        }

        foreach (TAgentTier template in overridingConfig.TAgentTiers)
        {
            AddTemplate (template);
        }

        foreach (TZone template in overridingConfig.TZones)
        {
            AddTemplate (template);
        }

        foreach (TSubZone template in overridingConfig.TSubZones)
        {
            AddTemplate (template);
        }

        foreach (TMission template in overridingConfig.TMissions)
        {
            AddTemplate (template);
        }

        foreach (TStoryMission template in overridingConfig.TStoryMissions)
        {
            AddTemplate (template);
        }

        foreach (TSituation template in overridingConfig.TSituations)
        {
            AddTemplate (template);
        }

        foreach (TChoice template in overridingConfig.TChoices)
        {
            AddTemplate (template);
        }

        foreach (TConsequence template in overridingConfig.TConsequences)
        {
            AddTemplate (template);
        }

        foreach (TItem template in overridingConfig.TItems)
        {
            // Override items go into TemplateItems with the rest. An override item therefore
            // replaces a loaded item of any kind that has the same id.
            AddTemplate (template);
        }

        foreach (TRecipe template in overridingConfig.TRecipes)
        {
            AddTemplate (template);
        }

        foreach (TTimedAction template in overridingConfig.TTimedActions)
        {
            AddTemplate (template);
        }

        foreach (TRace template in overridingConfig.TRaces)
        {
            AddTemplate (template);
        }

        foreach (TRandomString template in overridingConfig.TRandomStrings)
        {
            AddTemplate (template);
        }

        foreach (TLoot template in overridingConfig.TLoots)
        {
            AddTemplate (template);
        }

        foreach (TReputationRewardTable template in overridingConfig.TReputationRewardTables)
        {
            AddTemplate(template);
        }

        foreach (TBracketCostTable template in overridingConfig.TSpeedUpCostTables)
        {
            AddTemplate(template);
        }

        foreach (TItemCategory template in overridingConfig.TItemCategories)
        {
            AddTemplate(template);
        }

        // Daily rewards are a plain list with no id key, so merging them entry by entry would
        // append. A non-empty override clears the list first and replaces the whole set; an empty
        // override keeps the existing rewards. Example: seven loaded rewards and an override with
        // five leave five.
        if(overridingConfig.TTDailyRewards != null && overridingConfig.TTDailyRewards.Count > 0)
        {
            TemplateDailyRewards.Clear();
        }

        foreach (TDailyRewards template in overridingConfig.TTDailyRewards)
        {
            AddTemplate(template);
        }

        foreach (TDialogueConfig template in overridingConfig.TDialogues)
        {
            AddTemplate(template);
        }

        foreach(TBaseTask template in overridingConfig.TBaseTasks)
        {
            AddTemplate(template);
        }

        foreach (TMilestone template in overridingConfig.TMilestones)
        {
            AddTemplate (template);
        }

        foreach (TTransaction template in overridingConfig.TTransactions)
        {
            AddTemplate (template);
        }

        foreach (TGrid template in overridingConfig.TGrids)
        {
            AddTemplate (template);
        }

        foreach (TTutorial template in overridingConfig.TTutorials)
        {
            AddTemplate (template);
        }

        foreach (TTutorialStep template in overridingConfig.TTutorialSteps)
        {
            AddTemplate (template);
        }

        foreach (TNotification template in overridingConfig.TNotifications)
        {
            AddTemplate (template);
        }

        foreach(TBaseLocalNotif template in overridingConfig.TBaseLocalNotifs)
        {
            AddTemplate(template);
        }

        foreach(TMerchant template in overridingConfig.TMerchants)
        {
            AddTemplate(template);
        }

        foreach(TTaskDetail template in overridingConfig.TTaskDetails)
        {
            AddTemplate(template);
        }

        foreach(TBundle template in overridingConfig.TBundles)
        {
            AddTemplate(template);
        }
        foreach(TLootBoxHack template in overridingConfig.TLootBoxHacks)
        {
            AddTemplate(template);
        }

        // Logged only after every group has been merged. If this line is missing from the log, one
        // of the loops threw first.
        Debug.Log("<<<< SpilOnlineConfig :: Merged templates >>>>");
    }


    #region Config
    /// <summary>
    /// Accessor to GlobalConfig Template
    /// </summary>
    /// <returns></returns>
    public static TGlobalConfig GlobalConfig()
    {
        // Returns the static object, not a copy, so changes a caller makes affect every later
        // reader. Before any extraction, this is the empty TGlobalConfig created by the field
        // initializer.
        return TemplateGlobalConfig;
    }

    /// <summary>
    /// Accessor to VersionsConfig Template
    /// </summary>
    /// <returns></returns>
    public static TVersionsConfig VersionsConfig()
    {
        // Same shared-object rule as GlobalConfig, for the versions config.
        return TemplateVersionsConfig;
    }
    #endregion

    #region Agency

    /// <summary>
    /// The properties from here on read the static singletons, which ExtractAllTemplates,
    /// MergeTemplates and AddTemplate replace. A caller that keeps a returned object still holds
    /// the old one after a merge.
    /// </summary>
    public static TAgency AgencyConfig
    {
        get { return TemplateAgencyConfig; }
    }

    #endregion

    #region Hangar

    public static THangar HangarConfig
    {
        get { return TemplateHangarConfig; }
    }

    #endregion

    #region Factory

    public static TFactory FactoryConfig
    {
        get { return TemplateFactoryConfig; }
    }

    #endregion

    #region Spacemap

    public static TSpacemap SpacemapConfig
    {
        get { return TemplateSpacemapConfig; }
    }

    #endregion

    #region Video

    public static TVideoConfig VideoConfig
    {
        get { return TemplateVideoConfig; }
    }

    #endregion

    /// <summary>
    /// Replaced by ExtractAllTemplates, by a non-null override in MergeTemplates, or by AddTemplate
    /// with a LocalNotifConfig template.
    /// </summary>
    public static TLocalNotifConfig LocalNotifConfig
    {
        get
        {
            return TemplateLocalNotifConfig;
        }
    }
    #region Currency

    /// <summary>
    /// Accessor to Soft TCurrency Template
    /// </summary>
    /// <returns></returns>
    public static TCurrency GetSoftCurrency()
    {
        // Resolves the id stored on the global config through GetItem. If no item has that id,
        // GetItem falls back to a plain TItem, and the as-cast turns that into null, so this
        // returns null rather than an empty currency. It also returns null when the id belongs to
        // an item that is not a currency.
        return GetItem(GlobalConfig().SoftCurrency.Id) as TCurrency;
    }

    /// <summary>
    /// Accessor to Hard TCurrency Template
    /// </summary>
    /// <returns></returns>
    public static TCurrency GetHardCurrency()
    {
        // Same lookup and null outcomes as GetSoftCurrency, using the hard currency id.
        return GetItem(GlobalConfig().HardCurrency.Id) as TCurrency;
    }

    /// <summary>
    /// Accessor to Card TCurrency Template
    /// </summary>
    /// <returns></returns>
    public static TCurrency GetCardCurrency()
    {
        // Same lookup and null outcomes as GetSoftCurrency, using the card currency id.
        return GetItem(GlobalConfig().CardCurrency.Id) as TCurrency;
    }

    /// <summary>
    /// Accessor to TCurrency Template
    /// </summary>
    /// <returns></returns>
    public static TCurrency GetCurrency(string aId)
    {   
        // Unlike GetSoftCurrency, a missing id here yields an empty TCurrency and a warning. An id
        // that exists for another item kind still yields null from the as-cast. A null id makes
        // ContainsKey throw ArgumentNullException, as it does in every id lookup below.
        if (TemplateItems.ContainsKey(aId))
        {
           return TemplateItems[aId] as TCurrency;
        }
        else
        {
            Debug.LogWarning("Unable to find TCurrency[" + aId + "]");
        }

        return new TCurrency();
    }
    #endregion

    #region Skill

    /// <summary>
    /// Accessor to SkillRollTable Template
    /// </summary>
    /// <returns></returns>
    public static TSkillRollTable GetSkillRollTable(string aId)
    {   
        // Lookups of this shape test ContainsKey, then index. On a miss they log a warning and
        // return a new empty object instead of null. The empty object is not added to the
        // dictionary, so each miss allocates and logs again.
        if (TemplateSkillRollTables.ContainsKey(aId))
        {
            return TemplateSkillRollTables[aId];
        }
        else
        {
            Debug.LogWarning("Unable to find TSkillRollTable[" + aId + "]");
        }

        return new TSkillRollTable();
    }
    #endregion

    #region AgentTier

    /// <summary>
    /// Accessor to AgentTiers Template
    /// </summary>
    /// <returns></returns>
    public static TAgentTier GetAgentTier(ERarity aAgentTier)
    {
        // A linear scan by rarity, not by id. If several tiers share a rarity, the one the
        // dictionary enumerates first wins. A miss returns an empty tier without logging.
        foreach (KeyValuePair<string, TAgentTier> agentTier in TemplateAgentTiers)
        {
            if (agentTier.Value.Rarity == aAgentTier)
            {
                return agentTier.Value;
            }
        }
        return new TAgentTier();
    }

    /// <summary>
    /// Accessor to AgentTiers Template
    /// </summary>
    /// <returns>true if agentTier exists </returns>
    public static bool GetAgentTier(string aId, out TAgentTier aAgentTier)
    {
        // Try-style lookup: the bool tells a real tier from the empty fallback. The fallback is
        // still assigned, so callers can use the out value either way.
        if (TemplateAgentTiers.ContainsKey(aId))
        {
            aAgentTier = TemplateAgentTiers[aId];
            return true;
        }
        else
        {
            aAgentTier = new TAgentTier();
        }

        return false;
    }
    #endregion

    #region RandomString

    /// <summary>
    /// Accessor to RandomString Template
    /// </summary>
    /// <returns></returns>
    public static TRandomString GetRandomString(string aId)
    {
        if (TemplateRandomStrings.ContainsKey(aId))
        {
            return TemplateRandomStrings[aId];
        }
        else
        {
            Debug.LogWarning("Unable to find TRandomString[" + aId + "]");
        }

        return new TRandomString();
    }
    #endregion

    #region Zone

    /// <summary>
    /// Accessor to Zone Templates
    /// </summary>
    /// <returns></returns>
    public static TZone GetZone(string aId)
    {   
        // The only single-template getter here that returns null on a miss and logs nothing, so
        // callers must check the result.
        if (TemplateZones.ContainsKey(aId))
        {
            return TemplateZones[aId];
        }
        return null;
    }

    /// <summary>
    /// Collects each zone's TemplateId in dictionary enumeration order. CreateNewTemplate passes
    /// this list to the TMission constructor, so zones must be loaded before a new mission is
    /// created, or it sees none.
    /// </summary>
    public static List<TemplateId> GetAllZones()
    {
        List<TemplateId> result = new List<TemplateId>();
        foreach (KeyValuePair<string, TZone> zone in TemplateZones)
        {
            result.Add(zone.Value.TemplateId);
        }
        return result;
    }
    #endregion

    #region SubZone

    /// <summary>
    /// Accessor to Zone Element Template
    /// </summary>
    /// <returns></returns>
    public static TSubZone GetSubZone(string aId)
    {   
        // Unlike GetZone, a sub zone miss logs a warning and returns an empty TSubZone.
        if (TemplateSubZones.ContainsKey(aId))
        {
            return TemplateSubZones[aId];
        }
        else
        {
            Debug.LogWarning("Unable to find TSubZone[" + aId + "]");
        }

        return new TSubZone();
    }

    #endregion

    #region Mission
    /// <summary>
    /// Builds a new list on each call, so callers may change the list without touching the store.
    /// The TMission objects inside are the shared ones.
    /// </summary>
    public static List<TMission> GetAllMissions()
    {
        List<TMission> result = new List<TMission>();
        foreach (KeyValuePair<string, TMission> template in TemplateMissions)
        {
            result.Add(template.Value);
        }
        return result;
    }

    /// <summary>
    /// Reads TemplateStoryMissions, which AddTemplate fills only through the TemplatesInfo default
    /// path.
    /// </summary>
    public static List<TStoryMission> GetAllStoryMissions()
    {
        List<TStoryMission> result = new List<TStoryMission>();
        foreach (KeyValuePair<string, TStoryMission> template in TemplateStoryMissions)
        {
            result.Add(template.Value);
        }
        return result;
    }

    /// <summary>
    /// Together with GetAllMissionsOnlyEpic, this splits GetAllMissions by the Epic flag: every
    /// mission lands in exactly one of the two results.
    /// </summary>
    public static List<TMission> GetAllMissionsWithoutEpic()
    {
        List<TMission> result = new List<TMission>();
        foreach (KeyValuePair<string, TMission> template in TemplateMissions)
        {
            if (!template.Value.Epic)
            {
                result.Add(template.Value);
            }
        }
        return result;
    }

    public static List<TMission> GetAllMissionsOnlyEpic()
    {
        List<TMission> result = new List<TMission>();
        foreach (KeyValuePair<string, TMission> template in TemplateMissions)
        {
            if (template.Value.Epic)
            {
                result.Add(template.Value);
            }
        }
        return result;
    }

    public static List<TTransaction> GetAllTransactions()
    {
        List<TTransaction> result = new List<TTransaction>();
        foreach (KeyValuePair<string, TTransaction> template in TemplateTransactions)
        {
            result.Add(template.Value);
        }
        return result;
    }

    /// <summary>
    /// TemplateTutorials is filled only through TemplatesInfo, so this list stays empty until
    /// tutorial templates are extracted or added.
    /// </summary>
    public static List<TTutorial> GetAllTutorials()
    {
        List<TTutorial> result = new List<TTutorial>();
        foreach (KeyValuePair<string, TTutorial> template in TemplateTutorials)
        {
            result.Add(template.Value);
        }
        return result;
    }

    /// <summary>
    /// Accessor to Mission Template
    /// </summary>
    /// <returns></returns>
    public static TMission GetMission(string aId)
    {   
        // A miss returns a TMission built with the parameterless constructor. CreateNewTemplate,
        // by contrast, passes all zone ids.
        if (TemplateMissions.ContainsKey(aId))
        {
            return TemplateMissions[aId];
        }
        else
        {
            Debug.LogWarning("Unable to find TMission[" + aId + "]");
        }

        return new TMission();
    }

    /// <summary>
    /// Accessor to StoryMission Template
    /// </summary>
    /// <returns></returns>
    public static TStoryMission GetStoryMission(string aId)
    {
        if (TemplateStoryMissions.ContainsKey(aId))
        {
            return TemplateStoryMissions[aId];
        }
        else
        {
            Debug.LogWarning("Unable to find TStoryMission[" + aId + "]");
        }

        return new TStoryMission();
    }
    #endregion

    #region Situation

    /// <summary>
    /// Accessor to Situation Template
    /// </summary>
    /// <returns></returns>
    public static TSituation GetSituation(string aId)
    {   
        // Situations, choices and consequences each have their own dictionary, so one id may name
        // a situation and a choice at once without conflict.
        if (TemplateSituations.ContainsKey(aId))
        {
            return TemplateSituations[aId];
        }
        else
        {
            Debug.LogWarning("Unable to find TSituation[" + aId + "]");
        }

        return new TSituation();
    }
    #endregion

    #region Choice

    /// <summary>
    /// Accessor to Choice Template
    /// </summary>
    /// <returns></returns>
    public static TChoice GetChoice(string aId)
    {   
        if (TemplateChoices.ContainsKey(aId))
        {
            return TemplateChoices[aId];
        }
        else
        {
            Debug.LogWarning("Unable to find TChoice[" + aId + "]");
        }

        return new TChoice();
    }
    #endregion

    #region Consequence

    /// <summary>
    /// Accessor to Consequence Template
    /// </summary>
    /// <returns></returns>
    public static TConsequence GetConsequence(string aId)
    {   
        if (TemplateConsequences.ContainsKey(aId))
        {
            return TemplateConsequences[aId];
        }
        else
        {
            Debug.LogWarning("Unable to find TConsequence[" + aId + "]");
        }

        return new TConsequence();
    }
    #endregion


    #region Characteristic

    /// <summary>
    /// Accessor to TItem Template
    /// </summary>
    /// <returns></returns>
    public static TItem GetItem(string aId)
    {   
        // TemplateItems holds every item-like kind, so this returns whichever subclass was stored.
        // A miss returns a plain TItem, which is why GetSoftCurrency and its siblings end up with
        // null after their as-cast.
        if (TemplateItems.ContainsKey(aId))
        {
            return TemplateItems[aId];
        }
        else
        {
            Debug.LogWarning("Unable to find TItem[" + aId + "]");
        }

        return new TItem();
    }

    /// <summary>
    /// Lets callers test for an id without triggering GetItem's warning or its fallback allocation.
    /// </summary>
    public static bool ItemExist(string aId)
    {   
        return TemplateItems.ContainsKey(aId);
    }

    /// <summary>
    /// Accessor to TAgentRandom Template
    /// </summary>
    /// <returns></returns>
    public static TAgentRandom GetAgentRandom(string aId)
    {   
        // The typed getters over TemplateItems share one pattern. A missing id gives an empty
        // object of the requested type, but an id stored under another item kind gives null from
        // the as-cast. Example: passing a skill's id to GetAgentRandom returns null.
        if (TemplateItems.ContainsKey(aId))
        {
            return TemplateItems[aId] as TAgentRandom;
        }
        else
        {
            Debug.LogWarning("Unable to find TAgentRandom[" + aId + "]");
        }

        return new TAgentRandom();
    }
    #endregion

    #region Agent

    /// <summary>
    /// Accessor to TAgent Template
    /// </summary>
    /// <returns></returns>
    public static TAgent GetAgent(string aId)
    {   
        if (TemplateItems.ContainsKey(aId))
        {
            return TemplateItems[aId] as TAgent;
        }
        else
        {
            Debug.LogWarning("Unable to find TAgent[ " + aId + " ]");
        }

        return new TAgent();
    }

    #endregion

    #region Probe

    /// <summary>
    /// Accessor to TShuttle Template
    /// </summary>
    /// <returns></returns>
    public static TShuttle GetShuttle(string aId)
    {   
        // AddTemplate has no Shuttle case, so shuttles reach TemplateItems only through the
        // Shuttle row of TemplatesInfo.
        if (TemplateItems.ContainsKey(aId))
        {
            return TemplateItems[aId] as TShuttle;
        }
        else
        {
            Debug.LogWarning("Unable to find TShuttle[" + aId + "]");
        }

        return new TShuttle();
    }

    /// <summary>
    /// Accessor to TProbe Template
    /// </summary>
    /// <returns></returns>
    public static TProbe GetProbe(string aId)
    {   
        if (TemplateItems.ContainsKey(aId))
        {
            return TemplateItems[aId] as TProbe;
        }
        else
        {
            Debug.LogWarning("Unable to find TProbe[" + aId + "]");
        }

        return new TProbe();
    }
    #endregion

    #region Skill

    /// <summary>
    /// Accessor to Skill Template
    /// </summary>
    /// <returns></returns>
    public static TSkill GetSkill(string aId)
    {   
        if (TemplateItems.ContainsKey(aId))
        {
            return TemplateItems[aId] as TSkill;
        }
        else
        {
            Debug.LogWarning("Unable to find TSkill[" + aId + "]");
        }

        return new TSkill();
    }

    /// <summary>
    /// Accessor to Skill Template list by Rarity
    /// </summary>
    /// <param name="aRarity"></param>
    /// <returns></returns>
    public static List<TSkill> GetSkillByRarity(ERarity aRarity)
    {
        // Scans every item, not only skills, so the cost grows with the whole item store. The
        // is-check skips other kinds before the cast, so the cast cannot fail.
        List<TSkill> allSkills = new List<TSkill>();
        foreach (KeyValuePair<string, TItem> item in TemplateItems)
        {
            if (item.Value is TSkill)
            {
                TSkill skill = (TSkill)item.Value;
                if (skill.Rarity == aRarity)
                {
                    allSkills.Add(skill);
                }
            }
        }

        return allSkills;
    }

    public static List<TSkill> GetAllSkill()
    {
        // Same full scan without the rarity filter. Returns an empty list, never null, when no
        // skills are loaded.
        List<TSkill> allSkills = new List<TSkill>();
        foreach (KeyValuePair<string, TItem> item in TemplateItems)
        {
            if (item.Value is TSkill)
            {
                allSkills.Add(item.Value as TSkill);
            }
        }

        return allSkills;
    }
    #endregion

    #region Stackable

    /// <summary>
    /// Accessor to TStackable Template
    /// </summary>
    /// <returns></returns>
    public static TStackable GetStackable(string aId)
    {   
        if (TemplateItems.ContainsKey(aId))
        {
            return TemplateItems[aId] as TStackable;
        }
        else
        {
            Debug.LogWarning("Unable to find TStackable[" + aId + "]");
        }

        return new TStackable();
    }
    #endregion

    #region Energy

    /// <summary>
    /// Accessor to All TEnergy Templates
    /// </summary>
    /// <returns></returns>
    public static List<TEnergy> GetAllEnergies()
    {
        // The is-test matches TEnergy and any class derived from it.
        List<TEnergy> result = new List<TEnergy>();
        foreach(KeyValuePair<string, TItem> item in TemplateItems)
        {
            if(item.Value is TEnergy)
            {
                result.Add(item.Value as TEnergy);
            }
        }

        return result;
    }

    /// <summary>
    /// Accessor to TEnergy Template
    /// </summary>
    /// <returns></returns>
    public static TEnergy GetEnergy(string aId)
    {
        // The as-cast yields null when the id belongs to another item kind. A TRaceEnergy stored
        // under the id is returned only if its class derives from TEnergy.
        if (TemplateItems.ContainsKey(aId))
        {
            return TemplateItems[aId] as TEnergy;
        }
        else
        {
            Debug.LogWarning("Unable to find TEnergy[" + aId + "]");
        }

        return new TEnergy();
    }

    /// <summary>
    /// Accessor to TRaceEnergy Template
    /// </summary>
    /// <returns></returns>
    public static TRaceEnergy GetRaceEnergy(string aId)
    {
        if (TemplateItems.ContainsKey(aId))
        {
            return TemplateItems[aId] as TRaceEnergy;
        }
        else
        {
            Debug.LogWarning("Unable to find TRaceEnergy[" + aId + "]");
        }

        return new TRaceEnergy();
    }

    #endregion

    #region Recipe

    /// <summary>
    /// Accessor to Recipe Template
    /// </summary>
    /// <returns></returns>
    public static TRecipe GetRecipe(string aId)
    {   
        if (TemplateRecipes.ContainsKey(aId))
        {
            return TemplateRecipes[aId];
        }
        else
        {
            Debug.LogWarning("Unable to find TRecipe[" + aId + "]");
        }

        return new TRecipe();
    }
    #endregion

    #region AgentTierReward

    /// <summary>
    /// Accessor to TAgentTierReward Template
    /// </summary>
    /// <returns></returns>
    public static TAgentTierReward GetAgentTierReward(string aId)
    {   
        // AddTemplate has no explicit case for AgentTierReward; these entries reach TemplateItems
        // through TemplatesInfo.
        if (TemplateItems.ContainsKey(aId))
        {
            return TemplateItems[aId] as TAgentTierReward;
        }
        else
        {
            Debug.LogWarning("Unable to find TAgentTierReward[" + aId + "]");
        }

        return new TAgentTierReward();
    }
    #endregion

    #region TimedAction

    /// <summary>
    /// Accessor to TimedAction Template
    /// </summary>
    /// <returns></returns>
    public static TTimedAction GetTimedAction(string aId)
    {   
        // TemplateTimedActions also holds productions and grid productions, so this may return one
        // of those subclasses.
        if (TemplateTimedActions.ContainsKey(aId))
        {
            return TemplateTimedActions[aId];
        }
        else
        {
            Debug.LogWarning("Unable to find TTimedAction[" + aId + "]");
        }

        return new TTimedAction();
    }
    #endregion

    #region Production

    /// <summary>
    /// Accessor to Production Template
    /// </summary>
    /// <returns></returns>
    public static TProduction GetProduction(string aId)
    {   
        // Reads the shared timed action dictionary. A plain TTimedAction under the id gives null
        // from the as-cast, as does any stored class that does not derive from TProduction.
        if (TemplateTimedActions.ContainsKey(aId))
        {
            return TemplateTimedActions[aId] as TProduction;
        }
        else
        {
            Debug.LogWarning("Unable to find TProduction[" + aId + "]");
        }

        return new TProduction();
    }

    #endregion

    #region Grid Production

    /// <summary>
    /// Accessor to Grid Production Template
    /// </summary>
    /// <returns></returns>
    public static TGridProduction GetGridProduction(string aId)
    {   
        if (TemplateTimedActions.ContainsKey(aId))
        {
            return TemplateTimedActions[aId] as TGridProduction;
        }
        else
        {
            Debug.LogWarning("Unable to find TGridProduction[" + aId + "]");
        }

        return new TGridProduction();
    }

    #endregion

    #region Race
    /// <summary>
    /// Accessor to Race Template
    /// </summary>
    /// <returns></returns>
    public static TRace GetRace(string aId)
    {   
        if (TemplateRaces.ContainsKey(aId))
        {
            return TemplateRaces[aId];
        }
        else
        {
            Debug.LogWarning("Unable to find TRace[" + aId + "]");
        }

        return new TRace();
    }
    #endregion

    #region Loot
    /// <summary>
    /// Accessor to Loot Template
    /// </summary>
    /// <returns></returns>
    public static TLoot GetLoot(string aId)
    {   
        // A keyed lookup. GetLootForPowerLevel below filters the same dictionary by range instead.
        if (TemplateLoots.ContainsKey(aId))
        {
            return TemplateLoots[aId];
        }
        else
        {
            Debug.LogWarning("Unable to find TLoot[" + aId + "]");
        }

        return new TLoot();
    }

    /// <summary>
    /// Accessor to Loot Template
    /// </summary>
    /// <returns></returns>
    public static List<TLoot> GetLootForPowerLevel(int aPowerLevel)
    {   
        List<TLoot> loots = new List<TLoot>();
        foreach (KeyValuePair<string, TLoot> pair in TemplateLoots)
        {
            // Both bounds are inclusive. A loot with PowerLevel Min 3 and Max 5 is returned for
            // levels 3, 4 and 5, but not for 6. A loot whose Min is greater than its Max never
            // matches.
            if (aPowerLevel >= pair.Value.PowerLevel.Min && aPowerLevel <= pair.Value.PowerLevel.Max)
            {
                loots.Add(pair.Value);
            }
        }
        // An empty result is logged but still returned as an empty list, never null.
        if (loots.Count == 0)
        {
            Debug.LogWarning("Unable to find TLoot for PowerLevel[" + aPowerLevel + "]");
        }

        return loots;
    }
    #endregion

    #region ReputationRewardTable

    /// <summary>
    /// Accessor to ReputationRewardTable Template
    /// </summary>
    /// <returns></returns>
    public static TReputationRewardTable GetReputationRewardTable(string aId)
    {
        if (TemplateReputationRewardTables.ContainsKey(aId))
        {
            return TemplateReputationRewardTables[aId];
        }
        else
        {
            Debug.LogWarning("Unable to find TReputationRewardTable[" + aId + "]");
        }

        return new TReputationRewardTable();
    }
    #endregion

    #region BracketCostTable

    /// <summary>
    /// Accessor to BracketCostTable Template
    /// </summary>
    /// <returns></returns>
    public static TBracketCostTable GetBracketCostTable(string aId)
    {
        // Bracket cost tables are kept in TemplateBracketCosts; the warning names that dictionary
        // rather than the type.
        if (TemplateBracketCosts.ContainsKey(aId))
        {
            return TemplateBracketCosts[aId];
        }
        else
        {
            Debug.LogWarning("Unable to find TemplateBracketCosts[" + aId + "]");
        }

        return new TBracketCostTable();
    }
    #endregion

    #region Lore
    /// <summary>
    /// Accessor to Lore Template
    /// </summary>
    /// <returns></returns>
    public static TLore GetLore(string aId)
    {   
        if (TemplateItems.ContainsKey(aId))
        {
            return TemplateItems[aId] as TLore;
        }
        else
        {
            Debug.LogWarning("Unable to find TLore[" + aId + "]");
        }

        return new TLore();
    }
    #endregion

    #region Reputation
    /// <summary>
    /// Accessor to Reputation Template
    /// </summary>
    /// <returns></returns>
    public static TReputation GetReputation(string aId)
    {   
        if (TemplateItems.ContainsKey(aId))
        {
            return TemplateItems[aId] as TReputation;
        }
        else
        {
            Debug.LogWarning("Unable to find TReputation[" + aId + "]");
        }

        return new TReputation();
    }
    #endregion

    #region ItemCategory
    /// <summary>
    /// Accessor to ItemCategory Template
    /// </summary>
    /// <returns></returns>
    public static TItemCategory GetItemCategory(EItemCategory aItemCategory)
    {
        // Looks up by enum in the second dictionary that AddTemplate fills for each category. The
        // string-keyed TemplateItemCategories is read only by GetTemplate and RemoveTemplate.
        if (TemplateItemCategoriesEnum.ContainsKey(aItemCategory))
        {
            return TemplateItemCategoriesEnum[aItemCategory];
        }
        else
        {
            Debug.LogWarning("Unable to find TItemCategory[" + aItemCategory + "]");
        }

        return new TItemCategory();
    }

    #endregion

    #region Dialogue
    public static TDialogueConfig GetDialogue(string aId)
    {
        if (TemplateDialogues.ContainsKey(aId))
        {
            return TemplateDialogues[aId];
        }
        else
        {
            Debug.LogWarning("Unable to find TDialogueConfig[" + aId + "]");
        }

        return new TDialogueConfig();
    }
    #endregion

    #region Task

    public static TBaseTask GetBaseTask(string aId)
    {
        // TemplateBaseTasks holds all nine task kinds, so the returned object is one of the task
        // subclasses.
        if(TemplateBaseTasks.ContainsKey(aId))
        {
            return TemplateBaseTasks[aId];
        }
        else
        {
            Debug.LogWarning("Unable to find TBaseTask[" + aId + "]");
        }

        return new TBaseTask();
    }
    #endregion

    #region Tutorial

    public static TTutorialStep GetTutorialStep(string aId)
    {
        if (TemplateTutorialSteps.ContainsKey(aId))
        {
            return TemplateTutorialSteps[aId];
        }
        else
        {
            Debug.LogWarning("Unable to find TTutorialStep[" + aId + "]");
        }

        // On a miss the fallback is a TTutorialPlayMovieStep, not a base TTutorialStep. Code that
        // checks the step's class sees a movie step for an unknown id.
        return new TTutorialPlayMovieStep();
    }
    #endregion

    #region Milestone

    public static TMilestone GetMilestone(string aId)
    {
        if(TemplateMilestones.ContainsKey(aId))
        {
            return TemplateMilestones[aId];
        }
        else
        {
            Debug.LogWarning("Unable to find TMilestone[" + aId + "]");
        }

        return new TMilestone();
    }
    #endregion

    #region Tutorial

    public static TTutorial GetTutorial(string aId)
    {
        if (TemplateTutorials.ContainsKey(aId))
        {
            return TemplateTutorials[aId];
        }
        else
        {
            Debug.LogWarning("Unable to find TTutorial[" + aId + "]");
        }

        return new TTutorial();
    }
    #endregion

    #region Transaction

    #region Transaction
    /// <summary>
    /// Accessor to Transaction Template
    /// </summary>
    /// <returns></returns>
    public static TTransaction GetTransaction(string aId)
    {   
        // The stored object is one of the transaction subclasses; the fallback is a base
        // TTransaction.
        if (TemplateTransactions.ContainsKey(aId))
        {
            return TemplateTransactions[aId];
        }
        else
        {
            Debug.LogWarning("Unable to find TTransaction[" + aId + "]");
        }

        return new TTransaction();
    }
    #endregion

    #endregion

    #region Grid

    #region TGrid
    /// <summary>
    /// Accessor to Grid Template
    /// </summary>
    /// <returns></returns>
    public static TGrid GetGrid(string aId)
    {
        if (TemplateGrid.ContainsKey(aId))
        {
            return TemplateGrid[aId];
        }
        else
        {
            Debug.LogWarning("Unable to find TTransaction[" + aId + "]");
        }

        return new TGrid();
    }

    /// <summary>
    /// Copies the grid values into a new list in dictionary enumeration order.
    /// </summary>
    public static List<TGrid> GetAllGrid()
    {
        List<TGrid> result = new List<TGrid>();
        foreach (KeyValuePair<string,TGrid> pair in TemplateGrid)
        {
            result.Add(pair.Value);
        }
        return result;
    }
    #endregion

    #endregion

    #region Notification
    /// <summary>
    /// Accessor to Notification Template
    /// </summary>
    /// <returns></returns>
    public static TNotification GetNotification(string aId)
    {
        if (TemplateNotifications.ContainsKey(aId))
        {
            return TemplateNotifications[aId];
        }
        else
        {
            Debug.LogWarning("Unable to find TNotification[" + aId + "]");
        }

        return new TNotification();
    }
    #endregion

    #region BaseLocalNotif

    /// <summary>
    /// Accessor to BaseLocalNotif Template
    /// </summary>
    /// <returns></returns>
    public static TBaseLocalNotif GetBaseLocalNotif(string aId)
    {
        // Holds both local notification subclasses, so the result may be either one.
        if (TemplateBaseLocalNotifs.ContainsKey(aId))
        {
            return TemplateBaseLocalNotifs[aId];
        }
        else
        {
            Debug.LogWarning("Unable to find TBaseLocalNotif[" + aId + "]");
        }

        return new TBaseLocalNotif();
    }
    #endregion

    #region Merchant

    /// <summary>
    /// Accessor to Merchant Template
    /// </summary>
    /// <returns></returns>
    public static TMerchant GetMerchant(string aId)
    {
        if (TemplateMerchants.ContainsKey(aId))
        {
            return TemplateMerchants[aId];
        }
        else
        {
            Debug.LogWarning("Unable to find TMerchant[" + aId + "]");
        }

        return new TMerchant();
    }
    #endregion

    #region TaskDetail
    public static TTaskDetail GetTaskDetail(string aId)
    {
        // Task details are filed through TemplatesInfo into TemplateTaskDetails, a dictionary
        // separate from TemplateBaseTasks.
        if(TemplateTaskDetails.ContainsKey(aId))
        {
            return TemplateTaskDetails[aId];
        }
        else
        {
            Debug.LogWarning("Unable to find TTaskDetail[" + aId + "]");
        }

        return new TTaskDetail();
    }

	#endregion

    #region Bundle
    public static TBundle GetBundle(string aId)
    {
        if(TemplateBundles.ContainsKey(aId))
        {
            return TemplateBundles[aId];
        }
        else
        {
            Debug.LogWarning("Unable to find TBundle[" + aId + "]");
        }

        return new TBundle();
    }
    #endregion

    #region LootBox
    public static TLootBox GetLootBox(string aId)
    {
        // Loot boxes share TemplateItems with the other item kinds, so an id held by another item
        // kind yields null.
        if(TemplateItems.ContainsKey(aId))
        {
            return TemplateItems[aId] as TLootBox;
        }
        else
        {
            Debug.LogWarning("Unable to find TLootBox[" + aId + "]");
        }

        return new TLootBox();
    }

    public static TBattery GetBattery(string aId)
    {
        // Batteries are filed into their own dictionary through TemplatesInfo, even though this
        // getter sits in the LootBox region.
        if(TemplateBatteries.ContainsKey(aId))
        {
            return TemplateBatteries[aId];
        }
        else
        {
            Debug.LogWarning("Unable to find TBattery[" + aId + "]");
        }

        return new TBattery();
    }

    public static TLootBoxHack GetLootBoxHack(string aId)
    {
        if(TemplateLootBoxHacks.ContainsKey(aId))
        {
            return TemplateLootBoxHacks[aId];
        }
        else
        {
            Debug.LogWarning("Unable to find TLootBoxHack[" + aId + "]");
        }

        return new TLootBoxHack();
    }
    #endregion

 
    
    #region Config Paths

    /// <summary>
    /// Retrieve Template Location from TemplateType
    /// </summary>
    /// <param name="aETemplateType"></param>
    /// <returns></returns>
    public static string GetTemplateLocation(ETemplateType aETemplateType)
    {
        // Explicit cases come first; only types missing here fall through to TemplatesInfo.
        // Example: Shuttle has no case, so the default branch finds its row and returns
        // TEMPLATE_LOCATION_SHUTTLE. A type listed in neither place gets TEMPLATE_LOCATION_CONFIG.
        switch (aETemplateType)
        {            
            // All six singleton configs share the global folder.
            case ETemplateType.GlobalConfig: 
			case ETemplateType.Hangar: 
			case ETemplateType.Factory: 
			case ETemplateType.Agency: 
			case ETemplateType.Spacemap:
			case ETemplateType.VersionsConfig:
                return TEMPLATE_LOCATION_GLOBAL;

            case ETemplateType.SkillRollTable: 
                return TEMPLATE_LOCATION_SKILLROLLTABLE;

            case ETemplateType.AgentTier: 
                return TEMPLATE_LOCATION_AGENTTIER;

            case ETemplateType.Zone: 
                return TEMPLATE_LOCATION_ZONE;

            case ETemplateType.SubZone: 
                return TEMPLATE_LOCATION_SUBZONE;

            case ETemplateType.Mission: 
                return TEMPLATE_LOCATION_MISSION;
            
            case ETemplateType.StoryMission:
                return TEMPLATE_LOCATION_STORY_MISSION;

            case ETemplateType.Situation: 
                return TEMPLATE_LOCATION_SITUATION;

            case ETemplateType.Choice: 
                return TEMPLATE_LOCATION_CHOICE;

            case ETemplateType.Consequence: 
                return TEMPLATE_LOCATION_CONSEQUENCE;

            // Equipment files use the Equipment folder but are read as TCharacteristic.
            case ETemplateType.Equipment: 
                return TEMPLATE_LOCATION_EQUIPMENT;

            case ETemplateType.AgentRandom: 
                return TEMPLATE_LOCATION_AGENT_RANDOM;

            case ETemplateType.Agent: 
                return TEMPLATE_LOCATION_AGENT;

            case ETemplateType.Probe: 
                return TEMPLATE_LOCATION_PROBE;

            case ETemplateType.Skill: 
                return TEMPLATE_LOCATION_SKILL;

            // Three kinds share the Stackable folder, so its files do not all deserialize to one
            // class. GetTemplateType picks the class from the type passed in.
            case ETemplateType.Currency: 
            case ETemplateType.Stackable: 
            case ETemplateType.Blueprint:
                return TEMPLATE_LOCATION_STACKABLE;

            case ETemplateType.Energy:
            case ETemplateType.RaceEnergy: 
                return TEMPLATE_LOCATION_ENERGY;

            case ETemplateType.Recipe: 
                return TEMPLATE_LOCATION_RECIPE;

            // Timed actions and both production kinds share one folder, matching the one
            // dictionary they share.
            case ETemplateType.TimedAction: 
            case ETemplateType.Production: 
            case ETemplateType.GridProduction: 
                return TEMPLATE_LOCATION_TIMEDACTION;

            case ETemplateType.Race: 
                return TEMPLATE_LOCATION_RACE;

            case ETemplateType.RandomString: 
                return TEMPLATE_LOCATION_RANDOMSTRING;

            case ETemplateType.Loot: 
                return TEMPLATE_LOCATION_LOOT;

            case ETemplateType.ReputationRewardTable:
                return TEMPLATE_LOCATION_REPUTATIONREWARDTABLE;

            case ETemplateType.BracketCostTable:
                return TEMPLATE_LOCATION_BRACKETCOSTTABLE;

            case ETemplateType.Lore: 
                return TEMPLATE_LOCATION_LORE;

            case ETemplateType.Reputation: 
                return TEMPLATE_LOCATION_REPUTATION;

            case ETemplateType.DailyRewards: 
                return TEMPLATE_LOCATION_DAILYREWARDS;

            case ETemplateType.ItemCategory: 
                return TEMPLATE_LOCATION_ITEMCATEGORY;

            case ETemplateType.Dialogue: 
                return TEMPLATE_LOCATION_DIALOGUES;

            case ETemplateType.Video:
				return TEMPLATE_LOCATION_VIDEO;

            // All nine task kinds share the Task folder. TaskDetail is not listed here; it reaches
            // its subfolder through TemplatesInfo.
            case ETemplateType.TaskUnlockRace:
            case ETemplateType.TaskBuildHabitat:
            case ETemplateType.TaskCraftItem:
            case ETemplateType.TaskCollectItem:
            case ETemplateType.TaskCleanSpaceWaste:
            case ETemplateType.TaskCompleteMission:
            case ETemplateType.TaskCompleteStoryMission:
            case ETemplateType.TaskReachReputationLevel:
            case ETemplateType.TaskUseProbe:
                return TEMPLATE_LOCATION_BASE_TASK;

            case ETemplateType.Milestone: 
                return TEMPLATE_LOCATION_MILESTONE;

            // The three transaction kinds share one folder, just as they share
            // TemplateTransactions.
            case ETemplateType.TransactionIAP: 
            case ETemplateType.TransactionNormal: 
            case ETemplateType.TransactionSpecialOffer: 
                return TEMPLATE_LOCATION_TRANSACTION;

            case ETemplateType.Grid:
                return TEMPLATE_LOCATION_GRID;

            case ETemplateType.Notification:
                return TEMPLATE_LOCATION_NOTIFICATION;
            
            // LocalNotifConfig gets the Config subfolder explicitly. The two notification kinds
            // rely on TemplatesInfo for the parent folder.
            case ETemplateType.LocalNotifConfig:
                return TEMPLATE_LOCATION_LOCAL_NOTIFICATION_CONFIG;

            default:
                // An explicit case above wins over a TemplatesInfo row for the same type, so
                // adding a row for a type that already has a case changes nothing here.
                string path = GetPathByTemplateType(aETemplateType);
                if(!string.IsNullOrEmpty(path))
                    return path;

                return TEMPLATE_LOCATION_CONFIG;
        }      
    }

    /// <summary>
    /// Returns the path of the first TemplatesInfo row for the type, or string.Empty when there is
    /// no row; GetTemplateLocation treats that as no match.
    /// </summary>
    private static string GetPathByTemplateType(ETemplateType aETemplateType)
    {
        int i;
        // A linear scan over a few dozen rows, checked in declaration order, so the first row for
        // a type wins.
        for(i = 0 ; i < TemplatesInfo.Count ; ++i)
        {
            TemplateInfo info = TemplatesInfo[i];
            if(info.TemplateType == aETemplateType)
            {
                return TemplatesInfo[i].Path;
            }
        }
        return string.Empty;
    }
    #endregion Config Paths

    #region Config Types

    /// <summary>
    /// Retrieve Template Class Type from TemplateType
    /// </summary>
    /// <param name="aETemplateType"></param>
    /// <returns></returns>
    public static Type GetTemplateType(ETemplateType aETemplateType)
    {
        // Maps a template type to the class that JSON is deserialized into. ConvertJsonToTemplate
        // relies on this, so a type with neither a case nor a TemplatesInfo row is read as plain
        // TBase.
        switch (aETemplateType)
        {            
            // Each singleton kind maps to its own class, even though GetTemplateLocation puts them
            // all in one folder.
            case ETemplateType.GlobalConfig: 
			    return typeof(TGlobalConfig);

            case ETemplateType.VersionsConfig: 
			    return typeof(TVersionsConfig);

            case ETemplateType.Agency: 
			    return typeof(TAgency);

            case ETemplateType.Hangar: 
			    return typeof(THangar);

            case ETemplateType.Factory: 
			    return typeof(TFactory);

            case ETemplateType.Spacemap: 
			    return typeof(TSpacemap);

            case ETemplateType.SkillRollTable: 
                return typeof(TSkillRollTable);

            case ETemplateType.AgentTier: 
                return typeof(TAgentTier);

            case ETemplateType.Zone: 
                return typeof(TZone);

            case ETemplateType.SubZone: 
                return typeof(TSubZone);

            case ETemplateType.Mission: 
                return typeof(TMission);

            case ETemplateType.StoryMission:
                return typeof(TStoryMission);

            case ETemplateType.Situation: 
                return typeof(TSituation);

            case ETemplateType.Choice: 
                return typeof(TChoice);

            case ETemplateType.Consequence: 
                return typeof(TConsequence);

            // Equipment maps to TCharacteristic. The enum name and the class name differ here, as
            // they do for TransactionSpecialOffer below.
            case ETemplateType.Equipment: 
                return typeof(TCharacteristic);

            case ETemplateType.AgentRandom: 
                return typeof(TAgentRandom);

            case ETemplateType.Agent: 
                return typeof(TAgent);

            case ETemplateType.Probe: 
                return typeof(TProbe);

            case ETemplateType.Skill: 
                return typeof(TSkill);

			// Stackable, Currency and Blueprint share a folder, but each has its own class.
			case ETemplateType.Stackable: 
                return typeof(TStackable);

			case ETemplateType.Currency: 
                return typeof(TCurrency);

            case ETemplateType.Blueprint: 
                return typeof(TBlueprint);

            case ETemplateType.Energy:
                return typeof(TEnergy);

            case ETemplateType.RaceEnergy: 
                return typeof(TRaceEnergy);

            case ETemplateType.Recipe: 
                return typeof(TRecipe);

            // TimedAction, Production and GridProduction each have their own class, though they
            // share a folder and a dictionary.
            case ETemplateType.TimedAction: 
                return typeof(TTimedAction);

            case ETemplateType.Production: 
                return typeof(TProduction);

            case ETemplateType.GridProduction: 
                return typeof(TGridProduction);

            case ETemplateType.Race: 
                return typeof(TRace);

            case ETemplateType.RandomString: 
                return typeof(TRandomString);

            case ETemplateType.Loot: 
                return typeof(TLoot);

			case ETemplateType.ReputationRewardTable: 
                return typeof(TReputationRewardTable);

			case ETemplateType.BracketCostTable: 
                return typeof(TBracketCostTable);

            case ETemplateType.Lore: 
                return typeof(TLore);

            case ETemplateType.Reputation: 
                return typeof(TReputation);

            case ETemplateType.ItemCategory: 
                return typeof(TItemCategory);

            case ETemplateType.DailyRewards: 
                return typeof(TDailyRewards);

            case ETemplateType.Dialogue: 
                return typeof(TDialogueConfig);

            case ETemplateType.Video: 
			    return typeof(TVideoConfig);

            case ETemplateType.TaskBuildHabitat: 
                return typeof(TTaskBuildHabitat);

            case ETemplateType.TaskCleanSpaceWaste: 
                return typeof(TTaskCleanSpaceWaste);

            case ETemplateType.TaskCollectItem: 
                return typeof(TTaskCollectItem);

            case ETemplateType.TaskCompleteMission: 
                return typeof(TTaskCompleteMission);

            case ETemplateType.TaskCompleteStoryMission: 
                return typeof(TTaskCompleteStoryMission);

            case ETemplateType.TaskCraftItem: 
                return typeof(TTaskCraftItem);

            case ETemplateType.TaskReachReputationLevel: 
                return typeof(TTaskReachReputationLevel);

            case ETemplateType.TaskUnlockRace: 
                return typeof(TTaskUnlockRace);

            case ETemplateType.TaskUseProbe: 
                return typeof(TTaskUseProbe);

            case ETemplateType.Milestone: 
                return typeof(TMilestone);

            case ETemplateType.TransactionIAP: 
                return typeof(TTransactionIAP);

            case ETemplateType.TransactionNormal: 
                return typeof(TTransactionNormal);

            // TransactionSpecialOffer deserializes to TTransactionStarterKit.
            case ETemplateType.TransactionSpecialOffer: 
                return typeof(TTransactionStarterKit);

            case ETemplateType.Grid: 
                return typeof(TGrid);

            case ETemplateType.Notification:
                return typeof(TNotification);
            
            case ETemplateType.LocalNotifConfig:
                return typeof(TLocalNotifConfig);

            default:
                // Falls back to the class in the TemplatesInfo row. TBase is the last resort, so
                // the caller always gets a non-null Type.
                Type type = GetClassTypeByTemplateType(aETemplateType);
                if(type != null)
                    return type;

                return typeof(TBase);
        }      
    }

    /// <summary>
    /// Same first-row-wins scan as GetPathByTemplateType, returning the row's class or null.
    /// </summary>
    private static Type GetClassTypeByTemplateType(ETemplateType aETemplateType)
    {
        int i;
        for(i = 0 ; i < TemplatesInfo.Count ; ++i)
        {
            TemplateInfo info = TemplatesInfo[i];
            if(info.TemplateType == aETemplateType)
            {
                return TemplatesInfo[i].ClassType;
            }
        }
        return null;
    }

    /// <summary>
    /// Create a new Template from Type
    /// </summary>
    /// <param name="aETemplateType"></param>
    /// <returns></returns>
    public static TBase CreateNewTemplate(ETemplateType aETemplateType)
    {
        // Returns a fresh template that is not registered: nothing is added to the static store.
        // Callers must pass the result to AddTemplate or AddTemplateToList to keep it.
        switch (aETemplateType)
        {            
            // Singleton kinds get a bare new object. Registering it through AddTemplate replaces
            // the current static one.
            case ETemplateType.GlobalConfig: 
			    return new TGlobalConfig();

            case ETemplateType.VersionsConfig: 
			    return new TVersionsConfig();

            case ETemplateType.Agency: 
			    return new TAgency();

            case ETemplateType.Factory: 
			    return new TFactory();

            case ETemplateType.Hangar: 
                return new THangar();

            case ETemplateType.Spacemap: 
			    return new TSpacemap();
           
			case ETemplateType.SkillRollTable: 
			    
			    // A new skill roll table starts with one TemplateSkillTier per ERarity value, in
			    // enum declaration order. Adding a rarity to the enum adds a tier to every newly
			    // created table, but not to tables already loaded.
			    TSkillRollTable skillrolltable = new TSkillRollTable();
                foreach (ERarity aRarety in Enum.GetValues(typeof(ERarity)))
                {
                    skillrolltable.m_TemplateSkillTierList.Add(new TemplateSkillTier(aRarety));
                }
                return skillrolltable;

            case ETemplateType.AgentTier: 
                return new TAgentTier();

            case ETemplateType.Zone: 
                return new TZone();

            case ETemplateType.SubZone: 
                return new TSubZone();

            case ETemplateType.Mission: 
                // New missions are seeded with the ids of all zones loaded so far. If no zones
                // have been extracted, the constructor receives an empty list.
                return new TMission(GetAllZones());

            case ETemplateType.StoryMission:
                return new TStoryMission();

            case ETemplateType.Situation: 
                return new TSituation();

            case ETemplateType.Choice: 
                return new TChoice();

            case ETemplateType.Consequence: 
                return new TConsequence();

            case ETemplateType.Equipment: 
                return new TCharacteristic();

            case ETemplateType.AgentRandom: 
                return new TAgentRandom();

            case ETemplateType.Agent: 
                return new TAgent();

            case ETemplateType.Probe: 
                return new TProbe();

            case ETemplateType.Skill: 
                return new TSkill();

			case ETemplateType.Stackable: 
                return new TStackable();

			case ETemplateType.Currency: 
                return new TCurrency();

            case ETemplateType.Blueprint: 
                return new TBlueprint();

            case ETemplateType.Energy:
                return new TEnergy();

            case ETemplateType.RaceEnergy: 
                return new TRaceEnergy();

            case ETemplateType.Recipe: 
                return new TRecipe();

            case ETemplateType.TimedAction: 
                return new TTimedAction();

            case ETemplateType.Production: 
                return new TProduction();

            case ETemplateType.GridProduction: 
                return new TGridProduction();

            case ETemplateType.Race: 
                return new TRace();

            case ETemplateType.RandomString: 
                return new TRandomString();

            case ETemplateType.Loot: 
                return new TLoot();

			case ETemplateType.ReputationRewardTable: 
                return new TReputationRewardTable();

			case ETemplateType.BracketCostTable: 
                return new TBracketCostTable();

            case ETemplateType.Lore: 
                return new TLore();

            case ETemplateType.Reputation: 
                return new TReputation();

            case ETemplateType.ItemCategory: 
                return new TItemCategory();

            case ETemplateType.DailyRewards: 
                return new TDailyRewards();

            case ETemplateType.Dialogue: 
                return new TDialogueConfig();

            case ETemplateType.Video: 
			    return new TVideoConfig();

            // Each task kind gets its own concrete class; all of them are later stored in
            // TemplateBaseTasks.
            case ETemplateType.TaskBuildHabitat: 
                return new TTaskBuildHabitat();

            case ETemplateType.TaskCleanSpaceWaste: 
                return new TTaskCleanSpaceWaste();

            case ETemplateType.TaskCollectItem: 
                return new TTaskCollectItem();

            case ETemplateType.TaskCompleteMission: 
                return new TTaskCompleteMission();

            case ETemplateType.TaskCompleteStoryMission: 
                return new TTaskCompleteStoryMission();

            case ETemplateType.TaskCraftItem: 
                return new TTaskCraftItem();

            case ETemplateType.TaskReachReputationLevel: 
                return new TTaskReachReputationLevel();

            case ETemplateType.TaskUnlockRace: 
                return new TTaskUnlockRace();

            case ETemplateType.TaskUseProbe: 
                return new TTaskUseProbe();

            case ETemplateType.Milestone: 
                return new TMilestone();

            case ETemplateType.TransactionIAP: 
                return new TTransactionIAP();

            case ETemplateType.TransactionNormal: 
                return new TTransactionNormal();

            case ETemplateType.TransactionSpecialOffer: 
                return new TTransactionStarterKit();

            case ETemplateType.Grid: 
                return new TGrid();

			case ETemplateType.Notification:
                return new TNotification();
            
            case ETemplateType.LocalNotifConfig:
                return new TLocalNotifConfig();           

            default:
                // Types without a case are built by reflection from the class GetTemplateType
                // returns, so an unknown type produces a TBase. The cast throws
                // InvalidCastException if the constructed object is not a TBase.
                return (TBase)ReflectionUtil.GetClassFromType(GetTemplateType(aETemplateType)).Invoke();
        }      
    }

    /// <summary>
    /// Matches by exact Type equality, so a subclass of a listed class finds no row, and
    /// AddTemplate's default branch then stores nothing. Several rows share TemplateItems or
    /// TemplateTutorialSteps, so different classes can return the same dictionary.
    /// </summary>
    private static IDictionary GetTemplateDictByClassType(Type aClassType)
    {
        int i;
        for(i = 0 ; i < TemplatesInfo.Count ; ++i)
        {
            TemplateInfo info = TemplatesInfo[i];
            if(info.ClassType == aClassType)
            {
                return TemplatesInfo[i].JsonDict;
            }
        }
        return null;
    }

    /// <summary>
    /// Used by GetTemplate and RemoveTemplate, which only have the TemplateId, so rows are matched
    /// by template type rather than by class.
    /// </summary>
    private static IDictionary GetTemplateDictByTemplateType(ETemplateType aTemplateType)
    {
        int i;
        for(i = 0 ; i < TemplatesInfo.Count ; ++i)
        {
            TemplateInfo info = TemplatesInfo[i];
            if(info.TemplateType == aTemplateType)
            {
                return TemplatesInfo[i].JsonDict;
            }
        }
        return null;
    }

    /// <summary>
    /// Adds the template.
    /// </summary>
    /// <param name="aTemplate">A template.</param>
    public static void AddTemplate(TBase aTemplate)
    {
        // Stores by indexer assignment, so a template whose id is already present replaces the old
        // one instead of throwing. Each explicit case's cast throws InvalidCastException if the
        // object's class does not fit its TemplateId.Type. Separate dictionaries may hold the same
        // id without conflict, but kinds that share a dictionary, such as all item kinds,
        // overwrite each other on equal ids.
        switch (aTemplate.TemplateId.Type)
        {            
            // Singleton kinds replace the static object outright; their id is ignored.
            case ETemplateType.GlobalConfig: 
                TemplateGlobalConfig = (TGlobalConfig)aTemplate;
                break;

            case ETemplateType.VersionsConfig:
                TemplateVersionsConfig = (TVersionsConfig)aTemplate;
                break;

            case ETemplateType.Agency:
                TemplateAgencyConfig = (TAgency)aTemplate;
                break;

            case ETemplateType.Hangar:
                TemplateHangarConfig = (THangar)aTemplate;
                break;
                
            case ETemplateType.Factory:
                TemplateFactoryConfig = (TFactory)aTemplate;
                break;

            case ETemplateType.Spacemap:
                TemplateSpacemapConfig = (TSpacemap)aTemplate;
                break;
            
            case ETemplateType.Video:
                TemplateVideoConfig = (TVideoConfig)aTemplate;
			    break;

            case ETemplateType.SkillRollTable: 
                TemplateSkillRollTables[aTemplate.TemplateId.Id] = (TSkillRollTable)aTemplate;
                break;

            case ETemplateType.AgentTier: 
                TemplateAgentTiers[aTemplate.TemplateId.Id] = (TAgentTier)aTemplate;
                break;

            case ETemplateType.Zone: 
                TemplateZones[aTemplate.TemplateId.Id] = (TZone)aTemplate;
                break;

            case ETemplateType.SubZone: 
                TemplateSubZones[aTemplate.TemplateId.Id] = (TSubZone)aTemplate;
                break;

            case ETemplateType.Mission: 
                TemplateMissions[aTemplate.TemplateId.Id] = (TMission)aTemplate;
                break;

            case ETemplateType.Situation: 
                TemplateSituations[aTemplate.TemplateId.Id] = (TSituation)aTemplate;
                break;

            case ETemplateType.Choice: 
                TemplateChoices[aTemplate.TemplateId.Id] = (TChoice)aTemplate;
                break;

            case ETemplateType.Consequence: 
                TemplateConsequences[aTemplate.TemplateId.Id] = (TConsequence)aTemplate;
                break;

            // All item kinds below go into TemplateItems. The cast checks the class before the
            // store, whose value type is TItem.
            case ETemplateType.Equipment: 
                TemplateItems[aTemplate.TemplateId.Id] = (TCharacteristic)aTemplate;
                break;

            case ETemplateType.AgentRandom: 
                TemplateItems[aTemplate.TemplateId.Id] = (TAgentRandom)aTemplate;
                break;

            case ETemplateType.Agent: 
                TemplateItems[aTemplate.TemplateId.Id] = (TAgent)aTemplate;
                break;

            case ETemplateType.Probe: 
                TemplateItems[aTemplate.TemplateId.Id] = (TProbe)aTemplate;
                break;

            case ETemplateType.Skill: 
                TemplateItems[aTemplate.TemplateId.Id] = (TSkill)aTemplate;
                break;

			case ETemplateType.Stackable: 
                TemplateItems[aTemplate.TemplateId.Id] = (TStackable)aTemplate;
                break;

			case ETemplateType.Currency: 
                TemplateItems[aTemplate.TemplateId.Id] = (TCurrency)aTemplate;
                break;

            case ETemplateType.Blueprint: 
                TemplateItems[aTemplate.TemplateId.Id] = (TBlueprint)aTemplate;
                break;

            case ETemplateType.Energy:
                TemplateItems[aTemplate.TemplateId.Id] = (TEnergy)aTemplate;
                break;

            case ETemplateType.RaceEnergy: 
                TemplateItems[aTemplate.TemplateId.Id] = (TRaceEnergy)aTemplate;
                break;

            case ETemplateType.Recipe: 
                TemplateRecipes[aTemplate.TemplateId.Id] = (TRecipe)aTemplate;
                break;

            case ETemplateType.TimedAction: 
                TemplateTimedActions[aTemplate.TemplateId.Id] = (TTimedAction)aTemplate;
                break;

            // A production or grid production replaces any timed action stored under the same id,
            // since all three share TemplateTimedActions.
            case ETemplateType.Production: 
                TemplateTimedActions[aTemplate.TemplateId.Id] = (TProduction)aTemplate;
                break;

            case ETemplateType.GridProduction: 
                TemplateTimedActions[aTemplate.TemplateId.Id] = (TGridProduction)aTemplate;
                break;

            case ETemplateType.Race: 
                TemplateRaces[aTemplate.TemplateId.Id] = (TRace)aTemplate;
                break;

            case ETemplateType.RandomString: 
                TemplateRandomStrings[aTemplate.TemplateId.Id] = (TRandomString)aTemplate;
                break;

            case ETemplateType.Loot: 
                TemplateLoots[aTemplate.TemplateId.Id] = (TLoot)aTemplate;
                break;

			case ETemplateType.ReputationRewardTable: 
                TemplateReputationRewardTables[aTemplate.TemplateId.Id] = (TReputationRewardTable)aTemplate;
                break;

			case ETemplateType.BracketCostTable: 
                TemplateBracketCosts[aTemplate.TemplateId.Id] = (TBracketCostTable)aTemplate;
                break;

            case ETemplateType.Lore: 
                TemplateItems[aTemplate.TemplateId.Id] = (TLore)aTemplate;
                break;

            case ETemplateType.Reputation: 
                TemplateItems[aTemplate.TemplateId.Id] = (TReputation)aTemplate;
                break;

            // A category is written to two dictionaries, which must be kept in step.
            // RemoveTemplate and ClearAllTemplates update both.
            case ETemplateType.ItemCategory: 
                TItemCategory ic = (TItemCategory)aTemplate;
                TemplateItemCategories[aTemplate.TemplateId.Id] = ic;
                TemplateItemCategoriesEnum[ic.EItemCategory] = ic;
                break;

            case ETemplateType.DailyRewards: 
                // Appended, not keyed, so adding the same rewards again leaves duplicates. This is
                // why MergeTemplates clears the list before applying a non-empty override.
                TemplateDailyRewards.Add((TDailyRewards)aTemplate);
                break;

            case ETemplateType.Dialogue: 
                TemplateDialogues[aTemplate.TemplateId.Id] = (TDialogueConfig)aTemplate;
                break;

            //Tasks
            case ETemplateType.TaskBuildHabitat:
                // All task kinds go into TemplateBaseTasks, so two tasks of different kinds with
                // the same id overwrite each other.
                TemplateBaseTasks[aTemplate.TemplateId.Id] = (TTaskBuildHabitat)aTemplate;
                break;

            case ETemplateType.TaskCleanSpaceWaste: 
                TemplateBaseTasks[aTemplate.TemplateId.Id] = (TTaskCleanSpaceWaste)aTemplate;
                break;

            case ETemplateType.TaskCollectItem: 
                TemplateBaseTasks[aTemplate.TemplateId.Id] = (TTaskCollectItem)aTemplate;
                break;

            case ETemplateType.TaskCompleteMission: 
                TemplateBaseTasks[aTemplate.TemplateId.Id] = (TTaskCompleteMission)aTemplate;
                break;

            case ETemplateType.TaskCompleteStoryMission: 
                TemplateBaseTasks[aTemplate.TemplateId.Id] = (TTaskCompleteStoryMission)aTemplate;
                break;

            case ETemplateType.TaskCraftItem: 
                TemplateBaseTasks[aTemplate.TemplateId.Id] = (TTaskCraftItem)aTemplate;
                break;

            case ETemplateType.TaskReachReputationLevel: 
                TemplateBaseTasks[aTemplate.TemplateId.Id] = (TTaskReachReputationLevel)aTemplate;
                break;

            case ETemplateType.TaskUnlockRace: 
                TemplateBaseTasks[aTemplate.TemplateId.Id] = (TTaskUnlockRace)aTemplate;
                break;

            case ETemplateType.TaskUseProbe: 
                TemplateBaseTasks[aTemplate.TemplateId.Id] = (TTaskUseProbe)aTemplate;
                break;

            //Milestones
            case ETemplateType.Milestone: 
                TemplateMilestones[aTemplate.TemplateId.Id] = (TMilestone)aTemplate;
                break;

            //Transactions
            case ETemplateType.TransactionIAP: 
            // The three transaction kinds are stored through their common base TTransaction in one
            // dictionary.
            case ETemplateType.TransactionNormal: 
            case ETemplateType.TransactionSpecialOffer: 
                TemplateTransactions[aTemplate.TemplateId.Id] = (TTransaction)aTemplate;
                break;

            //Grid
            case ETemplateType.Grid:
                TemplateGrid[aTemplate.TemplateId.Id] = (TGrid)aTemplate;
                break;
            
			case ETemplateType.Notification:
                TemplateNotifications[aTemplate.TemplateId.Id] = (TNotification)aTemplate;
                break;
            
            // LocalNotifConfig is a singleton like the configs at the top of this switch; it
            // replaces the static object.
            case ETemplateType.LocalNotifConfig:
                TemplateLocalNotifConfig = (TLocalNotifConfig)aTemplate;
                break;

            default:
                // Default path for kinds without a case, such as story missions, tutorials and
                // their steps, shuttles, loot boxes and merchants. The lookup uses the object's
                // runtime class, not its TemplateId.Type, and a class with no row is dropped
                // without a log. Writing through IDictionary throws ArgumentException if the
                // template is not of the dictionary's value type.
                IDictionary dictValue = GetTemplateDictByClassType(aTemplate.GetType());
                if(dictValue != null)
                {
                    dictValue[aTemplate.TemplateId.Id] = aTemplate;
                }
                break;
        }    
          
    }

    /// <summary>
    /// Builds the serializable instance, the reverse of ExtractAllTemplates: singletons replace the
    /// instance fields and everything else is appended to the matching list. Duplicates are not
    /// checked. Adding two templates with id X puts both in the list, and on extraction the later
    /// one overwrites the earlier in the dictionary. A type with no case is ignored, since the
    /// switch has no default.
    /// </summary>
    public void AddTemplateToList(TBase aTemplate)
    {
        switch (aTemplate.TemplateId.Type)
        {        	
            // On the left, TGlobalConfig is the instance field; the cast names the type of the
            // same name.
            case ETemplateType.GlobalConfig: 
                TGlobalConfig = (TGlobalConfig)aTemplate;
                break;

            case ETemplateType.VersionsConfig:
                TVersionConfig = (TVersionsConfig)aTemplate;
                break;

            case ETemplateType.Agency:
                TAgencyConfig = (TAgency)aTemplate;
                break;

            case ETemplateType.Hangar:
                THangarConfig = (THangar)aTemplate;
                break;
                
            case ETemplateType.Factory:
                TFactoryConfig = (TFactory)aTemplate;
                break;

            case ETemplateType.Spacemap:
                TSpacemapConfig = (TSpacemap)aTemplate;
                break;

            case ETemplateType.Video:
				TVideoConfig = (TVideoConfig)aTemplate;
			    break;

            case ETemplateType.SkillRollTable: 
                TSkillRollTables.Add((TSkillRollTable)aTemplate);
                break;

            case ETemplateType.AgentTier: 
                TAgentTiers.Add((TAgentTier)aTemplate);
                break;

            case ETemplateType.Zone: 
                TZones.Add((TZone)aTemplate);
                break;

            case ETemplateType.SubZone: 
                TSubZones.Add((TSubZone)aTemplate);
                break;

            case ETemplateType.Mission: 
                TMissions.Add((TMission)aTemplate);
                break;

            case ETemplateType.StoryMission:
                TStoryMissions.Add((TStoryMission)aTemplate);
                break;

            case ETemplateType.Situation: 
                TSituations.Add((TSituation)aTemplate);
                break;

            case ETemplateType.Choice: 
                TChoices.Add((TChoice)aTemplate);
                break;

            case ETemplateType.Consequence: 
                TConsequences.Add((TConsequence)aTemplate);
                break;

            // Every item kind is appended to TItems, the one list whose entries extraction spreads
            // back into TemplateItems.
            case ETemplateType.Equipment: 
                TItems.Add((TCharacteristic)aTemplate);
                break;

            case ETemplateType.AgentRandom: 
                TItems.Add((TAgentRandom)aTemplate);
                break;

            case ETemplateType.Agent: 
                TItems.Add((TAgent)aTemplate);
                break;

            // Shuttle, LootBox and AgentTierReward have cases here, but on extraction they reach
            // the static store only through TemplatesInfo.
            case ETemplateType.Shuttle: 
                TItems.Add((TShuttle)aTemplate);
                break;

            case ETemplateType.Probe: 
                TItems.Add((TProbe)aTemplate);
                break;

            case ETemplateType.Skill: 
                TItems.Add((TSkill)aTemplate);
                break;

			case ETemplateType.Stackable: 
                TItems.Add((TStackable)aTemplate);
                break;

			case ETemplateType.Currency: 
                TItems.Add((TCurrency)aTemplate);
                break;

            case ETemplateType.Blueprint: 
                TItems.Add((TBlueprint)aTemplate);
                break;

            case ETemplateType.Energy:
                TItems.Add((TEnergy)aTemplate);
                break;

            case ETemplateType.RaceEnergy: 
                TItems.Add((TRaceEnergy)aTemplate);
                break;

            case ETemplateType.Recipe: 
                TRecipes.Add((TRecipe)aTemplate);
                break;

            case ETemplateType.TimedAction: 
                TTimedActions.Add((TTimedAction)aTemplate);
                break;

            case ETemplateType.Production: 
                TTimedActions.Add((TProduction)aTemplate);
                break;

            case ETemplateType.GridProduction: 
                TTimedActions.Add((TGridProduction)aTemplate);
                break;

            case ETemplateType.Race: 
                TRaces.Add((TRace)aTemplate);
                break;

            case ETemplateType.RandomString: 
                TRandomStrings.Add((TRandomString)aTemplate);
                break;

            case ETemplateType.Loot: 
                TLoots.Add((TLoot)aTemplate);
                break;

            case ETemplateType.LootBox:
                TItems.Add((TLootBox)aTemplate);
                break;

            case ETemplateType.AgentTierReward:
                TItems.Add((TAgentTierReward)aTemplate);
                break;

			case ETemplateType.ReputationRewardTable: 
                TReputationRewardTables.Add((TReputationRewardTable)aTemplate);
                break;

			case ETemplateType.BracketCostTable: 
                TSpeedUpCostTables.Add((TBracketCostTable)aTemplate);
                break;

            case ETemplateType.Lore: 
                TItems.Add((TLore)aTemplate);
                break;

            case ETemplateType.Reputation: 
                TItems.Add((TReputation)aTemplate);
                break;

            case ETemplateType.ItemCategory: 
                TItemCategories.Add((TItemCategory)aTemplate);
                break;

            case ETemplateType.DailyRewards: 
                TTDailyRewards.Add((TDailyRewards)aTemplate);
                break;

            case ETemplateType.Dialogue: 
                TDialogues.Add((TDialogueConfig)aTemplate);
                break;
                
            //Tasks
            case ETemplateType.TaskBuildHabitat:
                TBaseTasks.Add((TTaskBuildHabitat)aTemplate);
                break;

            case ETemplateType.TaskCleanSpaceWaste: 
                TBaseTasks.Add((TTaskCleanSpaceWaste)aTemplate);
                break;

            case ETemplateType.TaskCollectItem: 
                TBaseTasks.Add((TTaskCollectItem)aTemplate);
                break;

            case ETemplateType.TaskCompleteMission: 
                TBaseTasks.Add((TTaskCompleteMission)aTemplate);
                break;

            case ETemplateType.TaskCompleteStoryMission: 
                TBaseTasks.Add((TTaskCompleteStoryMission)aTemplate);
                break;

            case ETemplateType.TaskCraftItem: 
                TBaseTasks.Add((TTaskCraftItem)aTemplate);
                break;

            case ETemplateType.TaskReachReputationLevel: 
                TBaseTasks.Add((TTaskReachReputationLevel)aTemplate);
                break;

            case ETemplateType.TaskUnlockRace: 
                TBaseTasks.Add((TTaskUnlockRace)aTemplate);
                break;

            case ETemplateType.TaskUseProbe: 
                TBaseTasks.Add((TTaskUseProbe)aTemplate);
                break;

            //Milestones
            case ETemplateType.Milestone: 
                TMilestones.Add((TMilestone)aTemplate);
                break;

            //Transactions
            case ETemplateType.TransactionIAP: 
            case ETemplateType.TransactionNormal: 
            case ETemplateType.TransactionSpecialOffer: 
                TTransactions.Add((TTransaction)aTemplate);
                break;

            //Grid
            case ETemplateType.Grid:
                TGrids.Add((TGrid)aTemplate);
                break;
            
			case ETemplateType.Notification:
                TNotifications.Add((TNotification)aTemplate);
                break;
            
            case ETemplateType.LocalNotifConfig:
                TLocalNotifConfig = (TLocalNotifConfig)aTemplate;
                break;
            
            case ETemplateType.Merchant:
                TMerchants.Add((TMerchant)aTemplate);
                break;

            case ETemplateType.TaskDetail:
                TTaskDetails.Add((TTaskDetail)aTemplate);
                break;

            case ETemplateType.Bundle:
                TBundles.Add((TBundle)aTemplate);
                break;

            // Both local notification kinds share TBaseLocalNotifs, matching the shared dictionary
            // they are extracted into.
            case ETemplateType.LocalNotifSimple:
                TBaseLocalNotifs.Add((TLocalNotifSimple)aTemplate);
                break;

            case ETemplateType.LocalNotifLaunchReminder:
                TBaseLocalNotifs.Add((TLocalNotifLaunchReminder)aTemplate);
                break;

            case ETemplateType.Tutorial:
                TTutorials.Add((TTutorial)aTemplate);
                break;

            //Tutorial Steps

            case ETemplateType.TutorialPlayDialogueStep:
                // Each step class has its own case and cast, and all of them land in
                // TTutorialSteps. A new step type needs a case here and a row in TemplatesInfo to
                // survive a save and reload.
                TTutorialSteps.Add((TTutorialPlayDialogueStep)aTemplate);
                break;

            case ETemplateType.TutorialPlayMovieStep:
                TTutorialSteps.Add((TTutorialPlayMovieStep)aTemplate);
                break;

            case ETemplateType.TutorialUiHelpStep:
                TTutorialSteps.Add((TTutorialUiHelpStep)aTemplate);
                break;

            case ETemplateType.TutorialChangeScreenStep:
                TTutorialSteps.Add((TTutorialChangeScreenStep)aTemplate);
                break;

            case ETemplateType.TutorialCustomizeMenusStep:
                TTutorialSteps.Add((TTutorialCustomizeMenusStep)aTemplate);
                break;

            case ETemplateType.TutorialFocusCarouselElement:
                TTutorialSteps.Add((TTutorialFocusCarouselElement)aTemplate);
                break;

            case ETemplateType.TutorialSpawnShipStep:
                TTutorialSteps.Add((TTutorialSpawnShipStep)aTemplate);
                break;

            case ETemplateType.TutorialMoveShipStep:
                TTutorialSteps.Add((TTutorialMoveShipStep)aTemplate);
                break;

            case ETemplateType.TutorialRecallShipStep:
                TTutorialSteps.Add((TTutorialRecallShipStep)aTemplate);
                break;

            case ETemplateType.TutorialSetActiveStep:
                TTutorialSteps.Add((TTutorialSetActiveStep)aTemplate);
                break;

            case ETemplateType.TutorialOpenPanelStep:
                TTutorialSteps.Add((TTutorialOpenPanelStep)aTemplate);
                break;

            case ETemplateType.TutorialUnlockSubzonesStep:
                TTutorialSteps.Add((TTutorialUnlockSubzonesStep)aTemplate);
                break;

            case ETemplateType.TutorialLockSubzonesStep:
                TTutorialSteps.Add((TTutorialLockSubzonesStep)aTemplate);
                break;

            case ETemplateType.TutorialSpaceMapCameraConfigStep:
                TTutorialSteps.Add((TTutorialSpaceMapCameraConfigStep)aTemplate);
                break;

            case ETemplateType.TutorialPlaceRaceStep:
                TTutorialSteps.Add((TTutorialPlaceRaceStep)aTemplate);
                break;

            case ETemplateType.TutorialSetTimeLineStep:
                TTutorialSteps.Add((TTutorialSetTimeLineStep)aTemplate);
                break;

            // The enum name and the class differ here: TutorialMaxProductionsStep stores a
            // TTutorialMaxProductionsAtPosStep.
            case ETemplateType.TutorialMaxProductionsStep:
                TTutorialSteps.Add((TTutorialMaxProductionsAtPosStep)aTemplate);
                break;

            case ETemplateType.TutorialWaitForTimedAction:
                TTutorialSteps.Add((TTutorialWaitForTimedAction)aTemplate);
                break;

            case ETemplateType.TutorialSpaceMapConfig:
                TTutorialSteps.Add((TTutorialSpaceMapConfig)aTemplate);
                break;

            case ETemplateType.TutorialSetTimedAction:
                TTutorialSteps.Add((TTutorialSetTimedAction)aTemplate);
                break;

            case ETemplateType.TutorialEnsureRaceDiscovery:
                TTutorialSteps.Add((TTutorialEnsureRaceDiscovery)aTemplate);
                break;

            case ETemplateType.TutorialEnsureItemQuantity:
                TTutorialSteps.Add((TTutorialEnsureItemQuantity)aTemplate);
                break;

            case ETemplateType.TutorialSetSubZoneDataStep:
                TTutorialSteps.Add((TTutorialSetSubZoneDataStep)aTemplate);
                break;

            case ETemplateType.TutorialWaitScreenStep:
                TTutorialSteps.Add((TTutorialWaitScreenStep)aTemplate);
                break;

            case ETemplateType.TutorialWaitSubScreenStep:
                TTutorialSteps.Add((TTutorialWaitSubScreenStep)aTemplate);
                break;

            case ETemplateType.TutorialPauseTimedAction:
                TTutorialSteps.Add((TTutorialPauseTimedAction)aTemplate);
                break;

            case ETemplateType.TutorialCloseScreenStep:
                TTutorialSteps.Add((TTutorialCloseScreenStep)aTemplate);
                break;

            case ETemplateType.TutorialOpenScreenStep:
                TTutorialSteps.Add((TTutorialOpenScreenStep)aTemplate);
                break;

            case ETemplateType.TutorialGatherIfNeedBe:
                TTutorialSteps.Add((TTutorialGatherIfNeedBe)aTemplate);
                break;

            case ETemplateType.TutorialSetSpacemapCameraLimit:
                TTutorialSteps.Add((TTutorialSetCameraLimit)aTemplate);
                break;
            
            case ETemplateType.TutorialPlaySound:
                TTutorialSteps.Add((TTutorialPlaySound)aTemplate);
                break;
            
            case ETemplateType.TutorialClickElement:
                TTutorialSteps.Add((TTutorialClickElement)aTemplate);
                break;

            case ETemplateType.TutorialWaitTaskCompleted:
                TTutorialSteps.Add((TTutorialWaitForTaskCompleted)aTemplate);
                break;
        
            case ETemplateType.TutorialChangeEnergy:
                TTutorialSteps.Add((TTutorialChangeEnergyStep)aTemplate);
                break;
            
            case ETemplateType.Battery:
                TBatteries.Add((TBattery)aTemplate);
                break;
            
            case ETemplateType.RiskRewardTable:
                TRiskRewardTables.Add((TRiskRewardTable)aTemplate);
                break;
            
            case ETemplateType.LootBoxHack:
                TLootBoxHacks.Add((TLootBoxHack)aTemplate);
                break;
        } 
    }
    /// <summary>
    /// Gets the template.
    /// </summary>
    /// <returns>The template.</returns>
    /// <param name="aTemplateId">A template identifier.</param>
    public static TBase GetTemplate(TemplateId aTemplateId)
    {
        // Generic lookup by TemplateId: the type picks the dictionary and the id picks the entry.
        // A miss returns a new TBase, never null, so callers that need a subclass must check the
        // result's class.
        switch (aTemplateId.Type)
        {            
            // The id is not consulted for singletons: any TemplateId with one of these types
            // returns the current static object.
            case ETemplateType.GlobalConfig:
                return TemplateGlobalConfig;
            
            case ETemplateType.VersionsConfig:
                return TemplateVersionsConfig;
            
            case ETemplateType.Agency:
                return TemplateAgencyConfig;
            
            case ETemplateType.Hangar:
                return TemplateHangarConfig;
            
            case ETemplateType.Factory:
                return TemplateFactoryConfig;
            
            case ETemplateType.Spacemap:
                return TemplateSpacemapConfig;

            case ETemplateType.Video:
				return TemplateVideoConfig;

            // A case that finds nothing breaks out of the switch to the shared TBase fallback at
            // the end.
            case ETemplateType.SkillRollTable: 
                if (TemplateSkillRollTables.ContainsKey(aTemplateId.Id))
                    return TemplateSkillRollTables[aTemplateId.Id];
                break;

            case ETemplateType.AgentTier: 
                if (TemplateAgentTiers.ContainsKey(aTemplateId.Id))
                    return TemplateAgentTiers[aTemplateId.Id];
                break;

            case ETemplateType.Zone: 
                if (TemplateZones.ContainsKey(aTemplateId.Id))
                    return TemplateZones[aTemplateId.Id];
                break;

            case ETemplateType.SubZone: 
                if (TemplateSubZones.ContainsKey(aTemplateId.Id))
                    return TemplateSubZones[aTemplateId.Id];
                break;

            case ETemplateType.Mission: 
                if (TemplateMissions.ContainsKey(aTemplateId.Id))
                    return TemplateMissions[aTemplateId.Id];
                break;

            case ETemplateType.Situation: 
                if (TemplateSituations.ContainsKey(aTemplateId.Id))
                    return TemplateSituations[aTemplateId.Id];
                break;

            case ETemplateType.Choice: 
                if (TemplateChoices.ContainsKey(aTemplateId.Id))
                    return TemplateChoices[aTemplateId.Id];
                break;

            case ETemplateType.Consequence: 
                if (TemplateConsequences.ContainsKey(aTemplateId.Id))
                    return TemplateConsequences[aTemplateId.Id];
                break;

            // All item kinds are looked up in TemplateItems, so a TemplateId with the wrong item
            // kind but a valid id still returns that item, whatever its class.
            case ETemplateType.Skill: 
			case ETemplateType.Currency: 
            case ETemplateType.Equipment: 
            case ETemplateType.Shuttle: 
            case ETemplateType.Probe:
            case ETemplateType.AgentRandom: 
            case ETemplateType.Stackable: 
            case ETemplateType.Energy:
            case ETemplateType.RaceEnergy: 
            case ETemplateType.Lore:
            case ETemplateType.Reputation: 
            case ETemplateType.Blueprint:
            case ETemplateType.Agent:
            case ETemplateType.LootBox:
                if (TemplateItems.ContainsKey(aTemplateId.Id))
                    return TemplateItems[aTemplateId.Id];
                break;

            case ETemplateType.Recipe: 
                if (TemplateRecipes.ContainsKey(aTemplateId.Id))
                    return TemplateRecipes[aTemplateId.Id];
                break;

            // All three timed action kinds share one dictionary, so asking for a Production id may
            // return a plain timed action.
            case ETemplateType.TimedAction: 
            case ETemplateType.Production: 
            case ETemplateType.GridProduction: 
                if (TemplateTimedActions.ContainsKey(aTemplateId.Id))
                    return TemplateTimedActions[aTemplateId.Id];
                break;

            case ETemplateType.Race: 
                if (TemplateRaces.ContainsKey(aTemplateId.Id))
                    return TemplateRaces[aTemplateId.Id];
                break;

            case ETemplateType.RandomString: 
                if (TemplateRandomStrings.ContainsKey(aTemplateId.Id))
                    return TemplateRandomStrings[aTemplateId.Id];
                break;

            case ETemplateType.Loot: 
                if (TemplateLoots.ContainsKey(aTemplateId.Id))
                    return TemplateLoots[aTemplateId.Id];
                break;

			case ETemplateType.ReputationRewardTable: 
                if (TemplateReputationRewardTables.ContainsKey(aTemplateId.Id))
                    return TemplateReputationRewardTables[aTemplateId.Id];
                break;

			case ETemplateType.BracketCostTable: 
                if (TemplateBracketCosts.ContainsKey(aTemplateId.Id))
                    return TemplateBracketCosts[aTemplateId.Id];
                break;

            // Looked up by string id here, unlike GetItemCategory, which uses the enum.
            case ETemplateType.ItemCategory: 
                if (TemplateItemCategories.ContainsKey(aTemplateId.Id))
                    return TemplateItemCategories[aTemplateId.Id];
                break;

            case ETemplateType.DailyRewards: 
                // Daily rewards have no dictionary, so the list is scanned and the first entry
                // with a matching Id is returned. Duplicates after it are never reached.
                for (int i = 0; i < TemplateDailyRewards.Count; ++i)
                {
                    if (TemplateDailyRewards[i].Id == aTemplateId.Id)
                        return TemplateDailyRewards[i];
                }
                break;

            case ETemplateType.Dialogue: 
                if (TemplateDialogues.ContainsKey(aTemplateId.Id))
                    return TemplateDialogues[aTemplateId.Id];
                break;

            //Tasks
            case ETemplateType.TaskUnlockRace:
            // All task kinds search TemplateBaseTasks.
            case ETemplateType.TaskBuildHabitat:
            case ETemplateType.TaskCraftItem: 
            case ETemplateType.TaskCollectItem: 
            case ETemplateType.TaskCleanSpaceWaste: 
            case ETemplateType.TaskCompleteMission:
            case ETemplateType.TaskCompleteStoryMission: 
            case ETemplateType.TaskReachReputationLevel: 
            case ETemplateType.TaskUseProbe:
                if (TemplateBaseTasks.ContainsKey(aTemplateId.Id))
                    return TemplateBaseTasks[aTemplateId.Id];
			break;

            //Milestones
            case ETemplateType.Milestone: 
                if (TemplateMilestones.ContainsKey(aTemplateId.Id))
                    return TemplateMilestones[aTemplateId.Id];
                break;

            //Transactions
            case ETemplateType.TransactionIAP: 
            case ETemplateType.TransactionNormal: 
            case ETemplateType.TransactionSpecialOffer: 
                if (TemplateTransactions.ContainsKey(aTemplateId.Id))
                    return TemplateTransactions[aTemplateId.Id];
                break;

            //Grid
            case ETemplateType.Grid:
                if (TemplateGrid.ContainsKey(aTemplateId.Id))
                    return TemplateGrid[aTemplateId.Id];
                break;

			case ETemplateType.Notification:
                if (TemplateNotifications.ContainsKey(aTemplateId.Id))
                    return TemplateNotifications[aTemplateId.Id];
                break;
            
            // LocalNotifConfig returns its singleton, like the configs at the top.
            case ETemplateType.LocalNotifConfig:
                return TemplateLocalNotifConfig;

            default:
                // Remaining kinds, such as story missions and tutorials, are found through
                // TemplatesInfo by template type. The Contains check matters because indexing a
                // missing id through IDictionary gives null, which would come back instead of the
                // TBase fallback.
                IDictionary dictValue = GetTemplateDictByTemplateType(aTemplateId.Type);
                if(dictValue != null && dictValue.Contains(aTemplateId.Id))
                {
                    return (TBase)dictValue[aTemplateId.Id];
                }
                break;
        }    
          
        return new TBase();
    }

    /// <summary>
    /// Removes the template.
    /// </summary>
    /// <param name="aTemplateId">A template identifier.</param>
    public static void RemoveTemplate(TemplateId aTemplateId)
    {   
        // Removing a missing id does nothing, since Dictionary.Remove just returns false.
        // Singleton kinds have no case and no TemplatesInfo row, so they reach the default branch,
        // find no dictionary and stay in place.
        switch(aTemplateId.Type)
        {
            case ETemplateType.SkillRollTable: 
                TemplateSkillRollTables.Remove(aTemplateId.Id);
                break;

            case ETemplateType.AgentTier: 
                TemplateAgentTiers.Remove(aTemplateId.Id);
                break;

            case ETemplateType.Zone: 
                TemplateZones.Remove(aTemplateId.Id);
                break;

            case ETemplateType.SubZone: 
                TemplateSubZones.Remove(aTemplateId.Id);
                break;

            case ETemplateType.Mission: 
                TemplateMissions.Remove(aTemplateId.Id);
                break;

            case ETemplateType.Situation: 
                TemplateSituations.Remove(aTemplateId.Id);
                break;

            case ETemplateType.Choice: 
                TemplateChoices.Remove(aTemplateId.Id);
                break;

            case ETemplateType.Consequence: 
                TemplateConsequences.Remove(aTemplateId.Id);
                break;

            // All item kinds remove from TemplateItems, so a TemplateId with the wrong item kind
            // still removes whatever item holds that id.
            case ETemplateType.Skill: 
			case ETemplateType.Currency: 
            case ETemplateType.Equipment: 
            case ETemplateType.Shuttle: 
            case ETemplateType.Probe:
            case ETemplateType.AgentRandom: 
            case ETemplateType.Stackable: 
            case ETemplateType.Energy:
            case ETemplateType.RaceEnergy: 
            case ETemplateType.Lore:
            case ETemplateType.Reputation: 
            case ETemplateType.Blueprint:
            case ETemplateType.Agent:
            case ETemplateType.LootBox:
                TemplateItems.Remove(aTemplateId.Id);
                break;

            case ETemplateType.Recipe: 
                TemplateRecipes.Remove(aTemplateId.Id);
                break;

            case ETemplateType.TimedAction: 
            case ETemplateType.Production: 
            case ETemplateType.GridProduction: 
                TemplateTimedActions.Remove(aTemplateId.Id);
                break;

            case ETemplateType.Race: 
                TemplateRaces.Remove(aTemplateId.Id);
                break;

            case ETemplateType.RandomString: 
                TemplateRandomStrings.Remove(aTemplateId.Id);
                break;

            case ETemplateType.Loot: 
                TemplateLoots.Remove(aTemplateId.Id);
                break;

            case ETemplateType.ReputationRewardTable: 
                TemplateReputationRewardTables.Remove(aTemplateId.Id);
                break;

            case ETemplateType.BracketCostTable: 
                TemplateBracketCosts.Remove(aTemplateId.Id);
                break;

            case ETemplateType.ItemCategory: 
                // The category is fetched first because its EItemCategory is the key of the enum
                // dictionary. Both entries are then dropped so the two dictionaries stay in step.
                TItemCategory ic = aTemplateId.GetTemplate<TItemCategory>();
                TemplateItemCategories.Remove(aTemplateId.Id);
                TemplateItemCategoriesEnum.Remove(ic.EItemCategory);
                break;

            case ETemplateType.DailyRewards: 
                // List.Remove drops only the first entry equal to the template obtained from the
                // id, so any duplicates remain.
                TemplateDailyRewards.Remove(aTemplateId.GetTemplate<TDailyRewards>());
                break;

            case ETemplateType.Dialogue:
                TemplateDialogues.Remove(aTemplateId.Id);
                break;

            //Tasks
            case ETemplateType.TaskUnlockRace:
            case ETemplateType.TaskBuildHabitat:
            case ETemplateType.TaskCraftItem: 
            case ETemplateType.TaskCollectItem: 
            case ETemplateType.TaskCleanSpaceWaste: 
            case ETemplateType.TaskCompleteMission:
            case ETemplateType.TaskCompleteStoryMission: 
            case ETemplateType.TaskReachReputationLevel: 
            case ETemplateType.TaskUseProbe:
                TemplateBaseTasks.Remove(aTemplateId.Id);
		        break;

            //Milestones
            case ETemplateType.Milestone: 
                TemplateMilestones.Remove(aTemplateId.Id);
                break;

            //Transactions
            case ETemplateType.TransactionIAP: 
            case ETemplateType.TransactionNormal: 
            case ETemplateType.TransactionSpecialOffer: 
                TemplateTransactions.Remove(aTemplateId.Id);
                break;

            //Grid
            case ETemplateType.Grid:
                TemplateGrid.Remove(aTemplateId.Id);
                break;

            case ETemplateType.Notification:
                TemplateNotifications.Remove(aTemplateId.Id);
                break;

            default:
                // Kinds without a case, such as tutorials, merchants or story missions, are
                // removed through their TemplatesInfo dictionary.
                IDictionary dictValue = GetTemplateDictByTemplateType(aTemplateId.Type);
                if(dictValue != null)
                {
                    dictValue.Remove(aTemplateId.Id);
                }
                break;
        }
    }

    /// <summary>
    /// Clears all the loaded templates.
    /// </summary>
    public static void ClearAllTemplates()
    {
        // Clears every dictionary in place rather than assigning new ones, because the
        // TemplatesInfo rows hold references to these same objects. Replacing a dictionary would
        // leave the default paths of AddTemplate, GetTemplate and RemoveTemplate working on the
        // old one. The singleton configs are not reset and keep their last objects.
        TemplateSkillRollTables.Clear();
        TemplateAgentTiers.Clear();
        TemplateZones.Clear();
        TemplateSubZones.Clear();
        TemplateMissions.Clear();
        TemplateStoryMissions.Clear();
        TemplateSituations.Clear();
        TemplateChoices.Clear();
        TemplateConsequences.Clear();
        TemplateItems.Clear();
        TemplateRecipes.Clear();
        TemplateTimedActions.Clear();
        TemplateRaces.Clear();
        TemplateRandomStrings.Clear();
        TemplateLoots.Clear();
        TemplateReputationRewardTables.Clear();
        TemplateBracketCosts.Clear();
        TemplateItemCategories.Clear();
        TemplateItemCategoriesEnum.Clear();
        TemplateDailyRewards.Clear();
        TemplateDialogues.Clear();
        TemplateBaseTasks.Clear();
        TemplateMilestones.Clear();
        TemplateTransactions.Clear();
        TemplateGrid.Clear();
        TemplateTutorials.Clear();
        TemplateTutorialSteps.Clear();
        TemplateNotifications.Clear();
        TemplateBaseLocalNotifs.Clear();
        TemplateMerchants.Clear();
        TemplateTaskDetails.Clear();
        TemplateBundles.Clear();
        TemplateBatteries.Clear();
        TemplateRiskRewardTables.Clear();
        TemplateLootBoxHacks.Clear();
        // Templates is emptied with the rest; nothing else in this class writes to it.
        Templates.Clear();
    }

    /// <summary>
    /// Reads a template from its json file.
    /// </summary>
    public static TBase GetTemplateFromFilePath(string aFilePath, ETemplateType aTemplateType, string aBasePath = null)
    {
        // With no base path, the project root is used. TrimEnd strips any trailing characters from
        // the set A, s, e, t rather than the word, so "/Projects/Game/Assets" becomes
        // "/Projects/Game/" and stops at the slash. aFilePath is appended as is, so paths built
        // from the constants above, which start with "Assets/", resolve under the project root.
        if (aBasePath == null)
        {
            aBasePath = Application.dataPath.TrimEnd("Assets".ToCharArray());
        }

        // StreamReader throws FileNotFoundException for a missing file. The using block closes the
        // file even when parsing throws.
        using (StreamReader reader = new StreamReader(aBasePath + aFilePath))
        {
            // Only the first line is read, so a template file must hold all its JSON on one line.
            // A pretty-printed file would pass just its opening brace to the parser, and parsing
            // would fail.
            string json = reader.ReadLine();
            return ConvertJsonToTemplate(json, aTemplateType);
        }
    }

    public static TBase ConvertJsonToTemplate(string aJson, ETemplateType aTemplateType)
    {
        // The target class comes from GetTemplateType, so the template type passed in, not the
        // file, picks the class unless the JSON carries a $type name.
        return (TBase)JsonConvert.DeserializeObject(aJson, GetTemplateType(aTemplateType), GetJsonSettings());
    }

    public static T ConvertJsonToTemplate<T>(string aJson)
    {
        // Generic variant for callers that know the class at compile time; it uses the same
        // settings.
        return JsonConvert.DeserializeObject<T>(aJson, GetJsonSettings());
    }

    public static JsonSerializerSettings GetJsonSettings()
    {
        // A new settings object is built on every call, so a caller may change the returned
        // settings without affecting others. TypeNameHandling.Auto writes a $type name only where
        // a value's class differs from its declared type, and honours such names when reading, so
        // lists of a base class can hold subclasses such as task or tutorial step kinds.
        JsonSerializerSettings settings = new JsonSerializerSettings();
        settings.TypeNameHandling = TypeNameHandling.Auto;
        return settings;
    }

    #region Templates Accessors
    /// <summary>
    /// Cleared by ClearAllTemplates.
    /// </summary>
    public static List<TemplateId> Templates = new List<TemplateId>();
    /// <summary>
    /// Private static singletons, read through the accessors above and replaced by
    /// ExtractAllTemplates, MergeTemplates and AddTemplate. Each starts as an empty object, so
    /// accessors return an empty object rather than null before a load.
    /// </summary>
    private static TGlobalConfig TemplateGlobalConfig = new TGlobalConfig(); 
    private static TVersionsConfig TemplateVersionsConfig = new TVersionsConfig(); 
    private static THangar TemplateHangarConfig = new THangar(); 
    private static TAgency TemplateAgencyConfig = new TAgency(); 
    private static TFactory TemplateFactoryConfig = new TFactory(); 
    private static TSpacemap TemplateSpacemapConfig = new TSpacemap(); 
    private static TVideoConfig TemplateVideoConfig = new TVideoConfig();
    private static TLocalNotifConfig TemplateLocalNotifConfig = new TLocalNotifConfig();
    /// <summary>
    /// Public, so other code can read or change these dictionaries directly without going through
    /// AddTemplate or RemoveTemplate.
    /// </summary>
    public static Dictionary<string, TSkillRollTable> TemplateSkillRollTables = new Dictionary<string, TSkillRollTable>();
    public static Dictionary<string, TAgentTier> TemplateAgentTiers = new Dictionary<string, TAgentTier>();
    public static Dictionary<string, TZone> TemplateZones = new Dictionary<string, TZone>();
    public static Dictionary<string, TSubZone> TemplateSubZones = new Dictionary<string, TSubZone>();
    public static Dictionary<string, TMission> TemplateMissions = new Dictionary<string, TMission>();
    public static Dictionary<string, TStoryMission> TemplateStoryMissions = new Dictionary<string, TStoryMission>();
    public static Dictionary<string, TSituation> TemplateSituations = new Dictionary<string, TSituation>();
    public static Dictionary<string, TChoice> TemplateChoices = new Dictionary<string, TChoice>();
    public static Dictionary<string, TConsequence> TemplateConsequences = new Dictionary<string, TConsequence>();
    /// <summary>
    /// A single dictionary for every item-like kind, so ids must be unique across all of them: a
    /// skill and a currency with the same id cannot both be stored.
    /// </summary>
    public static Dictionary<string, TItem> TemplateItems = new Dictionary<string, TItem>();
    public static Dictionary<string, TRecipe> TemplateRecipes = new Dictionary<string, TRecipe>();
    public static Dictionary<string, TTimedAction> TemplateTimedActions = new Dictionary<string, TTimedAction>();
    public static Dictionary<string, TRace> TemplateRaces = new Dictionary<string, TRace>();
    public static Dictionary<string, TRandomString> TemplateRandomStrings = new Dictionary<string, TRandomString>();
    public static Dictionary<string, TLoot> TemplateLoots = new Dictionary<string, TLoot>();
    public static Dictionary<string, TReputationRewardTable> TemplateReputationRewardTables = new Dictionary<string, TReputationRewardTable>();
    public static Dictionary<string, TBracketCostTable> TemplateBracketCosts = new Dictionary<string, TBracketCostTable>();
    public static Dictionary<string, TItemCategory> TemplateItemCategories = new Dictionary<string, TItemCategory>();
    /// <summary>
    /// A second index over the same TItemCategory objects, keyed by enum. AddTemplate,
    /// RemoveTemplate and ClearAllTemplates each update it together with TemplateItemCategories.
    /// </summary>
    public static Dictionary<EItemCategory, TItemCategory> TemplateItemCategoriesEnum = new Dictionary<EItemCategory, TItemCategory>();
    /// <summary>
    /// A list rather than a dictionary, so the order of addition is kept and duplicates are
    /// possible.
    /// </summary>
    public static List<TDailyRewards> TemplateDailyRewards = new List<TDailyRewards>();
    public static Dictionary<string, TDialogueConfig> TemplateDialogues = new Dictionary<string, TDialogueConfig>();
    public static Dictionary<string, TBaseTask> TemplateBaseTasks = new Dictionary<string, TBaseTask>();
    public static Dictionary<string, TMilestone> TemplateMilestones = new Dictionary<string, TMilestone>();
    public static Dictionary<string, TTransaction> TemplateTransactions = new Dictionary<string, TTransaction>();
    public static Dictionary<string, TGrid> TemplateGrid = new Dictionary<string, TGrid>();
    public static Dictionary<string, TTutorial> TemplateTutorials = new Dictionary<string, TTutorial>();
    public static Dictionary<string, TTutorialStep> TemplateTutorialSteps = new Dictionary<string, TTutorialStep>();
    public static Dictionary<string, TNotification> TemplateNotifications = new Dictionary<string, TNotification>();
    public static Dictionary<string, TBaseLocalNotif> TemplateBaseLocalNotifs = new Dictionary<string, TBaseLocalNotif>();
    public static Dictionary<string, TMerchant> TemplateMerchants = new Dictionary<string, TMerchant>();
    public static Dictionary<string, TTaskDetail> TemplateTaskDetails = new Dictionary<string, TTaskDetail>();
    public static Dictionary<string, TBundle> TemplateBundles = new Dictionary<string, TBundle>();
    public static Dictionary<string, TBattery> TemplateBatteries = new Dictionary<string, TBattery>();
    public static Dictionary<string, TRiskRewardTable> TemplateRiskRewardTables = new Dictionary<string, TRiskRewardTable>();
    public static Dictionary<string, TLootBoxHack> TemplateLootBoxHacks = new Dictionary<string, TLootBoxHack>();

    #endregion Templates Access
    #endregion Config Types

    /// <summary>
    /// Keeps the input order. A null list throws NullReferenceException; an empty one gives an
    /// empty list.
    /// </summary>
    public static List<string> TemplateIdListToStringList(List<TemplateId> aList)
    {
        List<string> result = new List<string>();
        for (int i = 0; i < aList.Count; ++i)
        {
            result.Add(aList[i].Id);
        }
        return result;
    }
    
    /// <summary>
    /// One row of TemplatesInfo, tying a template type to its class, its folder and the dictionary
    /// it is stored in. The dictionary is typed as non-generic IDictionary so dictionaries of
    /// different value types fit in one table. As a result, writes through it are checked at run
    /// time, not at compile time.
    /// </summary>
    private struct TemplateInfo
    {
        public string Path;
        public ETemplateType TemplateType;
        public Type ClassType;
        public IDictionary JsonDict;
        
        public TemplateInfo(ETemplateType aTemplateType, Type aClassType, string aPath, IDictionary aJsonDict)
        {
            Path = aPath;
            TemplateType = aTemplateType;
            ClassType = aClassType;
            JsonDict = aJsonDict;
        }
    }
    /// <summary>
    /// Rows for the kinds that the big switches leave to their default branches; the four lookup
    /// helpers scan it in order. Static field initializers run in textual order, so this table must
    /// stay below the dictionaries it references, or its rows would hold null. ReadOnlyCollection
    /// stops rows from being added or replaced, but the dictionaries they point at remain writable.
    /// A new template kind needs a row here that matches its exact class to be stored, found and
    /// removed without its own case.
    /// </summary>
    private static readonly IList<TemplateInfo> TemplatesInfo = new System.Collections.ObjectModel.ReadOnlyCollection<TemplateInfo>(new []
            {
                new TemplateInfo(ETemplateType.Shuttle,                                typeof(TShuttle),                               TEMPLATE_LOCATION_SHUTTLE,                           TemplateItems),
                new TemplateInfo(ETemplateType.Tutorial, 						 	   typeof(TTutorial), 						 	   TEMPLATE_LOCATION_TUTORIAL, 						   TemplateTutorials),
                new TemplateInfo(ETemplateType.TutorialPlayDialogueStep,               typeof(TTutorialPlayDialogueStep),              TEMPLATE_LOCATION_TUTORIAL_STEP,                     TemplateTutorialSteps),
                new TemplateInfo(ETemplateType.TutorialPlayMovieStep, 				   typeof(TTutorialPlayMovieStep), 				   TEMPLATE_LOCATION_TUTORIAL_STEP, 					TemplateTutorialSteps),
                new TemplateInfo(ETemplateType.TutorialUiHelpStep, 					   typeof(TTutorialUiHelpStep), 				   TEMPLATE_LOCATION_TUTORIAL_STEP, 					TemplateTutorialSteps),
                new TemplateInfo(ETemplateType.TutorialChangeScreenStep, 			   typeof(TTutorialChangeScreenStep), 			   TEMPLATE_LOCATION_TUTORIAL_STEP, 					TemplateTutorialSteps),
                new TemplateInfo(ETemplateType.TutorialCustomizeMenusStep, 			   typeof(TTutorialCustomizeMenusStep), 		   TEMPLATE_LOCATION_TUTORIAL_STEP, 					TemplateTutorialSteps),
                new TemplateInfo(ETemplateType.TutorialSpawnShipStep, 				   typeof(TTutorialSpawnShipStep), 				   TEMPLATE_LOCATION_TUTORIAL_STEP, 					TemplateTutorialSteps),
                new TemplateInfo(ETemplateType.TutorialUnlockSubzonesStep, 			   typeof(TTutorialUnlockSubzonesStep), 		   TEMPLATE_LOCATION_TUTORIAL_STEP, 					TemplateTutorialSteps),
                new TemplateInfo(ETemplateType.TutorialLockSubzonesStep, 			   typeof(TTutorialLockSubzonesStep), 			   TEMPLATE_LOCATION_TUTORIAL_STEP, 					TemplateTutorialSteps),
                new TemplateInfo(ETemplateType.TutorialOpenPanelStep, 				   typeof(TTutorialOpenPanelStep), 				   TEMPLATE_LOCATION_TUTORIAL_STEP, 					TemplateTutorialSteps),
                new TemplateInfo(ETemplateType.TutorialMoveShipStep, 				   typeof(TTutorialMoveShipStep), 				   TEMPLATE_LOCATION_TUTORIAL_STEP, 					TemplateTutorialSteps),
                new TemplateInfo(ETemplateType.TutorialRecallShipStep, 				   typeof(TTutorialRecallShipStep), 			   TEMPLATE_LOCATION_TUTORIAL_STEP, 					TemplateTutorialSteps),
                new TemplateInfo(ETemplateType.TutorialSetActiveStep, 				   typeof(TTutorialSetActiveStep), 				   TEMPLATE_LOCATION_TUTORIAL_STEP, 					TemplateTutorialSteps),
                new TemplateInfo(ETemplateType.TutorialSpaceMapCameraConfigStep, 	   typeof(TTutorialSpaceMapCameraConfigStep), 	   TEMPLATE_LOCATION_TUTORIAL_STEP, 					TemplateTutorialSteps),
                new TemplateInfo(ETemplateType.TutorialPlaceRaceStep, 				   typeof(TTutorialPlaceRaceStep), 				   TEMPLATE_LOCATION_TUTORIAL_STEP, 					TemplateTutorialSteps),
                new TemplateInfo(ETemplateType.TutorialSetTimeLineStep,                typeof(TTutorialSetTimeLineStep), 	           TEMPLATE_LOCATION_TUTORIAL_STEP, 					TemplateTutorialSteps),
                new TemplateInfo(ETemplateType.TutorialMaxProductionsStep, 	           typeof(TTutorialMaxProductionsAtPosStep),       TEMPLATE_LOCATION_TUTORIAL_STEP, 					TemplateTutorialSteps),
                new TemplateInfo(ETemplateType.TutorialWaitForTimedAction, 	           typeof(TTutorialWaitForTimedAction),		       TEMPLATE_LOCATION_TUTORIAL_STEP, 					TemplateTutorialSteps),
                new TemplateInfo(ETemplateType.TutorialSpaceMapConfig,                 typeof(TTutorialSpaceMapConfig),                TEMPLATE_LOCATION_TUTORIAL_STEP,                     TemplateTutorialSteps),
                new TemplateInfo(ETemplateType.TutorialSetTimedAction,                 typeof(TTutorialSetTimedAction),                TEMPLATE_LOCATION_TUTORIAL_STEP,                     TemplateTutorialSteps),
                new TemplateInfo(ETemplateType.TutorialEnsureRaceDiscovery,            typeof(TTutorialEnsureRaceDiscovery),           TEMPLATE_LOCATION_TUTORIAL_STEP,                     TemplateTutorialSteps),
                new TemplateInfo(ETemplateType.TutorialEnsureItemQuantity,             typeof(TTutorialEnsureItemQuantity),            TEMPLATE_LOCATION_TUTORIAL_STEP,                     TemplateTutorialSteps),
                new TemplateInfo(ETemplateType.TutorialSetSubZoneDataStep,             typeof(TTutorialSetSubZoneDataStep),            TEMPLATE_LOCATION_TUTORIAL_STEP,                     TemplateTutorialSteps),
                new TemplateInfo(ETemplateType.TutorialWaitScreenStep,                 typeof(TTutorialWaitScreenStep),                TEMPLATE_LOCATION_TUTORIAL_STEP,                     TemplateTutorialSteps),
                new TemplateInfo(ETemplateType.TutorialWaitSubScreenStep,              typeof(TTutorialWaitSubScreenStep),             TEMPLATE_LOCATION_TUTORIAL_STEP,                     TemplateTutorialSteps),
                new TemplateInfo(ETemplateType.TutorialFocusCarouselElement,           typeof(TTutorialFocusCarouselElement),          TEMPLATE_LOCATION_TUTORIAL_STEP,                     TemplateTutorialSteps),
                new TemplateInfo(ETemplateType.TutorialPauseTimedAction,               typeof(TTutorialPauseTimedAction),              TEMPLATE_LOCATION_TUTORIAL_STEP,                     TemplateTutorialSteps),
                new TemplateInfo(ETemplateType.TutorialCloseScreenStep,                typeof(TTutorialCloseScreenStep),               TEMPLATE_LOCATION_TUTORIAL_STEP,                     TemplateTutorialSteps),
                new TemplateInfo(ETemplateType.TutorialOpenScreenStep,                 typeof(TTutorialOpenScreenStep),                TEMPLATE_LOCATION_TUTORIAL_STEP,                     TemplateTutorialSteps),
                new TemplateInfo(ETemplateType.TutorialGatherIfNeedBe,                 typeof(TTutorialGatherIfNeedBe),                TEMPLATE_LOCATION_TUTORIAL_STEP,                     TemplateTutorialSteps),
                new TemplateInfo(ETemplateType.TutorialSetSpacemapCameraLimit,	       typeof(TTutorialSetCameraLimit),		           TEMPLATE_LOCATION_TUTORIAL_STEP, 					TemplateTutorialSteps),
                new TemplateInfo(ETemplateType.TutorialPlaySound,	                   typeof(TTutorialPlaySound),      	           TEMPLATE_LOCATION_TUTORIAL_STEP, 					TemplateTutorialSteps),
                new TemplateInfo(ETemplateType.TutorialClickElement,                   typeof(TTutorialClickElement),      	           TEMPLATE_LOCATION_TUTORIAL_STEP, 					TemplateTutorialSteps),
                new TemplateInfo(ETemplateType.TutorialWaitTaskCompleted,	           typeof(TTutorialWaitForTaskCompleted),           TEMPLATE_LOCATION_TUTORIAL_STEP, 					TemplateTutorialSteps),
                new TemplateInfo(ETemplateType.TutorialChangeEnergy,	               typeof(TTutorialChangeEnergyStep),               TEMPLATE_LOCATION_TUTORIAL_STEP, 					TemplateTutorialSteps),
                new TemplateInfo(ETemplateType.StoryMission,						   typeof(TStoryMission),						   TEMPLATE_LOCATION_STORY_MISSION, 				   TemplateStoryMissions),
                new TemplateInfo(ETemplateType.Merchant, 							   typeof(TMerchant), 							   TEMPLATE_LOCATION_MERCHANT,                          TemplateMerchants),
                new TemplateInfo(ETemplateType.TaskDetail,                             typeof(TTaskDetail),                     	   TEMPLATE_LOCATION_TASK_DETAIL,                       TemplateTaskDetails),
                new TemplateInfo(ETemplateType.LocalNotifSimple,                       typeof(TLocalNotifSimple),                      TEMPLATE_LOCATION_LOCAL_NOTIFICATION,                TemplateBaseLocalNotifs),
                new TemplateInfo(ETemplateType.LocalNotifLaunchReminder, 		       typeof(TLocalNotifLaunchReminder),              TEMPLATE_LOCATION_LOCAL_NOTIFICATION,                TemplateBaseLocalNotifs),
                new TemplateInfo(ETemplateType.Bundle,                                 typeof(TBundle),                                TEMPLATE_LOCATION_BUNDLE,                            TemplateBundles),
                new TemplateInfo(ETemplateType.LootBox, 					           typeof(TLootBox), 					    	   TEMPLATE_LOCATION_LOOTBOX, 						   TemplateItems),
                new TemplateInfo(ETemplateType.LootBoxHack,                            typeof(TLootBoxHack), 	    		           TEMPLATE_LOCATION_LOOTBOXHACK, 					   TemplateLootBoxHacks),
                new TemplateInfo(ETemplateType.Battery,                                typeof(TBattery),               TEMPLATE_LOCATION_BATTERY,                           TemplateBatteries),
                new TemplateInfo(ETemplateType.RiskRewardTable,                        typeof(TRiskRewardTable),           TEMPLATE_LOCATION_RISKTABLE,                         TemplateRiskRewardTables),
                new TemplateInfo(ETemplateType.AgentTierReward,                                typeof(TAgentTierReward),           TEMPLATE_LOCATION_AGENTTIER_REWARD,                         TemplateItems),
            });
}
