/*
 * Keeps a single scene instance as a static registry of the game's managers and modules. Each
 * manager assigns itself once through its static setter, as FontManager.Register does for Font. On
 * a second assignment, a setter keeps the first value and either logs a warning or throws. Most
 * getters run ForceInit on a manager whose IsInit is still false before returning it, so a caller
 * can use a manager whose own start-up has not reached that point. Awake fixes the instance and
 * subscribes to culture changes, which are then relayed through CDCore as CULTURE_CHANGE reports.
 */
using UnityEngine;

/// <summary>
/// There must be exactly one instance, and it must wake before any manager registers, because every
/// setter writes through s_Instance without checking it.
/// </summary>
public class Manager : MonoBehaviour
{
  /// <summary>
  /// Set only in InitializeSingleton. Every static property except Error reads through it with no
  /// null check, so those properties need Awake to have run first.
  /// </summary>
  static Manager s_Instance = null;

  /// <summary>
  /// Each field backs one static property below and is written only while it is still null. A later
  /// non-null assignment never replaces it.
  /// </summary>
  CDCore m_CdCore;
  /// <summary>
  /// These fields carry no serialization attribute and are private, so Unity does not fill them
  /// from the scene; only the static setters do.
  /// </summary>
  InputManager m_InputManager;
  PatternManager m_PatternManager;
  UpdateManager m_UpdateManager;
  SocialNetworkManager m_SocialNetworkManager;
  SaveManager m_SaveManager;
  IAPManager m_IAPManager;
  AdManager m_AdManager;
  ScreenManager m_ScreenManager;
  InventoryManager m_InventoryManager;
  TimeManager m_TimeManager;
  NotificationManager m_NotificationManager;
  LocalNotificationManager m_LocalNotificationManager;
  PoolManager m_PoolManager;
  LocalizationLoader m_LocalizationLoader;
  TimedActionManager m_TimedActionManager;
  SpaceMapManager m_SpaceMapManager;
  ApplicationManager m_ApplicationManager;
  BuildInfoManager m_BuildInfoManager;
  PlayerProfileManager m_PlayerProfileManager;
  GridManager m_GridManager;
  AlphaManager m_AlphaManager;
  AssetBundleManager m_AssetBundleManager;
  ResourceManager m_ResourceManager;
  MissionManager m_MissionManager;
  AchievementManager m_AchievementManager;
  ObjectiveManager m_ObjectiveManager;
  AssetDictionaryManager m_AssetDictionaryManager;
  AudioManager m_AudioManager;
  VideoManager m_VideoManager;
  TutorialManager m_TutorialManager;
  DailyLoginManager m_DailyLoginManager;
  MaterialManager m_MaterialManager;
  EventTrackingManager m_EventTrackingManager;
  PushNotificationManager m_PushNotificationManager;
  FontManager m_FontManager;
  FxManager m_FXManager;
  ValerianBackButtonManager m_BackButtonManager;
  RaceManager m_RaceManager;
  BadgeManager m_BadgeManager;
  FeaturesUnlockManager m_FeaturesUnlockManager;
  PingServerManager m_PingServerManager;
  DeepLinkManager m_DeepLinkManager;
  LiveEventManager m_LiveEventManager;
  ConfigModule m_ConfigModule;
  ShopModule m_ShopModule;
  ClusterManager m_ClusterManager;
  LoadingModule m_LoadingModule;
  com.selrinex.Valerian.Error.ErrorManager m_ErrorManager;

  /// <summary>
  /// DestroyManagers destroys whatever GameObject is stored here. Nothing in this class sets it.
  /// </summary>
  public static GameObject ManagersContainer { get; set; }

  /// <summary>
  /// Unlike most getters, this one returns null while no CDCore has registered instead of
  /// dereferencing the field. OnCultureChange depends on that to skip the report before
  /// registration.
  /// </summary>
  public static CDCore CDCore
  {
    get
    {
      if (s_Instance.m_CdCore != null)
      {
        if (!s_Instance.m_CdCore.IsInit)
        {
          // ForceInit runs on each read until IsInit turns true, so the first component that reads
          // CDCore early drives its initialisation.
          s_Instance.m_CdCore.ForceInit();
        }
        return s_Instance.m_CdCore;
      }

      return null;
    }
    set
    {
      // A second CDCore is ignored with a warning, and the first stays in place.
      if (s_Instance.m_CdCore != null)
      {
        Debug.LogWarning("Trying to Set CDCore more than once");
      }
      else
      {
        s_Instance.m_CdCore = value;
      }
    }
  }

  /// <summary>
  /// Getters of this shape read the field directly. Reading one before its manager has registered
  /// throws NullReferenceException rather than returning null.
  /// </summary>
  public static InputManager Input
  {
    get
    {
      if (!s_Instance.m_InputManager.IsInit)
      {
        s_Instance.m_InputManager.ForceInit();
      }
      return s_Instance.m_InputManager;
    }
    set
    {
      // Input, Pattern and PushNotification warn on a second assignment and keep the first
      // instance, so a duplicate manager carries on running unregistered.
      if (s_Instance.m_InputManager != null)
      {
        Debug.LogWarning("Trying to Set InputManager more than once");
      }
      else
      {
        s_Instance.m_InputManager = value;
      }
    }
  }

  public static PatternManager Pattern
  {
    get
    {
      if (!s_Instance.m_PatternManager.IsInit)
      {
        s_Instance.m_PatternManager.ForceInit();
      }
      return s_Instance.m_PatternManager;
    }
    set
    {
      if (s_Instance.m_PatternManager != null)
      {
        Debug.LogWarning("Trying to Set PatternManager more than once");
      }
      else
      {
        s_Instance.m_PatternManager = value;
      }
    }
  }

  public static PushNotificationManager PushNotification
  {
    get
    {
      if (!s_Instance.m_PushNotificationManager.IsInit)
      {
        s_Instance.m_PushNotificationManager.ForceInit();
      }
      return s_Instance.m_PushNotificationManager;
    }
    set
    {
      if (s_Instance.m_PushNotificationManager != null)
      {
        Debug.LogWarning("Trying to Set PushNotificationManager more than once");
      }
      else
      {
        s_Instance.m_PushNotificationManager = value;
      }
    }
  }

  /// <summary>
  /// From Update through Pool, a second assignment throws, and the exception reaches whichever
  /// caller tried to register the duplicate.
  /// </summary>
  public static UpdateManager Update
  {
    get
    {
      if (!s_Instance.m_UpdateManager.IsInit)
      {
        s_Instance.m_UpdateManager.ForceInit();
      }
      return s_Instance.m_UpdateManager;
    }
    set
    {
      if (s_Instance.m_UpdateManager != null)
      {
        // Update, SocialNetwork, Save, IAP, Ad, Screen and Inventory throw the same message text,
        // so only the stack trace shows which setter collided.
        throw new System.Exception("Already instantiated manager");
      }
      else
      {
        s_Instance.m_UpdateManager = value;
      }
    }
  }

  public static SocialNetworkManager SocialNetwork
  {
    get
    {
      if (!s_Instance.m_SocialNetworkManager.IsInit)
      {
        s_Instance.m_SocialNetworkManager.ForceInit();
      }
      return s_Instance.m_SocialNetworkManager;
    }
    set
    {
      if (s_Instance.m_SocialNetworkManager != null)
      {
        throw new System.Exception("Already instantiated manager");
      }
      else
      {
        s_Instance.m_SocialNetworkManager = value;
      }
    }
  }

  /// <summary>
  /// Null-checked in the same way as CDCore: until a SaveManager registers, this returns null
  /// instead of throwing, and callers must test for that.
  /// </summary>
  public static SaveManager Save
  {
    get
    {
      if (s_Instance.m_SaveManager != null)
      {
        if (!s_Instance.m_SaveManager.IsInit)
        {
          s_Instance.m_SaveManager.ForceInit();
        }
        return s_Instance.m_SaveManager;
      }

      return null;
    }
    set
    {
      if (s_Instance.m_SaveManager != null)
      {
        throw new System.Exception("Already instantiated manager");
      }
      else
      {
        s_Instance.m_SaveManager = value;
      }
    }
  }

  public static IAPManager IAP
  {
    get
    {
      if (!s_Instance.m_IAPManager.IsInit)
      {
        s_Instance.m_IAPManager.ForceInit();
      }
      return s_Instance.m_IAPManager;
    }
    set
    {
      if (s_Instance.m_IAPManager != null)
      {
        throw new System.Exception("Already instantiated manager");
      }
      else
      {
        s_Instance.m_IAPManager = value;
      }
    }
  }

  public static AdManager Ad
  {
    get
    {
      if (!s_Instance.m_AdManager.IsInit)
      {
        s_Instance.m_AdManager.ForceInit();
      }
      return s_Instance.m_AdManager;
    }
    set
    {
      if (s_Instance.m_AdManager != null)
      {
        throw new System.Exception("Already instantiated manager");
      }
      else
      {
        s_Instance.m_AdManager = value;
      }
    }
  }

  public static ScreenManager Screen
  {
    get
    {
      if (!s_Instance.m_ScreenManager.IsInit)
      {
        s_Instance.m_ScreenManager.ForceInit();
      }
      return s_Instance.m_ScreenManager;
    }
    set
    {
      if (s_Instance.m_ScreenManager != null)
      {
        throw new System.Exception("Already instantiated manager");
      }
      else
      {
        s_Instance.m_ScreenManager = value;
      }
    }
  }

  public static InventoryManager Inventory
  {
    get
    {
      if (!s_Instance.m_InventoryManager.IsInit)
      {
        s_Instance.m_InventoryManager.ForceInit();
      }
      return s_Instance.m_InventoryManager;
    }
    set
    {
      if (s_Instance.m_InventoryManager != null)
      {
        throw new System.Exception("Already instantiated manager");
      }
      else
      {
        s_Instance.m_InventoryManager = value;
      }
    }
  }

  /// <summary>
  /// Inside Manager, names such as Time, Input, Screen, Application, Material, Audio, Resource and
  /// Update resolve to these properties before any UnityEngine type of the same name. Code added
  /// here must qualify the Unity type to reach it.
  /// </summary>
  public static TimeManager Time
  {
    get
    {
      if (!s_Instance.m_TimeManager.IsInit)
      {
        s_Instance.m_TimeManager.ForceInit();
      }
      return s_Instance.m_TimeManager;
    }
    set
    {
      if (s_Instance.m_TimeManager != null)
      {
        // Time, Notification, LocalNotification and Pool each name their manager in the exception
        // message.
        throw new System.Exception("Already instantiated TIme Manager");
      }
      else
      {
        s_Instance.m_TimeManager = value;
      }
    }
  }

  public static NotificationManager Notification
  {
    get
    {
      if (!s_Instance.m_NotificationManager.IsInit)
      {
        s_Instance.m_NotificationManager.ForceInit();
      }
      return s_Instance.m_NotificationManager;
    }
    set
    {
      if (s_Instance.m_NotificationManager != null)
      {
        throw new System.Exception("Already instantiated Notification Manager");
      }
      else
      {
        s_Instance.m_NotificationManager = value;
      }
    }
  }

  public static LocalNotificationManager LocalNotification
  {
    get
    {
      if (!s_Instance.m_LocalNotificationManager.IsInit)
      {
        s_Instance.m_LocalNotificationManager.ForceInit();
      }
      return s_Instance.m_LocalNotificationManager;
    }
    set
    {
      if (s_Instance.m_LocalNotificationManager != null)
      {
        throw new System.Exception("Already instantiated LocalNotification Manager");
      }
      else
      {
        s_Instance.m_LocalNotificationManager = value;
      }
    }
  }

  public static PoolManager Pool
  {
    get
    {
      if (!s_Instance.m_PoolManager.IsInit)
      {
        s_Instance.m_PoolManager.ForceInit();
      }
      return s_Instance.m_PoolManager;
    }
    set
    {
      if (s_Instance.m_PoolManager != null)
      {
        throw new System.Exception("Already instantiated PoolManager");
      }
      else
      {
        s_Instance.m_PoolManager = value;
      }
    }
  }

  /// <summary>
  /// The only manager getter that returns the field as it is, with no ForceInit and no IsInit
  /// check. A caller may receive a loader that is not initialised, or null before registration.
  /// </summary>
  public static LocalizationLoader LocalizationLoader
  {
    get
    {
      return s_Instance.m_LocalizationLoader;
    }
    set
    {
      if (s_Instance.m_LocalizationLoader != null)
      {
        throw new System.Exception("Already instantiated LocalizationLoader");
      }
      else
      {
        s_Instance.m_LocalizationLoader = value;
      }
    }
  }

  /// <summary>
  /// TimedAction through Resource throw a generic message, so the stack trace is again the only way
  /// to tell which registration collided.
  /// </summary>
  public static TimedActionManager TimedAction
  {
    get
    {
      if (!s_Instance.m_TimedActionManager.IsInit)
      {
        s_Instance.m_TimedActionManager.ForceInit();
      }
      return s_Instance.m_TimedActionManager;
    }
    set
    {
      if (s_Instance.m_TimedActionManager != null)
      {
        throw new System.Exception("Already instantiated");
      }
      else
      {
        s_Instance.m_TimedActionManager = value;
      }
    }
  }

  public static SpaceMapManager SpaceMap
  {
    get
    {
      if (!s_Instance.m_SpaceMapManager.IsInit)
      {
        s_Instance.m_SpaceMapManager.ForceInit();
      }
      return s_Instance.m_SpaceMapManager;
    }
    set
    {
      if (s_Instance.m_SpaceMapManager != null)
      {
        throw new System.Exception("Already instantiated");
      }
      else
      {
        s_Instance.m_SpaceMapManager = value;
      }
    }
  }

  public static ApplicationManager Application
  {
    get
    {
      if (!s_Instance.m_ApplicationManager.IsInit)
      {
        s_Instance.m_ApplicationManager.ForceInit();
      }
      return s_Instance.m_ApplicationManager;
    }
    set
    {
      if (s_Instance.m_ApplicationManager != null)
      {
        throw new System.Exception("Already instantiated");
      }
      else
      {
        s_Instance.m_ApplicationManager = value;
      }
    }
  }

  public static PlayerProfileManager Profile
  {
    get
    {
      if (!s_Instance.m_PlayerProfileManager.IsInit)
      {
        s_Instance.m_PlayerProfileManager.ForceInit();
      }
      return s_Instance.m_PlayerProfileManager;
    }
    set
    {
      if (s_Instance.m_PlayerProfileManager != null)
      {
        throw new System.Exception("Already instantiated");
      }
      else
      {
        s_Instance.m_PlayerProfileManager = value;
      }
    }
  }

  public static BuildInfoManager BuildInfo
  {
    get
    {
      if (!s_Instance.m_BuildInfoManager.IsInit)
      {
        s_Instance.m_BuildInfoManager.ForceInit();
      }
      return s_Instance.m_BuildInfoManager;
    }
    set
    {
      if (s_Instance.m_BuildInfoManager != null)
      {
        throw new System.Exception("Already instantiated");
      }
      else
      {
        s_Instance.m_BuildInfoManager = value;
      }
    }
  }

  public static ResourceManager Resource
  {
    get
    {
      if (!s_Instance.m_ResourceManager.IsInit)
      {
        s_Instance.m_ResourceManager.ForceInit();
      }
      return s_Instance.m_ResourceManager;
    }
    set
    {
      if (s_Instance.m_ResourceManager != null)
      {
        throw new System.Exception("Already instantiated");
      }
      else
      {
        s_Instance.m_ResourceManager = value;
      }
    }
  }

  /// <summary>
  /// From Mission through LiveEvent, a duplicate assignment goes back to a logged warning that
  /// keeps the first instance.
  /// </summary>
  public static MissionManager Mission
  {
    get
    {
      if (!s_Instance.m_MissionManager.IsInit)
      {
        s_Instance.m_MissionManager.ForceInit();
      }
      return s_Instance.m_MissionManager;
    }
    set
    {
      if (s_Instance.m_MissionManager != null)
      {
        Debug.LogWarning("Trying to Set MissionManager more than once");
      }
      else
      {
        s_Instance.m_MissionManager = value;
      }
    }
  }

  public static AchievementManager Achievement
  {
    get
    {
      if (!s_Instance.m_AchievementManager.IsInit)
      {
        s_Instance.m_AchievementManager.ForceInit();
      }
      return s_Instance.m_AchievementManager;
    }
    set
    {
      if (s_Instance.m_AchievementManager != null)
      {
        Debug.LogWarning("Trying to Set AchievementManager more than once");
      }
      else
      {
        s_Instance.m_AchievementManager = value;
      }
    }
  }

  public static ObjectiveManager Objective
  {
    get
    {
      if (!s_Instance.m_ObjectiveManager.IsInit)
      {
        s_Instance.m_ObjectiveManager.ForceInit();
      }
      return s_Instance.m_ObjectiveManager;
    }
    set
    {
      if (s_Instance.m_ObjectiveManager != null)
      {
        Debug.LogWarning("Trying to Set ObjectiveManager more than once");
      }
      else
      {
        s_Instance.m_ObjectiveManager = value;
      }
    }
  }

  public static AssetDictionaryManager AssetDictionary
  {
    get
    {
      if (!s_Instance.m_AssetDictionaryManager.IsInit)
      {
        s_Instance.m_AssetDictionaryManager.ForceInit();
      }
      return s_Instance.m_AssetDictionaryManager;
    }
    set
    {
      if (s_Instance.m_AssetDictionaryManager != null)
      {
        Debug.LogWarning("Trying to Set AssetDictionaryManager more than once");
      }
      else
      {
        s_Instance.m_AssetDictionaryManager = value;
      }
    }
  }

  public static AudioManager Audio
  {
    get
    {
      if (!s_Instance.m_AudioManager.IsInit)
      {
        s_Instance.m_AudioManager.ForceInit();
      }
      return s_Instance.m_AudioManager;
    }
    set
    {
      if (s_Instance.m_AudioManager != null)
      {
        Debug.LogWarning("Trying to Set AudioManager more than once");
      }
      else
      {
        s_Instance.m_AudioManager = value;
      }
    }
  }

  public static VideoManager Video
  {
    get
    {
      if (!s_Instance.m_VideoManager.IsInit)
      {
        s_Instance.m_VideoManager.ForceInit();
      }
      return s_Instance.m_VideoManager;
    }
    set
    {
      if (s_Instance.m_VideoManager != null)
      {
        Debug.LogWarning("Trying to Set VideoManager more than once");
      }
      else
      {
        s_Instance.m_VideoManager = value;
      }
    }
  }

  public static TutorialManager Tutorial
  {
    get
    {
      if (!s_Instance.m_TutorialManager.IsInit)
      {
        s_Instance.m_TutorialManager.ForceInit();
      }
      return s_Instance.m_TutorialManager;
    }
    set
    {
      if (s_Instance.m_TutorialManager != null)
      {
        Debug.LogWarning("Trying to Set TutorialManager more than once");
      }
      else
      {
        s_Instance.m_TutorialManager = value;
      }
    }
  }

  public static DailyLoginManager DailyLogin
  {
    get
    {
      if (!s_Instance.m_DailyLoginManager.IsInit)
      {
        s_Instance.m_DailyLoginManager.ForceInit();
      }
      return s_Instance.m_DailyLoginManager;
    }
    set
    {
      if (s_Instance.m_DailyLoginManager != null)
      {
        Debug.LogWarning("Trying to Set DailyLogin more than once");
      }
      else
      {
        s_Instance.m_DailyLoginManager = value;
      }
    }
  }

  public static MaterialManager Material
  {
    get
    {
      if (!s_Instance.m_MaterialManager.IsInit)
      {
        s_Instance.m_MaterialManager.ForceInit();
      }
      return s_Instance.m_MaterialManager;
    }
    set
    {
      if (s_Instance.m_MaterialManager != null)
      {
        Debug.LogWarning("Trying to Set MaterialManager more than once");
      }
      else
      {
        s_Instance.m_MaterialManager = value;
      }
    }
  }

  /// <summary>
  /// FontManager.Register assigns itself here before its Init coroutine runs. A read in between
  /// triggers ForceInit if IsInit is still false.
  /// </summary>
  public static FontManager Font
  {
    get
    {
      if (!s_Instance.m_FontManager.IsInit)
      {
        s_Instance.m_FontManager.ForceInit();
      }
      return s_Instance.m_FontManager;
    }
    set
    {
      if (s_Instance.m_FontManager != null)
      {
        Debug.LogWarning("Trying to Set FontManager more than once");
      }
      else
      {
        s_Instance.m_FontManager = value;
      }
    }
  }

  public static FxManager FXManager
  {
    get
    {
      if (!s_Instance.m_FXManager.IsInit)
      {
        s_Instance.m_FXManager.ForceInit();
      }
      return s_Instance.m_FXManager;
    }
    set
    {
      if (s_Instance.m_FXManager != null)
      {
        Debug.LogWarning("Trying to Set FXManager more than once");
      }
      else
      {
        s_Instance.m_FXManager = value;
      }
    }
  }

  public static ValerianBackButtonManager BackButtonManager
  {
    get
    {
      if (!s_Instance.m_BackButtonManager.IsInit)
      {
        s_Instance.m_BackButtonManager.ForceInit();
      }
      return s_Instance.m_BackButtonManager;
    }
    set
    {
      if (s_Instance.m_BackButtonManager != null)
      {
        Debug.LogWarning("Trying to Set BackButtonManager more than once");
      }
      else
      {
        s_Instance.m_BackButtonManager = value;
      }
    }
  }

  public static EventTrackingManager EventTracking
  {
    get
    {
      if (!s_Instance.m_EventTrackingManager.IsInit)
      {
        s_Instance.m_EventTrackingManager.ForceInit();
      }
      return s_Instance.m_EventTrackingManager;
    }
    set
    {
      if (s_Instance.m_EventTrackingManager != null)
      {
        Debug.LogWarning("Trying to Set Event Tracling Manager more than once");
      }
      else
      {
        s_Instance.m_EventTrackingManager = value;
      }
    }
  }


  /// <summary>
  /// Property order differs from field order. Neither affects registration or lookup, since each
  /// property touches only its own field.
  /// </summary>
  public static LiveEventManager LiveEvent
  {
    get
    {
      if (!s_Instance.m_LiveEventManager.IsInit)
      {
        s_Instance.m_LiveEventManager.ForceInit();
      }
      return s_Instance.m_LiveEventManager;
    }
    set
    {
      if (s_Instance.m_LiveEventManager != null)
      {
        Debug.LogWarning("Trying to Set Live Event Manager more than once");
      }
      else
      {
        s_Instance.m_LiveEventManager = value;
      }
    }
  }

  /// <summary>
  /// These setters throw without an else branch. Because the throw leaves the setter, the
  /// assignment below runs only when the field was null, which matches the if/else form above.
  /// </summary>
  public static GridManager Grid
  {
    get
    {
      if (!s_Instance.m_GridManager.IsInit)
      {
        s_Instance.m_GridManager.ForceInit();
      }
      return s_Instance.m_GridManager;
    }
    set
    {
      if (s_Instance.m_GridManager != null)
      {
        throw new System.Exception("Already instantiated module");
      }
      s_Instance.m_GridManager = value;
    }
  }

  public static AlphaManager AlphaManager
  {
    get
    {
      if (!s_Instance.m_AlphaManager.IsInit)
      {
        s_Instance.m_AlphaManager.ForceInit();
      }
      return s_Instance.m_AlphaManager;
    }
    set
    {
      if (s_Instance.m_AlphaManager != null)
      {
        throw new System.Exception("Already instantiated module");
      }
      s_Instance.m_AlphaManager = value;
    }
  }

  public static AssetBundleManager AssetBundleManager
  {
    get
    {
      if (!s_Instance.m_AssetBundleManager.IsInit)
      {
        s_Instance.m_AssetBundleManager.ForceInit();
      }
      return s_Instance.m_AssetBundleManager;
    }
    set
    {
      if (s_Instance.m_AssetBundleManager != null)
      {
        throw new System.Exception("Already instantiated module");
      }
      s_Instance.m_AssetBundleManager = value;
    }
  }

  /// <summary>
  /// Race, Badge, FeaturesUnlock, PingServerManager and DeepLinkManager name their type in the
  /// exception. Grid, AlphaManager, AssetBundleManager, ConfigModule and ShopModule share one
  /// generic module message.
  /// </summary>
  public static RaceManager Race
  {
    get
    {
      if (!s_Instance.m_RaceManager.IsInit)
      {
        s_Instance.m_RaceManager.ForceInit();
      }
      return s_Instance.m_RaceManager;
    }
    set
    {
      if (s_Instance.m_RaceManager != null)
      {
        throw new System.Exception("Already instantiated RaceManager");
      }
      s_Instance.m_RaceManager = value;
    }
  }

  public static BadgeManager Badge
  {
    get
    {
      if (!s_Instance.m_BadgeManager.IsInit)
      {
        s_Instance.m_BadgeManager.ForceInit();
      }
      return s_Instance.m_BadgeManager;
    }
    set
    {
      if (s_Instance.m_BadgeManager != null)
      {
        throw new System.Exception("Already instantiated BadgeManager");
      }
      s_Instance.m_BadgeManager = value;
    }
  }

  public static FeaturesUnlockManager FeaturesUnlock
  {
    get
    {
      if (!s_Instance.m_FeaturesUnlockManager.IsInit)
      {
        s_Instance.m_FeaturesUnlockManager.ForceInit();
      }
      return s_Instance.m_FeaturesUnlockManager;
    }
    set
    {
      if (s_Instance.m_FeaturesUnlockManager != null)
      {
        throw new System.Exception("Already instantiated FeaturesUnlockManager");
      }
      s_Instance.m_FeaturesUnlockManager = value;
    }
  }

  /// <summary>
  /// Modules go through the same registry as managers: one assignment through the setter, then
  /// ForceInit on the first read if IsInit is still false.
  /// </summary>
  public static ConfigModule ConfigModule
  {
    get
    {
      if (!s_Instance.m_ConfigModule.IsInit)
      {
        s_Instance.m_ConfigModule.ForceInit();
      }
      return s_Instance.m_ConfigModule;
    }
    set
    {
      if (s_Instance.m_ConfigModule != null)
      {
        throw new System.Exception("Already instantiated module");
      }
      s_Instance.m_ConfigModule = value;
    }
  }


  public static ShopModule ShopModule
  {
    get
    {
      if (!s_Instance.m_ShopModule.IsInit)
      {
        s_Instance.m_ShopModule.ForceInit();
      }
      return s_Instance.m_ShopModule;
    }
    set
    {
      if (s_Instance.m_ShopModule != null)
      {
        throw new System.Exception("Already instantiated module");
      }
      s_Instance.m_ShopModule = value;
    }
  }

  public static ClusterManager Cluster
  {
    get
    {
      if (!s_Instance.m_ClusterManager.IsInit)
      {
        s_Instance.m_ClusterManager.ForceInit();
      }
      return s_Instance.m_ClusterManager;
    }
    set
    {
      if (s_Instance.m_ClusterManager != null)
      {
        throw new System.Exception("Already instantiated ClusterModule");
      }
      s_Instance.m_ClusterManager = value;
    }
  }

  /// <summary>
  /// The message text is shared with Cluster, so the stack trace tells the two apart.
  /// </summary>
  public static LoadingModule Loading
  {
    get
    {
      if (!s_Instance.m_LoadingModule.IsInit)
      {
        s_Instance.m_LoadingModule.ForceInit();
      }
      return s_Instance.m_LoadingModule;
    }
    set
    {
      if (s_Instance.m_LoadingModule != null)
      {
        throw new System.Exception("Already instantiated ClusterModule");
      }
      s_Instance.m_LoadingModule = value;
    }
  }

  public static PingServerManager PingServerManager
  {
    get
    {
      if (!s_Instance.m_PingServerManager.IsInit)
      {
        s_Instance.m_PingServerManager.ForceInit();
      }
      return s_Instance.m_PingServerManager;
    }
    set
    {
      if (s_Instance.m_PingServerManager != null)
      {
        throw new System.Exception("Already instantiated PingServer Manager");
      }
      s_Instance.m_PingServerManager = value;
    }
  }

  public static DeepLinkManager DeepLinkManager
  {
    get
    {
      if (!s_Instance.m_DeepLinkManager.IsInit)
      {
        s_Instance.m_DeepLinkManager.ForceInit();
      }
      return s_Instance.m_DeepLinkManager;
    }
    set
    {
      if (s_Instance.m_DeepLinkManager != null)
      {
        throw new System.Exception("Already instantiated DeepLink Manager");
      }
      s_Instance.m_DeepLinkManager = value;
    }
  }  
  /// <summary>
  /// The error module that the game's Debug logs through. Null until it registers (or before the
  /// Manager exists), and the game's Debug then writes to the console directly.
  /// </summary>
  public static com.selrinex.Valerian.Error.ErrorManager Error
  {
    get
    {
      return s_Instance != null ? s_Instance.m_ErrorManager : null;
    }
    set
    {
      // The setter does not check s_Instance as the getter does, so registering an error module
      // before Awake throws NullReferenceException.
      if (s_Instance.m_ErrorManager != null)
      {
        Debug.LogWarning("Trying to Set ErrorManager more than once");
      }
      else
      {
        s_Instance.m_ErrorManager = value;
      }
    }
  }

  /// <summary>
  /// The older name of the localization driver, still read by ShuttleMarker and PanelSubZone.
  /// </summary>
  public static allalor.localization.driver.LocalizationDriver Localization
  {
    // Reads LocalizationDriver.Instance directly rather than through the generic Singleton
    // accessor used in ResgisterToLocalizationDriver.
    get
    {
      return allalor.localization.driver.LocalizationDriver.Instance;
    }
  }

  /// <summary>
  /// The singleton must be set before the subscription, because OnCultureChange reads CDCore, and
  /// that getter dereferences s_Instance.
  /// </summary>
  void Awake()
  {
    InitializeSingleton();

    ResgisterToLocalizationDriver();
  }


  /// <summary>
  /// A second Manager throws here in its Awake. The first one stays the instance, and the second
  /// never reaches its culture subscription.
  /// </summary>
  void InitializeSingleton()
  {
    if (s_Instance == null)
    {
      s_Instance = this;
    }
    else
    {
      throw new System.InvalidOperationException("Trying to instanciate a singleton more than one time");
    }
  }

  /// <summary>
  /// Unity's Destroy removes the container at the end of the current frame, not immediately. The
  /// static fields and s_Instance keep their references.
  /// </summary>
  public static void DestroyManagers()
  {
    Destroy(ManagersContainer);
  }

  /// <summary>
  /// FontManager.Init subscribes to the same OnCultureChanged event, so both handlers run on every
  /// culture change.
  /// </summary>
  private void ResgisterToLocalizationDriver()
  {
    allalor.common.patterns.Singleton<allalor.localization.driver.LocalizationDriver>.Instance.OnCultureChanged += OnCultureChange;
  }

  void OnCultureChange(allalor.localization.driver.LanguageAndCulture aPreviousLanguage, allalor.localization.driver.LanguageAndCulture aNewLanguage)
  {
    // When no CDCore has registered yet, the culture change is dropped, not queued. Each read of
    // the property may also run ForceInit on the CDCore.
    if (CDCore != null)
    {
      // Listeners receive both languages as report arguments, the previous one first.
      CDCore.BroadcastReport(CDDispatchId.CULTURE_CHANGE, aPreviousLanguage, aNewLanguage);
    }
  }

}
