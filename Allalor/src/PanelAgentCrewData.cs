using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Data of an agent card of the crew screen: the agent (null for an empty card), its state, the
/// skills the destination recommends and whether the agent is locked (busy elsewhere).
/// </summary>
public class PanelAgentCrewData : CarouselElementData
{
    public Agent Agent;
    public PanelAgentCrew.EState State = PanelAgentCrew.EState.Normal;
    public List<string> RequieredSkill;
    public bool Locked;
    public bool IsTutorialPanel;

    /// <summary>
    /// When set, the card keeps the agent's picture once loaded; a card whose agent changes (the
    /// crew screen's selected agent) loads it each time.
    /// </summary>
    public bool UseCache = true;
    public Sprite AgentCardSprite;

    public PanelAgentCrewData()
    {
    }

    public PanelAgentCrewData(Agent aAgent)
    {
        Agent = aAgent;
    }
}
