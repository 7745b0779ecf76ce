/*
 * Drives the hire slot inside an agent card. The transaction button opens the agency hire screen,
 * and a click on the host panel is forwarded to that button. The texts switch between hire and
 * replace wording through the localization keys. A flag makes sure the hire wording is re-applied
 * only after the panel has been in replace mode.
 */
using UnityEngine;

public class HireAgentPanel : MonoBehaviour
{
    [SerializeField] private PanelAgentAgency m_AgentPanel;

    [Header("Hire")]
    [SerializeField] private TransactionButton m_HireButton;
    [SerializeField] private LocalizableText m_HireButtonLocText;
    [SerializeField] private LocalizableText m_HireTitleLocText;
    [SerializeField] private LocalizableText m_HireDescLocText;

    [Header("LocKeys")]
    [SerializeField] private string m_HireConfirmationLocKey;
    [SerializeField] private string m_ReplaceTitleLocKey;
    [SerializeField] private string m_ReplaceDescLocKey;
    [SerializeField] private string m_ReplaceButtonLocKey;
    [SerializeField] private string m_HireTitleLocKey;
    [SerializeField] private string m_HireDescLocKey;
    [SerializeField] private string m_HireButtonLocKey;

    private bool m_ReplaceMode = false;

    void Start()
    {
        // The transaction button is priced with the configured hire-agent price as a one-item lot
        // list, and it calls OnHireButtonClicked when used.
        m_HireButton.Setup("Agency", "Hire new agent", new System.Collections.Generic.List<TemplateItemLot>() { TemplateConfig.AgencyConfig.HireAgentPrice }, OnHireButtonClicked);
    }

    void OnEnable()
    {
        // The listener is added on enable and removed on disable, so toggling the object never
        // stacks duplicate callbacks.
        m_AgentPanel.OnClick.AddListener(OnPanelClicked);
    }

    void OnDisable()
    {
        m_AgentPanel.OnClick.RemoveListener(OnPanelClicked);
    }

    private void OnPanelClicked(PanelAgentAgencyData aData)
    {
        // A click on the agent panel simulates a press of the hire button's underlying Unity
        // button.
        m_HireButton.Button.onClick.Invoke();
    }

    private void OnHireButtonClicked()
    {
        AskOpenHireScreen();
    }

    public void DisplayReplaceMode()
    {
        m_HireTitleLocText.SetLocId(m_ReplaceTitleLocKey);
        m_HireDescLocText.SetLocId(m_ReplaceDescLocKey);
        m_HireButtonLocText.SetLocId(m_ReplaceButtonLocKey);
        m_ReplaceMode = true;
    }

    public void DisplayHireMode()
    {
        if (m_ReplaceMode)
        {
            m_HireTitleLocText.SetLocId(m_HireTitleLocKey);
            m_HireDescLocText.SetLocId(m_HireDescLocKey);
            m_HireButtonLocText.SetLocId(m_HireButtonLocKey);

            m_ReplaceMode = false;
        }
    }

    public void AskOpenHireScreen()
    {
        // Opens the background screen first, then switches the agency screen to the hire
        // selection.
        Manager.CDCore.BroadcastCommand(CDDispatchId.SCREEN_OPEN, new object[] { EScreen.BackgroundScreen });
        Manager.CDCore.BroadcastCommand(CDDispatchId.SCREEN_CHANGE_SPECIFIC, new object[] { EScreen.AgencyScreen, EScreen.SelectAgentHire });
    }
}
