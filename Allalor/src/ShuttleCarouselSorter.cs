/*
 * Orders shuttle carousel elements by the sort type stored in m_SortType. SortList sorts the
 * carousel with the two-argument Compare, which dispatches on m_SortType to a per-type comparison
 * of the underlying Shuttle objects. Each descending variant swaps the operands of its ascending
 * one. The three-argument helper falls back to the elements' own CompareTo when either element has
 * no Shuttle. SortByLastSort sorts again in the opposite direction of the current type.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ShuttleCarouselSorter : AbsCarouselSorter, IComparer<CarouselElementShuttle>
{
    public override void SortList()
    {
        ((CarouselGeneric<CarouselElementShuttle>)m_Carousel).Sort(Compare);
    }

    public int Compare(CarouselElementShuttle aX, CarouselElementShuttle aY)
    {
        return Compare(m_SortType, aX, aY);
    }

    public int Compare(ESortType aSortType, CarouselElementShuttle aElement, CarouselElementShuttle aOther) {
        switch (aSortType) {
            
            // Ordinal comparison goes by character codes, so it is case-sensitive: "Zeta" sorts
            // before "alpha".
            case ESortType.Name:
                return Compare(aElement, aOther, (aX, aY) => {
                    return String.CompareOrdinal(aX.ShuttleName, aY.ShuttleName);
                });

            case ESortType.NameDescendant:
                return Compare(aElement, aOther, (aX, aY) => {
                    return String.CompareOrdinal(aY.ShuttleName, aX.ShuttleName);
                });

            // Power uses GetSelfTotal while Crew below uses GetTotalStat; both compare the Total
            // field of the result.
            case ESortType.Power:
                return Compare(aElement, aOther, (aX, aY) => {
                    return aX.GetSelfTotal(ECharacteristic.Power).Total.CompareTo(aY.GetSelfTotal(ECharacteristic.Power).Total);
                });

            case ESortType.PowerDescendant:
                return Compare(aElement, aOther, (aX, aY) => {
                    return aY.GetSelfTotal(ECharacteristic.Power).Total.CompareTo(aX.GetSelfTotal(ECharacteristic.Power).Total);
                });

            case ESortType.Energy:
                return Compare(aElement, aOther, (aX, aY) => {
                    return aX.Energy.CompareTo(aY.Energy);
                });

            case ESortType.EnergyDescendant:
                return Compare(aElement, aOther, (aX, aY) => {
                    return aY.Energy.CompareTo(aX.Energy);
                });

            case ESortType.Crew:
                return Compare(aElement, aOther, (aX, aY) => {
                    return aX.GetTotalStat(ECharacteristic.CrewSize).Total.CompareTo(aY.GetTotalStat(ECharacteristic.CrewSize).Total);
                });

            case ESortType.CrewDescendant:
                return Compare(aElement, aOther, (aX, aY) => {
                    return aY.GetTotalStat(ECharacteristic.CrewSize).Total.CompareTo(aX.GetTotalStat(ECharacteristic.CrewSize).Total);
                });

            // Types are compared by the text of ShuttleType.ToString, not by its numeric value.
            case ESortType.Type:
                return Compare(aElement, aOther, (aX, aY) => {
                    return String.CompareOrdinal(aX.ShuttleType.ToString(), aY.ShuttleType.ToString());
                });

            case ESortType.TypeDescendant:
                return Compare(aElement, aOther, (aX, aY) => {
                    return String.CompareOrdinal(aY.ShuttleType.ToString(), aX.ShuttleType.ToString());
                });

            // TotalHealth sorts by MaxEnergy.
            case ESortType.TotalHealth:
                return Compare(aElement, aOther, (aX, aY) => {
                    return aX.MaxEnergy.CompareTo(aY.MaxEnergy);
                });

            case ESortType.TotalHealthDescendant:
                return Compare(aElement, aOther, (aX, aY) => {
                    return aY.MaxEnergy.CompareTo(aX.MaxEnergy);
                });

            case ESortType.Rarity:
                return Compare(aElement, aOther, (aX, aY) => {
                    return aX.GetData().Rarity.CompareTo(aY.GetData().Rarity);
                });

            case ESortType.RarityDescendant:
                return Compare(aElement, aOther, (aX, aY) => {
                    return aY.GetData().Rarity.CompareTo(aX.GetData().Rarity);
                });

            // These types log an error and return 0, so every pair counts as equal and the sort
            // gets no ordering from them.
            case ESortType.Skill:
            case ESortType.SkillDescendant:
            case ESortType.Race:
            case ESortType.RaceDescendant:
                Debug.LogError("CarouselElementShuttle :: Compare :: SortType (" + aSortType + ") not supported for this element (" + aOther.GetType() + ")");
                return 0;

            default:
                Debug.LogError("CarouselElementShuttle :: Compare :: SortType not found");
                return 0;
        }
    }
    
    /// <summary>
    /// aComparison is applied only when both elements carry a Shuttle; otherwise the element
    /// CompareTo decides, whatever the sort type.
    /// </summary>
    public int Compare(CarouselElementShuttle aElement, CarouselElementShuttle aOther, Comparison<Shuttle> aComparison) {
        if(aElement.Shuttle == null || aOther.Shuttle == null) {
            return aElement.CompareTo(aOther);
        }

        return aComparison(aElement.Shuttle, aOther.Shuttle);
    }

    /// <summary>
    /// Flips the current type to its opposite direction and sorts again: Power becomes
    /// PowerDescendant, and PowerDescendant becomes Power. Types not listed in this switch only log
    /// an error.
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
            case ESortType.Energy:
                Sort(ESortType.EnergyDescendant, true);
                break;
            case ESortType.EnergyDescendant:
                Sort(ESortType.Energy, true);
                break;
            case ESortType.Crew:
                Sort(ESortType.CrewDescendant, true);
                break;
            case ESortType.CrewDescendant:
                Sort(ESortType.Crew, true);
                break;
            case ESortType.TotalHealth:
                Sort(ESortType.TotalHealthDescendant, true);
                break;
            case ESortType.TotalHealthDescendant:
                Sort(ESortType.TotalHealth, true);
                break;
            case ESortType.Type:
                Sort(ESortType.TypeDescendant, true);
                break;
            case ESortType.TypeDescendant:
                Sort(ESortType.Type, true);
                break;
            
            default:
                Debug.LogError("CarouselAgent :: SortByLastSort :: ESortType not found: " + m_SortType);
                break;
        }
    }
}
