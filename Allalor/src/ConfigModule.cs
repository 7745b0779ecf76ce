/*
 * Holds game-wide settings for other managers: template config, serialized UI colours, the tension
 * limit, lore XP bonuses and sound volumes stored in PlayerPrefs. It registers itself as
 * Manager.ConfigModule and, after Init, listens for volume-change commands, which convert the
 * value and persist it. It also provides cheat commands that query or send events through the game
 * SDK and record a test crash exception.
 */
using Fabric.Crashlytics;
using Allalor.Igloo.CheatManager;
using SpilGames.Unity;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ConfigModule : AbstractManager, ICDCommandListener
{
    public TemplateConfig TemplateConfig { get; set; }
    public static bool AllConfigLoaded;

    [SerializeField]
    Color m_GoodColor;
    public Color GoodColor { get { return m_GoodColor; } }
    [SerializeField]
    Color m_BadColor;
    public Color BadColor { get { return m_BadColor; } }
    [SerializeField]
    Color m_NeutralColor;
    public Color NeutralColor { get { return m_NeutralColor; } }
    [SerializeField]
    Color m_GrayedColor;
    public Color GrayedColor { get { return m_GrayedColor; } }
    [SerializeField]
    private TensionLimit m_TensionLimit;
    [SerializeField]
    private float[] m_XpBonusForLore;
    public float[] XpBonusForLore { get { return m_XpBonusForLore; } }

    /// <summary>
    /// Not serialized, so the 10 is fixed in code and exposed read-only.
    /// </summary>
    private float m_MaxTimeRetrieveSave = 10f;

    public TensionLimit TensionLimit
    {
        get { return m_TensionLimit; }
    }

    public float MaxTimeRetrieveSave
    {
        get { return m_MaxTimeRetrieveSave; }
    }

    public ConfigModule() { }

    public override void Register()
    {
        Manager.ConfigModule = this;
        Manager.CDCore.BroadcastReport(CDDispatchId.MANAGER_REGISTER_ENDED, "ConfigModule");
        
    }

    public override IEnumerator Init()
    {
        // The command listener is registered only after base.Init completes, so volume commands
        // are not handled before then.
        yield return base.Init();

        Manager.CDCore.Register(this);

        Manager.CDCore.BroadcastReport(CDDispatchId.MANAGER_READY_TO_RUN, "ConfigModule");
    }

    public void OnDestroy()
    {
        Manager.CDCore.Unregister(this);
    }

    public List<TItem> GetTemplatesByCategory(EItemCategory aCategory)
    {
        var templateItemCategoryList = new List<TItem>();
        foreach (KeyValuePair<string, TItem> templateItem in TemplateConfig.TemplateItems)
        {
            // Categories are bit flags: a template matches when it shares any bit with aCategory.
            // A zero category therefore returns an empty list.
            if((templateItem.Value.Category & aCategory) != 0)
            {
                templateItemCategoryList.Add(templateItem.Value);
            }

        }
        return templateItemCategoryList;
    }

    /// <summary>
    /// Example: old 5 and new 7 give the good colour, old 7 and new 5 the bad one, and equal values
    /// the neutral colour.
    /// </summary>
    public Color GetValueColor(float aOldValue, float aNewValue)
    {
        if (aNewValue > aOldValue)
        {
            return m_GoodColor;
        }
        else if (aNewValue < aOldValue)
        {
            return m_BadColor;
        }

        return m_NeutralColor;
    }

    /// <summary>
    /// The Cheat attribute lists these static methods under the Config group. Each one logs its
    /// action and, where the SDK returns data, logs that too.
    /// </summary>
    [Cheat("Config", "GetSpilGameDataFromSdk")]
    public static void GetSpilGameDataFromSdk()
    {
        Debug.Log("Cheat::GetSpilGameDataFromSdk");
        Debug.Log(Spil.Instance.GetSpilGameDataFromSdk());
    }

    [Cheat("Config", "GetConfigAll")]
    public static void GetConfigAll()
    {
        Debug.Log("Cheat::GetConfigAll");
        Debug.Log(Spil.Instance.GetConfigAll());
    }

    [Cheat("Config", "SendEventGameData")]
    public static void SendEventGameData()
    {
        Debug.Log("Cheat::requestGameData");
        Spil.Instance.SendCustomEvent("requestGameData");
    }

    [Cheat("Config", "SendEventConfig")]
    public static void SendEventConfig()
    {
        Debug.Log("Cheat::GetConfigAll");
        Spil.Instance.SendCustomEvent("requestConfig");
    }

    [Cheat("Config", "SendEventPlayerData")]
    public static void SendEventPlayerData()
    {
        Debug.Log("Cheat::GetConfigAll");
        Spil.Instance.SendCustomEvent("requestPlayerData");
    }

    /// <summary>
    /// Records a custom exception through Crashlytics instead of crashing the app.
    /// </summary>
    [Cheat("Config", "SimulateCrash")]
    public static void SimulateCrash()
    {
        Debug.Log("Cheat::SimulateCrash");
        Crashlytics.RecordCustomException("SimulateCrash!", "This is a crash test", "This is a crash test");
    }

    private const string PLAYERPREF_SOUND_KEY = "Sound";
    private const string PLAYERPREF_SFX_PLAYER = "Sfx";

    /// <summary>
    /// Returned by both volume getters until a value has been stored under their key.
    /// </summary>
    private const float DEFAULT_VOLUME = -20f;
    public float VolumeSound
    {
        get { return PlayerPrefs.HasKey(PLAYERPREF_SOUND_KEY) ? PlayerPrefs.GetFloat(PLAYERPREF_SOUND_KEY) : DEFAULT_VOLUME; }
        set
        {
            // Each write is saved to PlayerPrefs at once, not on quit.
            PlayerPrefs.SetFloat(PLAYERPREF_SOUND_KEY, value);
            PlayerPrefs.Save();
        }
    }

    public float VolumeSfx
    {
        get { return PlayerPrefs.HasKey(PLAYERPREF_SFX_PLAYER) ? PlayerPrefs.GetFloat(PLAYERPREF_SFX_PLAYER) : DEFAULT_VOLUME; }
        set
        {
            PlayerPrefs.SetFloat(PLAYERPREF_SFX_PLAYER, value);
            PlayerPrefs.Save();
        }
    }
    
    public void OnCommand(CDDispatch aCDDispatch)
    {
        switch (aCDDispatch.m_DispatchID)
        {
            case CDDispatchId.CHANGEMUSICVOLUME:
                // The parameter must be a boxed float. An int or double here throws
                // InvalidCastException on unboxing. The 0..1 volume is kept as the mixers'
                // decibels (0 mutes at -80), which AudioManager.Init gives them as they are.
                VolumeSound = (float)aCDDispatch.m_Params[0] != 0 ? Manager.Audio.TransformPercentToVolume((float)aCDDispatch.m_Params[0]) : AudioManager.NO_VOLUME;
                break;
            // The same rule applies to effects volume: 0 is stored as NO_VOLUME, and any other
            // value goes through TransformPercentToVolume.
            case CDDispatchId.CHANGESFXVOLUME:
                VolumeSfx = (float)aCDDispatch.m_Params[0] != 0 ? Manager.Audio.TransformPercentToVolume((float)aCDDispatch.m_Params[0]) : AudioManager.NO_VOLUME;
                break;
        }
    }

}
