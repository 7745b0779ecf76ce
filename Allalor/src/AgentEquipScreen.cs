/*
 * Lets the player change one agent's equipment, building on AbstractEquipScreen by giving the
 * agent as the equipper and the slot panels of a newly instantiated agent panel. Setup expects the
 * [agent, slot index] array sent from the agency screen. It shows the panel in Equip state with
 * its skills inactive, attaches tutorial elements and refreshes the display. Equipping and
 * unequipping refresh the screen and the panel's power, and leaving sends the agent's id back so
 * the agency screen focuses on that agent.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class AgentEquipScreen : AbstractEquipScreen
{
    [Header("Equip Agent")]
    [SerializeField]
    private PanelAgentAgency m_AgentPanelPrefab;
    [SerializeField]
    private GameObject m_AgentContainer;

    [Header("Tutorial")]
    [SerializeField]
    private TutorialElement m_AgentTutorialElement;
    [SerializeField]
    private TutorialElement[] m_AgentEquipTutorialElements;
    [SerializeField]
    private TutorialElement m_CurrentItemTutorialElement;
    [SerializeField]
    private TutorialElement m_CurrentItemPowerTutorialElement;

    private PanelAgentAgency m_AgentPanelInstance;

    private Agent m_Agent;

    private AgentSkillsLayoutGroup m_SkillsLayoutGroup;

    protected override CharacteristicContainerEquipable Equipper
    {
        get
        {
            return m_Agent;
        }
    }

    protected override int ItemIndexStart
    {
        get
        {
            return 0;
        }
    }

    protected override List<PanelEquipItem> EquipPanels
    {
        get
        {
            return m_AgentPanelInstance.EquipPanels;
        }
    }

    public override void Setup(object aInfo)
    {
        base.Setup(aInfo);

        // aInfo must be an object array holding an Agent and then a boxed int slot index; a
        // shorter array or a non-int second entry throws.
        object[] sentParameters = aInfo as object[];
        m_Agent = sentParameters[0] as Agent;
        m_SelectedEquipmentSlot = (int)sentParameters[1];

        PanelAgentAgencyData data = new PanelAgentAgencyData(m_Agent);
        data.State = PanelAgentAgency.EState.Equip;
        // Instantiated under the container without keeping its world position, so it takes the
        // container's layout.
        m_AgentPanelInstance = GameObject.Instantiate(m_AgentPanelPrefab, m_AgentContainer.transform, false);
        m_AgentPanelInstance.SetData(data);
        // Set before the panel's Setup, so the skill row hides the Add state when it next lays out
        // its buttons.
        m_AgentPanelInstance.GetSkillRowLayout().DisplayAddSkillButton = false;
        m_AgentPanelInstance.Setup();
        m_AgentPanelInstance.DeactivateSkills();
        m_AgentPanelInstance.PanelButton.interactable = false;
        m_EquippedItemPanel.PanelButton.interactable = false;

        SetupTutorial();

        RefreshEquipmentDisplay();
    }

    private void SetupTutorial()
    {
        m_AgentPanelInstance.PanelButton.InjectTutorialElement(m_AgentTutorialElement);

        // Tutorial elements are paired with equip panels by index, stopping at whichever list is
        // shorter.
        for (int i = 0; i < m_AgentPanelInstance.EquipPanels.Count; i++)
        {
            if (i >= m_AgentEquipTutorialElements.Length)
            {
                break;
            }

            m_AgentPanelInstance.EquipPanels[i].Button.InjectTutorialElement(m_AgentEquipTutorialElements[i]);
        }

        m_EquippedItemPanel.PanelButton.InjectTutorialElement(m_CurrentItemTutorialElement);
        m_EquippedItemPanel.PowerText.transform.InjectTutorialElement(m_CurrentItemPowerTutorialElement);
    }

    public void OnBackButtonClicked()
    {
        // Sends the agent id as the agency screen's argument, which focuses the carousel on this
        // agent.
        Manager.CDCore.BroadcastCommand(CDDispatchId.SCREEN_CHANGE_CURRENT, EScreen.AgencyScreen, m_Agent.UniqueId);
    }

    public void OnHelpButtonClicked()
    {
        // Presses within the 0.2-second global cooldown are ignored, so rapid taps do not open the
        // help screen twice.
        if (GlobalCooldown.IsOnCooldown(0.2f))
        {
            return;
        }

        Manager.CDCore.BroadcastCommand(CDDispatchId.SCREEN_OPEN, EScreen.HelpScreen);
    }

    protected override void EquipItem(PanelItemContent aItemContentPanel)
    {
        // Refresh runs before the base equip here but after the base unequip in UnequipItem; both
        // end by refreshing the panel's power value.
        Refresh();
        base.EquipItem(aItemContentPanel);
        m_AgentPanelInstance.RefreshPower();
    }

    protected override void UnequipItem(PanelItemContent aItemContentPanel)
    {
        base.UnequipItem(aItemContentPanel);
        Refresh();
        m_AgentPanelInstance.RefreshPower();
    }

    public override void OnCommand(CDDispatch aDispatch)
    {
        // Handled cases do not reach base.OnCommand; only unmatched dispatches are forwarded.
        switch (aDispatch.m_DispatchID)
        {
            case CDDispatchId.SCREEN_CLOSE:
                {
                    // Closing the factory screen refreshes the equipment display.
                    if ((EScreen)aDispatch.m_Params[0] == EScreen.FactoryScreen)
                    {
                        this.Refresh();
                    }
                    break;
                }
            case CDDispatchId.EXECUTE_BACK_BUTTON_CODE:
                {
                    ManageSubMenuBackButtonAction((EBackButtonHandle)(aDispatch.m_Params[0]));
                    break;
                }
            default:
                {
                    base.OnCommand(aDispatch);
                    break;
                }
        }
    }

    private void ManageSubMenuBackButtonAction(EBackButtonHandle aBackButtonId)
    {
        if (aBackButtonId == EBackButtonHandle.AgentEquipScreen)
        {
            this.OnBackButtonClicked();
        }
    }
}
