using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Shuttle picker of the crew screen: shows one of the player's shuttles at a time (name, picture,
/// energy with the travel cost to the destination, crew icons); the previous and next buttons
/// cycle through them. Each shuttle shown is reported with its index (OnShipDisplayed).
/// </summary>
public class PanelShuttleCrew : MonoBehaviour
{
    [System.Serializable]
    public class ShipDisplayedEvent : UnityEvent<int>
    {
    }

    [SerializeField] private Button m_PanelButton;
    [SerializeField] private Button m_PreviousButton;
    [SerializeField] private Button m_NextButton;
    [SerializeField] private TextMeshProUGUI m_ShuttleNameText;
    [SerializeField] private RawImage m_ShuttleImage;
    [SerializeField] private ShuttleEnergyPanel m_ShuttleEnergyPanel;
    [SerializeField] private List<Image> m_AgentIcons = new List<Image>();

    private readonly ShipDisplayedEvent m_OnShipDisplayed = new ShipDisplayedEvent();
    private List<BaseItem> m_Ships = new List<BaseItem>();
    private string m_SubZoneId;
    private int m_CurrentShipIndex;

    public ShipDisplayedEvent OnShipDisplayed { get { return m_OnShipDisplayed; } }

    public Button PanelButton { get { return m_PanelButton; } }

    public int CurrentShipIndex { get { return m_CurrentShipIndex; } }

    private void Awake()
    {
        if (m_PreviousButton != null)
        {
            m_PreviousButton.onClick.AddListener(ShowPreviousShip);
        }
        if (m_NextButton != null)
        {
            m_NextButton.onClick.AddListener(ShowNextShip);
        }
    }

    /// <summary>
    /// Shows the first shuttle; the travel costs are to aSubZoneId.
    /// </summary>
    public void Setup(List<BaseItem> aShips, string aSubZoneId)
    {
        m_Ships = aShips;
        m_SubZoneId = aSubZoneId;
        DisplayShip(0);
    }

    public void ShowPreviousShip()
    {
        if (m_Ships.Count > 0)
        {
            DisplayShip((m_CurrentShipIndex + m_Ships.Count - 1) % m_Ships.Count);
        }
    }

    public void ShowNextShip()
    {
        if (m_Ships.Count > 0)
        {
            DisplayShip((m_CurrentShipIndex + 1) % m_Ships.Count);
        }
    }

    private void DisplayShip(int aIndex)
    {
        m_CurrentShipIndex = aIndex;
        bool hasShips = m_Ships.Count > 0;
        if (m_PreviousButton != null)
        {
            m_PreviousButton.interactable = m_Ships.Count > 1;
        }
        if (m_NextButton != null)
        {
            m_NextButton.interactable = m_Ships.Count > 1;
        }

        if (hasShips)
        {
            Shuttle shuttle = (Shuttle)m_Ships[aIndex];
            if (m_ShuttleNameText != null)
            {
                m_ShuttleNameText.text = LocalizationDriverExtension.GetString(allalor.localization.driver.LocalizationDriver.Instance, ELocSections.content, shuttle.ShuttleName);
            }
            if (m_ShuttleImage != null)
            {
                m_ShuttleImage.texture = AssetDictionaryUtil.GetFullTexture(shuttle.Data.AssetDictKey);
            }
            if (m_ShuttleEnergyPanel != null)
            {
                m_ShuttleEnergyPanel.Setup(shuttle, true);
                m_ShuttleEnergyPanel.DisplayCost(true, Manager.SpaceMap.GetTravelCost(shuttle, m_SubZoneId));
            }
            RefreshAgentIcons(false);
        }

        // Reported even without shuttles, so the screen can hide what needs one.
        m_OnShipDisplayed.Invoke(aIndex);
    }

    /// <summary>
    /// Shows the current shuttle's crew, one icon per agent; aRefreshEnergy also redraws the
    /// energy panel (the crew changes the shuttle's stats).
    /// </summary>
    public void RefreshAgentIcons(bool aRefreshEnergy)
    {
        if (m_Ships.Count == 0)
        {
            return;
        }
        Shuttle shuttle = (Shuttle)m_Ships[m_CurrentShipIndex];
        List<Agent> agents = shuttle.GetAgents();
        for (int i = 0; i < m_AgentIcons.Count; i++)
        {
            bool hasAgent = i < agents.Count;
            m_AgentIcons[i].gameObject.SetActive(hasAgent);
            if (hasAgent)
            {
                m_AgentIcons[i].sprite = AssetDictionaryUtil.GetCardSprite(agents[i].GetData().AssetDictKey);
            }
        }
        if (aRefreshEnergy && m_ShuttleEnergyPanel != null)
        {
            m_ShuttleEnergyPanel.Setup(shuttle, true);
        }
    }
}
