/*
 * Base for carousel sorters: Sort stores a new sort type and calls SortList, but repeating the
 * current type with inversion allowed calls SortByLastSort instead, which does nothing unless a
 * subclass overrides it.
 */
using UnityEngine;

public abstract class AbsCarouselSorter : MonoBehaviour
{
	[SerializeField]
    protected BaseCarousel m_Carousel;
    protected ESortType m_SortType;

    public ESortType SortType
    {
        get
        {
            return m_SortType;
        }
    }

    public void Sort(ESortType aSortType, bool aInvertSortType = true)
    {
        if (aSortType == m_SortType && aInvertSortType)
        {
            SortByLastSort();
        }
        else
        {
            m_SortType = aSortType;
            SortList();
        }
    }

    public abstract void SortList();

    public virtual void SortByLastSort()
    {

    }
}
