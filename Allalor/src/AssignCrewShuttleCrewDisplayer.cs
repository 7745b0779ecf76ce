/*
 * Keeps a pool of crew cards under the container that grows as needed and never destroys a card.
 * DisplayShuttleCrew fills one card per agent in order and hides the spare cards. It shows the add
 * button only while the crew is below the shuttle's CrewSize stat. Card selections and add-button
 * clicks are forwarded to the two events this component owns.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// The crew of the shuttle being prepared: one agent card per crew member (a click picks it for
/// replacement, OnCrewAgentSelected) and, while the crew has a free seat, the add button
/// (OnAddButtonClicked).
/// </summary>
public class AssignCrewShuttleCrewDisplayer : MonoBehaviour
{
    [SerializeField] private PanelAgentCrew m_CrewAgentPrefab;
    [SerializeField] private RectTransform m_Container;
    [SerializeField] private Button m_AddButton;

    private readonly UnityEvent m_OnAddButtonClicked = new UnityEvent();
    private readonly PanelAgentCrew.PanelAgentCrewDataEvent m_OnCrewAgentSelected = new PanelAgentCrew.PanelAgentCrewDataEvent();
    private readonly List<PanelAgentCrew> m_CrewPanels = new List<PanelAgentCrew>();

    public UnityEvent OnAddButtonClicked { get { return m_OnAddButtonClicked; } }

    public PanelAgentCrew.PanelAgentCrewDataEvent OnCrewAgentSelected { get { return m_OnCrewAgentSelected; } }

    private void Awake()
    {
        if (m_AddButton != null)
        {
            // The button forwards to the owned event, so listeners attach to OnAddButtonClicked,
            // not to the button.
            m_AddButton.onClick.AddListener(m_OnAddButtonClicked.Invoke);
        }
    }

    public void DisplayShuttleCrew(Shuttle aShuttle, DSubZone aSubZoneData)
    {
        List<Agent> agents = aShuttle.GetAgents();
        for (int i = 0; i < agents.Count; i++)
        {
            // A card is created only when the index reaches the pool size. For example, with 2
            // cards and 3 agents, only the third card is made. Its selection listener is wired
            // once, at creation.
            if (i == m_CrewPanels.Count)
            {
                PanelAgentCrew panel = Instantiate(m_CrewAgentPrefab, m_Container, false);
                panel.OnSelectAgent.AddListener(m_OnCrewAgentSelected.Invoke);
                m_CrewPanels.Add(panel);
            }
            PanelAgentCrewData data = new PanelAgentCrewData(agents[i]);
            // Each card is given the subzone's recommended skills along with its agent.
            data.RequieredSkill = aSubZoneData.RecommendedSkills;
            m_CrewPanels[i].gameObject.SetActive(true);
            m_CrewPanels[i].SetData(data);
            m_CrewPanels[i].Refresh();
        }
        for (int i = agents.Count; i < m_CrewPanels.Count; i++)
        {
            m_CrewPanels[i].gameObject.SetActive(false);
        }

        if (m_AddButton != null)
        {
            // The CrewSize total is truncated to int. A total of 3.9 allows 3 agents, so with 3
            // agents on board the button is hidden.
            m_AddButton.gameObject.SetActive(agents.Count < (int)aShuttle.GetTotalStat(ECharacteristic.CrewSize).Total);
        }
    }
}
