/*
 * Sorts black-market panels in a generic carousel. Only Name and NameDescendant are handled, and
 * both order by the transaction's numeric TemplateId.Id rather than any text; other types log an
 * error and return 0.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BlackMarketCarouselSorter : AbsCarouselSorter, IComparer<BlackMarketPanel>
{
    public override void SortList()
    {
        CarouselGeneric<BlackMarketPanel> carousel = m_Carousel as CarouselGeneric<BlackMarketPanel>;
        // The carousel must be a CarouselGeneric of BlackMarketPanel, or the as-cast gives null
        // and the call throws.
        carousel.Sort(Compare);
    }

    public int Compare(BlackMarketPanel aX, BlackMarketPanel aY)
    {
        return Compare(m_SortType, aX, aY);
    }

    public int Compare(ESortType aSortType, BlackMarketPanel aElement, BlackMarketPanel aOther)
    {
        switch (aSortType)
        {
            case ESortType.Name:
                return Compare(aElement, aOther, (aX, aY) => aX.TemplateId.Id.CompareTo(aY.TemplateId.Id));
            case ESortType.NameDescendant:
                return Compare(aElement, aOther, (aX, aY) => aY.TemplateId.Id.CompareTo(aX.TemplateId.Id));
            default:
                Debug.LogError("BlackMarketCarouselSorter :: Compare :: SortType not found");
                return 0;
        }
    }

    /// <summary>
    /// Compares the two panels' Transaction objects; if either panel is null, the panel's own
    /// CompareTo is used instead.
    /// </summary>
    public int Compare(BlackMarketPanel aElement, BlackMarketPanel aOther, Comparison<TTransaction> aComparison)
    {
        if (aElement == null || aOther == null)
        {
            return aElement.CompareTo(aOther);
        }

        return aComparison(aElement.Transaction, aOther.Transaction);
    }
}
