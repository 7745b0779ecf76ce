/*
 * Displays one skill as a pooled button: icon, localized name, a level number and several Animator
 * integer parameters. Setup fills it from a DSkill or TSkill. It can also hold a weakly referenced
 * owning Agent whose equipment bonuses change the level text. Every Set* method stores its value
 * in a field before pushing it to the Animator. That lets OnEnable replay the whole visual state,
 * and lets Compare turn the number into a preview of a level change. The name text is refreshed
 * whenever the localization culture changes.
 */
using System;
using allalor.localization.driver;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ButtonSkill : MonoBehaviour, IPoolable
{
    public enum ELevel
    {
        NoLevel,
        Level
    }


    public enum EName
    {
        NoName,
        NameBottom,
        NameTop,
        EvenRow,
        OddRow
    }


    public enum ESelection
    {
        Unselected,
        Selected,
        Won
    }


    public enum EState
    {
        Normal,
        EqualRequiered,
        Increase,
        Decrease,
        None,
        Add,
        Empty,
        GearBonus,
        Disabled
    }


    public enum ETrainingState
    {
        NotTraining,
        Training
    }


    [SerializeField]
    private Animator m_Animator;

    [SerializeField]
    private Button m_Button;

    [SerializeField]
    private Image m_ImgSkill;

    [SerializeField]
    private TextMeshProUGUI m_TxtLevel;
    [SerializeField]
    private TextMeshProUGUI m_TxtName;

    /// <summary>
    /// Starts as None, so a button that has never been set up shows no comparison arrow or marker
    /// state.
    /// </summary>
    private EState m_State = EState.None;

    private Action<ButtonSkill> m_OnClick;

    
    private DSkill m_Skill;

    private int m_Level;

    private ELevel m_LevelStyle;

    private EName m_NameStyle;

    private int m_Rarity;

    private ESelection m_Selection;

    private ETrainingState m_TrainingState;

    /// <summary>
    /// Held weakly so the button does not keep an Agent alive, and AgentOwner returns null once the
    /// target is collected.
    /// </summary>
    private WeakReference m_AgentOwner;

    private bool m_DisplayEquipmentBonus;

    private Agent AgentOwner
    {
        get
        {
            if (m_AgentOwner != null && m_AgentOwner.IsAlive)
                return m_AgentOwner.Target as Agent;
            return null;
        }
    }

    public DSkill Skill { get { return m_Skill; } }
    public Button Button { get { return m_Button; } }
    public EState State { get { return m_State; } }
    public ESelection Selection { get { return m_Selection; } }
    public ETrainingState TrainingState { get { return m_TrainingState; } }

    private void Start()
    {
        // Removed again in OnDestroy, so a destroyed button no longer reacts to culture changes.
        LocalizationDriver.Instance.OnCultureChanged += OnCultureChange;
    }
    
    /// <summary>
    /// A null aAgent leaves any earlier owner in place, so a reused pooled button can still show
    /// bonuses for its previous agent. SetSkill runs first so the level text and rarity exist
    /// before the styles are applied. The button is clickable only when a callback is given.
    /// </summary>
    public void Setup(DSkill aSkill, EState aState, ELevel aLevel, EName aName, ESelection aSelection, Action<ButtonSkill> aOnClick = null, Agent aAgent = null, bool aDisplayEquipmentBonus = true)
    {
        m_DisplayEquipmentBonus = aDisplayEquipmentBonus;

        if (aAgent != null)
        {
            m_AgentOwner = new WeakReference(aAgent);
        }

        SetSkill(aSkill);
        SetState(aState);
        SetLevelStyle(aLevel);
        SetNameStyle(aName);
        SetSelection(aSelection);
        m_OnClick = aOnClick;
        m_Button.interactable = aOnClick != null;
    }

    /// <summary>
    /// Unlike the DSkill overload, this one leaves the click callback, interactability, owner and
    /// equipment-bonus flag unchanged. A null template clears the skill.
    /// </summary>
    public void Setup(TSkill aSkill, EState aState, ELevel aLevel, EName aName, ESelection aSelection)
    {
        SetSkill(aSkill == null ? null : aSkill.GenerateData() as DSkill);
        SetState(aState);
        SetLevelStyle(aLevel);
        SetNameStyle(aName);
        SetSelection(aSelection);
    }

    /// <summary>
    /// Needs Skill to be non-null. For example, level 2 with a bonus of 3 shows "5". HelmetBonus is
    /// a 0/1 flag that is 1 only for a positive bonus.
    /// </summary>
    public void SetBonusFromEquipment(int aBonus)
    {
        m_TxtLevel.text = (Skill.Level + aBonus).ToString();
        SetAnimatorInteger("HelmetBonus", aBonus <= 0 ? 0 : 1);
    }

    public void SetSkill(DSkill aSkill)
    {
        m_Skill = aSkill;

        DisplaySkillInfo(aSkill);
    }

    /// <summary>
    /// A null skill changes nothing, so the texts and icon from the previous skill remain visible.
    /// </summary>
    private void DisplaySkillInfo(DSkill aSkill)
    {
        if (aSkill != null)
        {
            m_TxtLevel.text = aSkill.Level.ToString();
            m_TxtName.text = LocalizationDriver.Instance.GetString(ELocSections.content, aSkill.Name);
            m_ImgSkill.sprite = AssetDictionaryUtil.GetSprite(aSkill.AssetDictKey);
            SetRarity((int)aSkill.Rarity);

            if (AgentOwner != null)
            {
                if (aSkill.IsFromEquipment)
                {
                    // When the agent also owns the skill itself, that level is added to the
                    // equipment bonus. With skill level 2, own level 3 and equipment bonus 1,
                    // SetBonusFromEquipment receives 4 and the text shows 6.
                    if (AgentOwner.HasSkill(aSkill.Id, false))
                    {
                        SetBonusFromEquipment(
                            AgentOwner.GetSkill(aSkill.Id, false).Level +
                            AgentOwner.GetSkillBonusFromEquipment(aSkill.Id, true));

                    }
                    else
                    {
                        SetBonusFromEquipment(AgentOwner.GetSkillBonusFromEquipment(aSkill.Id, true));
                    }
                }
                else if (m_DisplayEquipmentBonus)
                {
                    SetBonusFromEquipment(AgentOwner.GetSkillBonusFromEquipment(aSkill.Id, true));
                }
            }
            
        }
    }

    private void OnCultureChange(LanguageAndCulture aPreviousLanguage, LanguageAndCulture aNewLanguage)
    {
        if (m_Skill != null)
        {
            m_TxtName.text = LocalizationDriver.Instance.GetString(ELocSections.content, m_Skill.Name);
        }
    }

    private void OnDestroy()
    {
        if (LocalizationDriver.Instance != null)
        {
            LocalizationDriver.Instance.OnCultureChanged -= OnCultureChange;
        }
    }

    public void Refresh()
    {
        DisplaySkillInfo(m_Skill);
    }

    /// <summary>
    /// Replays every stored value into the Animator and texts after re-enabling. SetSkill runs
    /// last, so when a skill exists its level text replaces the one written by SetLevel.
    /// </summary>
    private void OnEnable()
    {
        SetState(m_State);
        SetRarity(m_Rarity);
        SetLevelStyle(m_LevelStyle);
        SetNameStyle(m_NameStyle);
        SetSelection(m_Selection);
        SetLevel(m_Level);

        if (m_Skill != null)
        {
            SetSkill(m_Skill);
        }
    }

    public void SetLevelStyle(ELevel aLevelStyle)
    {
        m_LevelStyle = aLevelStyle;

        SetAnimatorInteger("Level", (int)aLevelStyle);
    }


    public void SetLevel(int aLevel)
    {
        m_Level = aLevel;

        m_TxtLevel.text = aLevel.ToString();
    }


    public void SetNameStyle(EName aNameStyle)
    {
        m_NameStyle = aNameStyle;

        SetAnimatorInteger("Name", (int)aNameStyle);
    }


    public void SetRarity(int aRarity)
    {
        m_Rarity = aRarity;

        SetAnimatorInteger("Rarity", aRarity);
    }


    public void SetState(EState aState)
    {
        m_State = aState;

        SetAnimatorInteger("State", (int)aState);
    }


    public void SetSelection(ESelection aSelection)
    {
        m_Selection = aSelection;

        SetAnimatorInteger("Selection", (int)aSelection);
    }


    public void SetTrainingState(ETrainingState aTrainingState)
    {
        m_TrainingState = aTrainingState;

        SetAnimatorInteger("Training", (int)aTrainingState);
    }


    /// <summary>
    /// Calls made before the Animator is initialized are dropped. The value is still in its field,
    /// so OnEnable can apply it later.
    /// </summary>
    private void SetAnimatorInteger(string aParam, int aValue)
    {
        if (m_Animator.isInitialized)
        {
            m_Animator.SetInteger(aParam, aValue);
        }
    }

    /// <summary>
    /// Only the displayed text and the state change; m_Level itself is kept. For example, m_Level
    /// 5, current skill 2 and other skill 4 give 5 + 4 - 2 = 7 with state Increase. Equal levels
    /// give EqualRequiered with text 5.
    /// </summary>
    public void Compare(DSkill aCurrentAgentSkill, DSkill aOtherAgentSkill)
    {
        int vNewSkillLevel = m_Level;

        if (aCurrentAgentSkill == null && aOtherAgentSkill == null)
        {
            SetState(EState.None);
        }
        else if (aCurrentAgentSkill == null && aOtherAgentSkill != null)
        {
            vNewSkillLevel = m_Level + aOtherAgentSkill.Level;
            SetState(EState.Increase);
        }
        else if (aCurrentAgentSkill != null && aOtherAgentSkill == null)
        {
           vNewSkillLevel = m_Level - aCurrentAgentSkill.Level;
            SetState(EState.Decrease);
        }
        else
        {
            vNewSkillLevel = m_Level + aOtherAgentSkill.Level - aCurrentAgentSkill.Level;
            if (aOtherAgentSkill.Level > aCurrentAgentSkill.Level)
            {
                SetState(EState.Increase);
            }
            else if (aOtherAgentSkill.Level < aCurrentAgentSkill.Level)
            {
                SetState(EState.Decrease);
            }
            else
            {
                SetState(EState.EqualRequiered);
            }
        }

        m_TxtLevel.text = vNewSkillLevel.ToString();
    }


    /// <summary>
    /// Any selection other than Selected, including Won, becomes Selected.
    /// </summary>
    public void ToggleSelection()
    {
        if (m_Selection == ESelection.Selected)
        {
            SetSelection(ESelection.Unselected);
        }
        else
        {
            SetSelection(ESelection.Selected);
        }
    }


    // Called by unity button
    public void BtnClick_OnClick()
    {
        if (m_OnClick != null)
        {
            m_OnClick(this);
        }
    }

    /// <summary>
    /// Without a skill, the GearBonus state is the only sign that this button stands for equipment.
    /// </summary>
    public bool IsEquipmentButtonSkill()
    {
        if (Skill != null)
        {
            return Skill.IsFromEquipment;
        }

        return m_State == EState.GearBonus;
    }

    public void OnEnterPool()
    {
    }

    public void OnExitPool()
    {
    }
}
