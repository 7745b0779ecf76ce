/*
 * Shows one characteristic line on an item card. Setup picks the icon and localized text for
 * either a stat or a skill bonus, while SetState and SetType store their values and forward them
 * to the animator as integers. The stored characteristic lets SetStateByStatComparison later
 * switch the line to Increase or Decrease against another value, and OnEnable sends the stored
 * state and type again.
 */
using System;
using allalor.localization.driver;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PanelStatsDetails : MonoBehaviour
{
    /// <summary>
    /// Sent to the animator "State" parameter as Hidden 0 through Capped 4.
    /// </summary>
    public enum EStatState
    {
        Hidden = 0,
        Normal,
        Increase,
        Decrease,
        Capped
    }

    /// <summary>
    /// Sent to the animator "Type" parameter as Skill 0 and Stat 1.
    /// </summary>
    public enum EStatType
    {
        Skill,
        Stat
    }
    [SerializeField]
    private Animator m_Animator;
    [SerializeField]
    private Image m_ImgStat;
    [SerializeField]
    private TextMeshProUGUI m_TxtStat;

    private EStatState m_StatState;
    private EStatType m_StatType;

    /// <summary>
    /// Rarity keys are built by appending the rarity's integer to this string, so rarity 2 gives
    /// "UI_GENERIC_ItemRarityLowerCase_02".
    /// </summary>
    private static readonly string LOC_RARITY = "UI_GENERIC_ItemRarityLowerCase_0";
    private static readonly string LOC_RANDOM_SKILL_INCREASE = "UI_PREFAB_ItemCard_RandomSkillIncrease";
    private static readonly string LOC_RANDOM_SKILL_BONUS = "UI_PREFAB_ItemCard_RandomSkillBonus";

    /// <summary>
    /// Set by each non-null Setup and read by CharacteristicType and the comparison; it stays null
    /// until then.
    /// </summary>
    private DBaseCharacteristic m_Characteristic;

    public EStatType StatType
    {
        get { return m_StatType; }
    }
    public EStatState StatState
    {
        get { return m_StatState; }
    }

    public ECharacteristic CharacteristicType
    {
        get { return m_Characteristic.Type; }
    }

    /// <summary>
    /// Sends the stored state and type again, since setters called earlier may not have reached the
    /// animator.
    /// </summary>
    private void OnEnable()
    {
        SetState(StatState);
        SetType(StatType);
    }

    //Change the animator parameter
    private void SetAnimatorInteger(string aId, int aValue)
    {
        // Skips the call when the animator is not initialized; the stored fields let OnEnable send
        // the values later.
        if (m_Animator.isInitialized)
        {
            m_Animator.SetInteger(aId, aValue);
        }
    }

    //Update the whole widget for new characteristics
    public void Setup(DBaseCharacteristic aCharacteristic, bool aIsStat, bool aIsBlueprint)
    {
        // A null characteristic only hides the line; the previous characteristic and text are
        // kept.
        if (aCharacteristic == null)
        {
            SetState(EStatState.Hidden);
            return;
        }

        m_Characteristic = aCharacteristic;
        if (aIsStat)
        {
            SetState(aCharacteristic.IsCapped ? EStatState.Capped : EStatState.Normal);
            SetType(EStatType.Stat);
            m_ImgStat.sprite = ECharacteristicMap.Value[aCharacteristic.Type].Icon;
            // Energy regeneration gets a localized per-minute suffix after the formatted value.
            if (aCharacteristic.Type == ECharacteristic.EnergyRegenerate)
            {
                string energyPerMin = LocalizationDriver.Instance.GetString(ELocSections.general, "UI_GENERIC_EnergyPerMinute");
                m_TxtStat.text = aCharacteristic.GetValueFormattedString() + " " + energyPerMin;
            }
            else
            {
                m_TxtStat.text = aCharacteristic.GetValueFormattedString();
            }
        }
        else
        {
            SetState(EStatState.Normal);
            SetType(EStatType.Skill);
            // Skill lines get text only for GiveSkill and AugmentSkill; any other type keeps the
            // previous text. Blueprints show the bonus skill's rarity and the characteristic
            // value, while items show the skill level and the skill's localized name in upper
            // case.
            if (aCharacteristic.Type == ECharacteristic.GiveSkill)
            {
                if (aIsBlueprint)
                {
                    string rarity =
                        LocalizationDriver.Instance.GetString(ELocSections.general, LOC_RARITY + (int) m_Characteristic.BonusSkill.Rarity);
                    string locText = LocalizationDriver.Instance.GetString(ELocSections.general,
                        LOC_RANDOM_SKILL_BONUS);
                    m_TxtStat.text = string.Format(locText,
                        rarity, m_Characteristic.Value);
                }
                else
                {
                    m_TxtStat.text = string.Format(
                        LocalizationDriver.Instance.GetString(ELocSections.general, "UI_PREFAB_ItemCard_SkillBonus"),
                            aCharacteristic.BonusSkill.Level,
                            LocalizationDriver.Instance.GetString(ELocSections.content,
                                aCharacteristic.BonusSkill.Name).ToUpper());
                }
            }
            else if (aCharacteristic.Type == ECharacteristic.AugmentSkill)
            {
                if (aIsBlueprint)
                {
                    string rarity =
                               LocalizationDriver.Instance.GetString(ELocSections.general,
                                   LOC_RARITY + (int)m_Characteristic.BonusSkill.Rarity);
                    string locText = LocalizationDriver.Instance.GetString(ELocSections.general,
                        LOC_RANDOM_SKILL_INCREASE);
                    m_TxtStat.text = string.Format(locText,
                        rarity , m_Characteristic.Value);
                }
                else
                {
                    m_TxtStat.text = string.Format(
                        LocalizationDriver.Instance.GetString(ELocSections.general,
                            "UI_PREFAB_ItemCard_SkillIncrease"),
                            aCharacteristic.BonusSkill.Level,
                            LocalizationDriver.Instance.GetString(ELocSections.content,
                                aCharacteristic.BonusSkill.Name).ToUpper());
                }
            }
        }
    }

    //Change the visual for the given stat state
    public void SetState(EStatState aStatState)
    {
        m_StatState = aStatState;
        SetAnimatorInteger("State", (int)aStatState);
    }

    //Change the visual between StatType and SkillType
    public void SetType(EStatType aStatType)
    {
        m_StatType = aStatType;
        SetAnimatorInteger("Type", (int)aStatType);
    }

    // Change visual by comparing the active characteristic with another one
    public void SetStateByStatComparison(DBaseCharacteristic aOtherChar)
    {
        // The comparison is reversed: the line shows Increase when the other value is lower, so 12
        // against 10 is Increase, 8 against 10 is Decrease, and equal values are Normal. It needs
        // a prior Setup with a non-null characteristic, or m_Characteristic is null.
        EStatState state = EStatState.Normal;
        if (aOtherChar.Value < m_Characteristic.Value)
        {
            state = EStatState.Increase;
        }
        else if (aOtherChar.Value > m_Characteristic.Value)
        {
            state = EStatState.Decrease;
        }

        SetState(state);
    }
}
