/*
 * Shows one race as a selectable button with a name, icon, energy type, reputation flag and usage
 * counter. Setup uses the race's discovery data and the requested quantity mode to decide the
 * counter text and whether the button takes clicks. It then pushes name, quantity, state,
 * selection, energy and reputation into Animator integers, each cached so OnEnable can reapply
 * them. A click marks the button selected and raises OnRaceClickEvent. A handler on the
 * localization driver rewrites the race name when the culture changes.
 */
using allalor.common.patterns;
using allalor.localization.driver;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ButtonRace : MonoBehaviour
{
    public enum EIsReputation
    {
        No,
        Yes
    }

    public enum EName
    {
        NoName,
        Name,
        RaceName,
        UnknownName
    }

    public enum EQty
    {
        NoQty,
        Qty,
        MaxQty,
        CustomQty
    }

    public enum ESelection
    {
        Unselected,
        Selected
    }

    public enum EState
    {
        Normal,
        Undiscovered,
        Unknown,
        Sufficient,
        Insufficient,
        Unavailable,
        NotYetMet,
        Complete,
        Active,
        Grey,
        Incomplete
    }

    [SerializeField]
    private Animator m_Animator;

    [SerializeField]
    private Button m_BtnRace;

    [SerializeField]
    private Image m_HitZone;

    [SerializeField]
    private TextMeshProUGUI m_TxtRaceName;

    [SerializeField]
    private TextMeshProUGUI m_TxtRaceQty;

    [SerializeField]
    private Image m_ImgRaceIcon;

    private EName m_Name;

    private EQty m_Qty;

    private EState m_State;

    private ESelection m_Selection;

    private EEnergyTypeUI m_EnergyType;

    private EIsReputation m_IsReputation;

    public string RaceId { get; private set; }
    public ButtonRaceEvent OnRaceClickEvent { get; private set; }
    public Button Button { get { return m_BtnRace; } }
    /// <summary>
    /// Setup reads this when the quantity mode is CustomQty, so it must be set before Setup.
    /// </summary>
    public int CustomQuantity { get; set; }

    private void OnEnable()
    {
        SetName(m_Name);
        SetQty(m_Qty);
        SetState(m_State);
        SetSelection(m_Selection);
        SetEnergyType(m_EnergyType);
        SetReputation(m_IsReputation);
    }

    public void Setup(Race aRace, EName aName, EQty aQty, EState aState, EIsReputation aIsReputation = EIsReputation.No)
    {
        // Each Setup creates a new event object, which drops listeners added to the previous one.
        OnRaceClickEvent = new ButtonRaceEvent();
        // The culture handler added here is removed in OnDestroy; a button set up again keeps one.
        Singleton<LocalizationDriver>.Instance.OnCultureChanged -= OnCultureChange;
        Singleton<LocalizationDriver>.Instance.OnCultureChanged += OnCultureChange;
        RaceId = aRace.Data.Id;
        m_TxtRaceName.text = Singleton<LocalizationDriver>.Instance.GetString(ELocSections.content, aRace.Data.Name);
        m_ImgRaceIcon.sprite = AssetDictionaryUtil.GetUIGrid(TemplateConfig.GetRace(RaceId).AssetDictKey);
        EState state = aState;
        // Undiscovered races keep 0 of 1, so with a counter they show 0/1 and stay clickable.
        int useCount = 0;
        int maxCount = 1;
        if (aRace.Data.IsDiscovered)
        {
            useCount = aRace.Data.NodeUseCount;
            // For a discovered race, the counter compares nodes in use with the most habitats its
            // cluster allows.
            maxCount = aRace.GetMaxHabitatInCluster();
        }
        if (aState == EState.NotYetMet)
        {
            m_TxtRaceName.text = Singleton<LocalizationDriver>.Instance.GetString(ELocSections.general, "UI_SCREEN_SpaceMap_Subzone_NotYetMet");
        }
        // Zero is NoQty; that mode shows no counter and locks the button.
        if (aQty != 0)
        {
            if (aQty == EQty.CustomQty)
            {
                aQty = EQty.CustomQty;
                m_TxtRaceQty.text = CustomQuantity.ToString();
                m_TxtRaceQty.enabled = true;
                m_BtnRace.interactable = false;
                m_HitZone.raycastTarget = false;
            }
            else if (useCount >= maxCount)
            {
                // Full usage takes priority over Qty: 3 used of 3 shows MAX and locks the button,
                // while 1 of 3 shows 1/3 below.
                aQty = EQty.MaxQty;
                m_TxtRaceQty.text = "MAX";
                m_BtnRace.interactable = false;
                m_HitZone.raycastTarget = false;
            }
            else
            {
                aQty = EQty.Qty;
                m_TxtRaceQty.text = useCount + "/" + maxCount;
                m_BtnRace.interactable = true;
                m_HitZone.raycastTarget = true;
            }
        }
        else
        {
            m_BtnRace.interactable = false;
            m_HitZone.raycastTarget = false;
        }
        SetName(aName);
        SetQty(aQty);
        SetState(state);
        SetSelection(ESelection.Unselected);
        SetEnergyType(TemplateConfig.GetEnergy(aRace.Energy.Id).EnergyType);
        SetReputation(aIsReputation);
    }

    public void SetReputation(EIsReputation aIsReputation)
    {
        m_IsReputation = aIsReputation;
        SetAnimatorInteger("Reputation", (int)m_IsReputation);
    }

    public void SetName(EName aName)
    {
        m_Name = aName;
        SetAnimatorInteger("Name", (int)aName);
    }

    public void SetQty(EQty aQty)
    {
        m_Qty = aQty;
        SetAnimatorInteger("Qty", (int)aQty);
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

    public void SetEnergyType(EEnergyTypeUI aEnergyType)
    {
        m_EnergyType = aEnergyType;
        SetAnimatorInteger("EnergyType", (int)aEnergyType);
    }

    private void SetAnimatorInteger(string aParam, int aValue)
    {
        if (m_Animator.isInitialized)
        {
            m_Animator.SetInteger(aParam, aValue);
        }
    }

    private void OnDestroy()
    {
        // Unsubscribes only while the localization driver instance still exists.
        if (Singleton<LocalizationDriver>.Instance != null)
        {
            Singleton<LocalizationDriver>.Instance.OnCultureChanged -= OnCultureChange;
        }
    }

    private void OnCultureChange(LanguageAndCulture aPreviousLanguage, LanguageAndCulture aNewLanguage)
    {
        // The name is looked up again through the race manager by RaceId, in the new culture.
        m_TxtRaceName.text = Singleton<LocalizationDriver>.Instance.GetString(ELocSections.content, Manager.Race.GetRace(RaceId).Data.Name);
    }

    /// <summary>
    /// Locks the button and turns off raycasts on the hit-zone image, so the image no longer
    /// catches pointer input either.
    /// </summary>
    public void DisableButton()
    {
        m_BtnRace.interactable = false;
        m_HitZone.raycastTarget = false;
    }

    public void Select(bool aSelect)
    {
        // Lets an owner clear or set the highlight without raising the click event.
        SetSelection(aSelect ? ESelection.Selected : ESelection.Unselected);
    }

    public void BtnRace_Click()
    {
        // The event exists only after Setup creates it; before that, a click does nothing, not
        // even selecting.
        if (OnRaceClickEvent != null)
        {
            // The button marks itself selected before listeners run, so a listener can deselect
            // the others and find this one already selected.
            SetSelection(ESelection.Selected);
            OnRaceClickEvent.Invoke(this);
        }
    }
}
