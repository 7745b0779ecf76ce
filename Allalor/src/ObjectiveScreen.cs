using UnityEngine;

/// <summary>
/// The command center: the objectives (current milestone) tab and the reputation tab. It opens on
/// the tab given in its setup info (object[] { ETabType, ... }), else on the objectives.
/// </summary>
public class ObjectiveScreen : BaseScreen
{
    public enum ETabType
    {
        Objectives,
        Reputation
    }

    [SerializeField] private AllalorToggle m_ObjectivesToggle;
    [SerializeField] private AllalorToggle m_ReputationToggle;
    [SerializeField] private GameObject m_ObjectivesPanel;
    [SerializeField] private GameObject m_ReputationPanel;

    public ETabType CurrentTab { get; private set; }

    public override void Setup(object aInfo)
    {
        base.Setup(aInfo);

        object[] info = aInfo as object[];
        SelectTab(info != null && info.Length > 0 && info[0] is ETabType ? (ETabType)info[0] : ETabType.Objectives);
    }

    public void SelectTab(ETabType aTab)
    {
        CurrentTab = aTab;
        if (m_ObjectivesToggle != null)
        {
            m_ObjectivesToggle.isOn = aTab == ETabType.Objectives;
        }
        if (m_ReputationToggle != null)
        {
            m_ReputationToggle.isOn = aTab == ETabType.Reputation;
        }
        if (m_ObjectivesPanel != null)
        {
            m_ObjectivesPanel.SetActive(aTab == ETabType.Objectives);
        }
        if (m_ReputationPanel != null)
        {
            m_ReputationPanel.SetActive(aTab == ETabType.Reputation);
        }
    }

    /// <summary>
    /// Handler of the tab toggles.
    /// </summary>
    public void BtnTabToggle_OnValueChange(AllalorToggle aToggle)
    {
        if (aToggle.isOn)
        {
            SelectTab(aToggle == m_ReputationToggle ? ETabType.Reputation : ETabType.Objectives);
        }
    }
}
