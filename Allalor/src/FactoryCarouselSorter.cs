/*
 * Sorts item panel data in an item carousel by rarity, ascending or descending, comparing the
 * BaseItem each panel holds. Other sort types log an error and return 0.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class FactoryCarouselSorter : AbsCarouselSorter, IComparer<PanelItemData>
{

    public override void SortList()
    {
        // The carousel must be a DataDrivenCarousel of item panels, or the cast gives null and
        // Sort throws.
        DataDrivenCarousel<PanelItemContent,PanelItemData> carousel = m_Carousel as DataDrivenCarousel<PanelItemContent,PanelItemData>;
        carousel.Sort(Compare);
    }

    public int Compare(PanelItemData aX, PanelItemData aY)
    {
        return Compare(m_SortType, aX, aY);
    }

    public int Compare(ESortType aSortType, PanelItemData aElement, PanelItemData aOther)
    {
        switch (aSortType)
        {
            case ESortType.Rarity:
                return Compare(aElement, aOther, (aX, aY) => aX.GetData().Rarity.CompareTo(aY.GetData().Rarity));
            case ESortType.RarityDescendant:
                return Compare(aElement, aOther, (aX, aY) => aY.GetData().Rarity.CompareTo(aX.GetData().Rarity));
            default:
                Debug.LogError("FactoryCarouselSorter :: Compare :: SortType not found");
                return 0;
        }
    }

    /// <summary>
    /// When either panel is null, the panel data's own CompareTo is used; otherwise aComparison
    /// compares the two panels' Item values.
    /// </summary>
    public int Compare(PanelItemData aElement, PanelItemData aOther, Comparison<BaseItem> aComparison)
    {
        if (aElement == null || aOther == null)
        {
            return aElement.CompareTo(aOther);
        }

        return aComparison(aElement.Item, aOther.Item);
    }
}
