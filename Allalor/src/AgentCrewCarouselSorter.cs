/*
 * Sorts a carousel of agent-crew panel data by agent name, total power, skill count or race id,
 * each ascending or descending. SortList gives the carousel a comparison driven by the stored sort
 * type, every case compares the two panels' Agent objects through a guarding helper, and
 * SortByLastSort flips the current type to the other direction before re-sorting.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AgentCrewCarouselSorter : AbsCarouselSorter, IComparer<PanelAgentCrewData>
{
    public override void SortList()
    {
        // The carousel field must hold a DataDrivenCarousel of these crew panel types; the as-cast
        // otherwise gives null and Sort throws.
        DataDrivenCarousel<PanelAgentCrew,PanelAgentCrewData> carousel = m_Carousel as DataDrivenCarousel<PanelAgentCrew,PanelAgentCrewData>;
        carousel.Sort(Compare);
    }

    /// <summary>
    /// Uses the sort type most recently stored by Sort.
    /// </summary>
    public int Compare(PanelAgentCrewData aX, PanelAgentCrewData aY)
    {
        return Compare(m_SortType, aX, aY);
    }

    /// <summary>
    /// Ordinal string comparison orders names by character code. Descending variants swap
    /// arguments. Crew types and unmatched values, including Rarity, log an error and return 0,
    /// leaving the pair unordered.
    /// </summary>
    public int Compare(ESortType aSortType, PanelAgentCrewData aElement, PanelAgentCrewData aOther)
    {
        switch (aSortType)
        {
            case ESortType.Name:
                return Compare(aElement, aOther, (aX, aY) => string.CompareOrdinal(aX.AgentName, aY.AgentName));
            case ESortType.NameDescendant:
                return Compare(aElement, aOther, (aX, aY) => string.CompareOrdinal(aY.AgentName, aX.AgentName));
            case ESortType.Power:
                return Compare(aElement, aOther, (aX, aY) => aX.GetTotalStat(ECharacteristic.Power).Total.CompareTo(aY.GetTotalStat(ECharacteristic.Power).Total));
            case ESortType.PowerDescendant:
                return Compare(aElement, aOther, (aX, aY) => aY.GetTotalStat(ECharacteristic.Power).Total.CompareTo(aX.GetTotalStat(ECharacteristic.Power).Total));
            case ESortType.Skill:
                return Compare(aElement, aOther, (aX, aY) => aX.NumberOfSkill.CompareTo(aY.NumberOfSkill));
            case ESortType.SkillDescendant:
                return Compare(aElement, aOther, (aX, aY) => aY.NumberOfSkill.CompareTo(aX.NumberOfSkill));
            case ESortType.Race:
                return Compare(aElement, aOther, (aX, aY) => aX.RaceId.CompareTo(aY.RaceId));
            case ESortType.RaceDescendant:
                return Compare(aElement, aOther, (aX, aY) => aY.RaceId.CompareTo(aX.RaceId));
            case ESortType.Crew:
            case ESortType.CrewDescendant:
                Debug.LogError("CarouselElementShuttle :: Compare :: SortType (" + aSortType + ") not supported for this element (" + aOther.GetType() + ")");
                return 0;
            default:
                Debug.LogError("CarouselElementShuttle :: Compare :: SortType not found");
                return 0;
        }
    }

    /// <summary>
    /// Falls back to the panel data's CompareTo when a panel or its agent is missing; otherwise
    /// applies aComparison to the agents.
    /// </summary>
    public int Compare(PanelAgentCrewData aElement, PanelAgentCrewData aOther, Comparison<Agent> aComparison)
    {
        if (aElement == null || aOther == null || aElement.Agent == null || aOther.Agent == null)
        {
            return aElement.CompareTo(aOther);
        }

        return aComparison(aElement.Agent, aOther.Agent);
    }

    /// <summary>
    /// Pairs each type with its reverse, e.g. Skill with SkillDescendant; Sort then sees a
    /// different type, stores it and re-sorts. Other types only log an error.
    /// </summary>
    public override void SortByLastSort()
    {
        switch (m_SortType)
        {
            case ESortType.Name:
                Sort(ESortType.NameDescendant, true);
                break;
            case ESortType.NameDescendant:
                Sort(ESortType.Name, true);
                break;
            case ESortType.Power:
                Sort(ESortType.PowerDescendant, true);
                break;
            case ESortType.PowerDescendant:
                Sort(ESortType.Power, true);
                break;
            case ESortType.Skill:
                Sort(ESortType.SkillDescendant, true);
                break;
            case ESortType.SkillDescendant:
                Sort(ESortType.Skill, true);
                break;
            case ESortType.Race:
                Sort(ESortType.RaceDescendant, true);
                break;
            case ESortType.RaceDescendant:
                Sort(ESortType.Race, true);
                break;
            default:
                Debug.LogError("CarouselAgent :: SortByLastSort :: ESortType not found: " + m_SortType);
                break;
        }
    }
}
