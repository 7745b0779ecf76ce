/*
 * Setup, Refresh and Show all end in RefreshDisplay, which fills every widget from Data, so Data
 * is the card's only state. Setup keeps the existing data object and swaps only the agent, skills
 * and sprite. SetState writes the state into Data before the animator, so a later refresh can
 * apply it again. The click handlers check Data before raising their events.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Agent card of the crew screen: name, power and how many of the recommended skills the agent
/// has. A click on an available card selects the agent (OnSelectAgent); the unequip button of
/// the equipped card removes it from the crew (OnUnequipAgent). The state goes to the animator.
/// </summary>
public class PanelAgentCrew : CarouselElementGeneric<PanelAgentCrewData>
{
    /// <summary>
    /// The animator gets these as integers (Normal 0, Focused 1, Add 2, Equipped 3), so changing
    /// the order changes which animator state each value selects.
    /// </summary>
    public enum EState
    {
        Normal,
        Focused,
        Add,
        Equipped
    }

    [System.Serializable]
    public class PanelAgentCrewDataEvent : UnityEvent<PanelAgentCrewData>
    {
    }

    [SerializeField] private Button m_Button;
    [SerializeField] private Button m_UnequipButton;
    [SerializeField] private Image m_AgentImage;
    [SerializeField] private TextMeshProUGUI m_NameText;
    [SerializeField] private TextMeshProUGUI m_PowerText;
    [SerializeField] private TextMeshProUGUI m_SkillMatchText;

    public PanelAgentCrewDataEvent OnSelectAgent = new PanelAgentCrewDataEvent();
    public PanelAgentCrewDataEvent OnUnequipAgent = new PanelAgentCrewDataEvent();

    public Button PanelButton { get { return m_Button; } }

    private void Awake()
    {
        if (m_Button != null)
        {
            m_Button.onClick.AddListener(OnButtonClicked);
        }
        if (m_UnequipButton != null)
        {
            m_UnequipButton.onClick.AddListener(OnUnequipButtonClicked);
        }
    }

    public override void SetData(PanelAgentCrewData aData)
    {
        base.SetData(aData);
        // A null data object gives sort index 0.
        SortIndex = aData != null ? aData.SortIndex : 0;
    }

    /// <summary>
    /// Shows another agent (null for an empty card) on this card's data.
    /// </summary>
    public void Setup(Agent aAgent, List<string> aRecommendedSkills)
    {
        // The existing data object is kept, so its State, Locked and UseCache carry over to the
        // new agent; one is created only when the card has none.
        if (Data == null)
        {
            SetData(new PanelAgentCrewData());
        }
        Data.Agent = aAgent;
        Data.RequieredSkill = aRecommendedSkills;
        // The sprite belongs to the previous agent; clearing it makes RefreshDisplay load the new
        // agent's picture even when UseCache is set.
        Data.AgentCardSprite = null;
        RefreshDisplay();
    }

    public void SetState(EState aState)
    {
        if (Data != null)
        {
            Data.State = aState;
        }
        // If the animator can't take the value yet, the state stays in Data, and the SetState at
        // the end of RefreshDisplay sends it again.
        if (m_Animator != null && m_Animator.isInitialized)
        {
            m_Animator.SetInteger("State", (int)aState);
        }
    }

    public override void Refresh()
    {
        base.Refresh();
        RefreshDisplay();
    }

    protected override void Show()
    {
        base.Show();
        RefreshDisplay();
    }

    private void RefreshDisplay()
    {
        if (Data == null)
        {
            return;
        }

        Agent agent = Data.Agent;
        if (m_NameText != null)
        {
            m_NameText.text = agent != null ? agent.AgentName : string.Empty;
        }
        if (m_PowerText != null)
        {
            m_PowerText.text = agent != null ? agent.GetTotalStat(ECharacteristic.Power).Total.ToString() : string.Empty;
        }
        if (m_SkillMatchText != null)
        {
            // With recommended skills a, b and c and an agent that has a and c, this shows "2/3";
            // without an agent or a skill list it is empty.
            m_SkillMatchText.text = agent != null && Data.RequieredSkill != null ? CountRecommendedSkills(agent) + "/" + Data.RequieredSkill.Count : string.Empty;
        }
        if (m_AgentImage != null)
        {
            if (agent != null && (Data.AgentCardSprite == null || !Data.UseCache))
            {
                Data.AgentCardSprite = AssetDictionaryUtil.GetCardSprite(agent.GetData().AssetDictKey);
            }
            m_AgentImage.sprite = agent != null ? Data.AgentCardSprite : null;
        }
        if (m_Button != null)
        {
            // A locked card can't be clicked, and OnButtonClicked also ignores locked agents.
            m_Button.interactable = !Data.Locked;
        }
        SetState(Data.State);
    }

    private int CountRecommendedSkills(Agent aAgent)
    {
        int count = 0;
        for (int i = 0; i < Data.RequieredSkill.Count; i++)
        {
            if (aAgent.HasSkill(Data.RequieredSkill[i], true))
            {
                count++;
            }
        }
        return count;
    }

    private void OnButtonClicked()
    {
        // The equipped card only offers its unequip button; locked agents can't be picked.
        if (Data == null || Data.Agent == null || Data.Locked || Data.State == EState.Equipped)
        {
            return;
        }
        OnSelectAgent.Invoke(Data);
    }

    private void OnUnequipButtonClicked()
    {
        if (Data != null && Data.Agent != null)
        {
            OnUnequipAgent.Invoke(Data);
        }
    }
}
