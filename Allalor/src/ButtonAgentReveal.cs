/*
 * Drives one agent card in a reveal sequence. Setup places an agent panel inside the card, caches
 * the agent, and fills in its picture and race saying. The Reveal, Selection and Rarity setters
 * mirror their state into Animator integers. A click on a card still in the In reveal state turns
 * it to Idle, locks it and raises the reveal event; any other click raises the select event. Each
 * setter caches its value so OnEnable can push all three again.
 */
using allalor.common.patterns;
using allalor.localization.driver;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ButtonAgentReveal : MonoBehaviour
{
    public enum EReveal
    {
        Hidden,
        In,
        Idle
    }

    public enum ESelection
    {
        None,
        Unselected,
        Selected
    }

    private const string ANIM_PARAM_REVEAL = "Reveal";

    private const string ANIM_PARAM_SELECTION = "Selection";

    private const string ANIM_PARAM_RARITY = "Rarity";

    [SerializeField]
    private Animator m_Animator;

    [SerializeField]
    private Button m_Button;

    [SerializeField]
    private RectTransform m_PanelContainer;

    [SerializeField]
    private Image m_AgentImage;

    [SerializeField]
    private TextMeshProUGUI m_TxtSaying;

    private EReveal m_Reveal;

    private ESelection m_Selection;

    private ERarity m_Rarity;

    public Agent Agent { get; private set; }
    public ButtonAgentRevealEvent OnButtonAgentRevealClickEvent { get; private set; }
    public ButtonAgentRevealEvent OnButtonAgentSelectClickEvent { get; private set; }

    public void Setup(PanelAgentAgency aPanel, ERarity aRarity)
    {
        OnButtonAgentRevealClickEvent = new ButtonAgentRevealEvent();
        OnButtonAgentSelectClickEvent = new ButtonAgentRevealEvent();
        // Passing false keeps the panel's local layout instead of its world position, so it fits
        // the container.
        aPanel.transform.SetParent(m_PanelContainer, false);
        Agent = aPanel.Data.Agent;
        SetRarity(aRarity);
        m_AgentImage.sprite = AssetDictionaryUtil.GetCardSprite(Agent.GetData().AssetDictKey);
        // The saying text is the localized description of the agent's race, found by the agent's
        // RaceId.
        m_TxtSaying.text = Singleton<LocalizationDriver>.Instance.GetString(ELocSections.content, Manager.Race.GetRace(Agent.GetData<DAgent>().RaceId).Data.Description);
    }

    private void OnEnable()
    {
        // The setters skip the Animator while it is not initialized, so re-enabling reapplies the
        // cached values once it can take them.
        SetReveal(m_Reveal);
        SetSelection(m_Selection);
        SetRarity(m_Rarity);
    }

    private void SetAnimatorInteger(string aId, int aValue)
    {
        if (m_Animator.isInitialized)
        {
            m_Animator.SetInteger(aId, aValue);
        }
    }

    public void SetReveal(EReveal aReveal)
    {
        m_Reveal = aReveal;
        SetAnimatorInteger(ANIM_PARAM_REVEAL, (int)aReveal);
    }

    public void SetSelection(ESelection aSelection)
    {
        m_Selection = aSelection;
        SetAnimatorInteger(ANIM_PARAM_SELECTION, (int)aSelection);
    }

    public void SetRarity(ERarity aRarity)
    {
        m_Rarity = aRarity;
        SetAnimatorInteger(ANIM_PARAM_RARITY, (int)aRarity);
    }

    public void EnableButton(bool aInteractable)
    {
        m_Button.interactable = aInteractable;
    }

    public void BtnPanel_OnClick()
    {
        if (m_Reveal == EReveal.In)
        {
            SetReveal(EReveal.Idle);
            EnableButton(aInteractable: false);
            // The events are only created in Setup, so a click before Setup does nothing.
            if (OnButtonAgentRevealClickEvent != null)
            {
                OnButtonAgentRevealClickEvent.Invoke(this);
            }
        }

        else
        {
            if (OnButtonAgentSelectClickEvent != null)
            {
                OnButtonAgentSelectClickEvent.Invoke(this);
            }
        }
    }
}
