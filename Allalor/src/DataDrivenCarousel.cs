/*
 * Carousel that keeps its list of data items apart from its view elements, so a few recycled views
 * can show many items. With recycling on, only the visible count plus one spare view exist. As the
 * carousel turns, UpdateElementPosition rotates views between the front and back of ElementList
 * while m_StartItemIndex records which item the first view shows. With recycling off, each added
 * item gets its own view. When pooling is enabled and the pool has an object, views come from the
 * pool; otherwise they come from the prefab.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DataDrivenCarousel<T, D> : CarouselGeneric<T> where T : CarouselElementGeneric<D> where D : CarouselElementData
{
    /// <summary>
    /// Spare view count added to GetMaxVisibleItems when recycling.
    /// </summary>
    public const int EXTRA_RECYCLE_PANELS = 1;
    /// <summary>
    /// Static counter shared by all carousels of the same closed generic type; AddData stamps each
    /// item with its next value as a string Id, which views compare to tell whether they already
    /// show an item.
    /// </summary>
    private static int DataId;
    [Header("Recycling")]

    [SerializeField]
    private T m_ElementPrefab;
    [SerializeField]
    private bool m_UseRecycling = true;
    [SerializeField]
    protected bool m_RemoveUnusedViews;
    [Header("Pooling")]
    [SerializeField]
    private bool m_UsePooling;
    [SerializeField]
    private PoolObjectId m_PoolObjectId;
    public Action<T> OnViewInstanceCreated;
    public Action<T> OnViewInstanceRemoved;
    public Action<int> OnDataFocusChange;

    /// <summary>
    /// Item count seen by the last SetupViewInstances; an unchanged count makes that method return
    /// early, and Clear resets it to 0.
    /// </summary>
    private int m_PreviousItemCount;

    private List<D> m_DataList = new List<D>();

    public override bool UseRecycling
    {
        get
        {
            return m_UseRecycling;
        }
    }

    public T ElementPrefab
    {
        get
        {
            return m_ElementPrefab;
        }
    }

    public List<D> DataList
    {
        get
        {
            return m_DataList;
        }
        protected set
        {
            m_DataList = value;
        }
    }

    /// <summary>
    /// Gives the item a fresh Id and appends it. If a view already sits at the item's index, that
    /// view is bound to it; without recycling, a new view is also created for it.
    /// </summary>
    public virtual void AddData(D aElementData)
    {
        aElementData.Id = DataId.ToString();
        DataId++;
        m_DataList.Add(aElementData);
        int dataIndex = m_DataList.IndexOf(aElementData);
        if (dataIndex < ElementList.Count)
        {
            UpdateElementData(dataIndex, ElementList[dataIndex]);
        }

        if (!m_UseRecycling)
        {
            T element = AddNewElement();
            element.SetData(aElementData);
        }
    }

    /// <summary>
    /// With pooling, takes an object from the pool and instantiates the prefab only when the pool
    /// returns null; either way AddElement then registers the view with the carousel.
    /// </summary>
    private T AddNewElement(bool aWorldPosition = false)
    {
        T element = null;
        if (m_UsePooling)
        {
            PoolObject poolObject = Manager.Pool.GetFromPool(m_PoolObjectId,true,true);
            if (poolObject != null)
            {
                element = poolObject.GetComponent<T>();
            }
            else
            {
                element = Instantiate(m_ElementPrefab);
            }
        }
        else
        {
            element = Instantiate(m_ElementPrefab);
        }

        AddElement(element,aWorldPosition);
        return element;
    }

    /// <summary>
    /// Without recycling, the view at the item's index is removed first, because the index must be
    /// looked up before the item leaves DataList.
    /// </summary>
    public virtual void RemoveData(D aElementData)
    {
        if (!m_UseRecycling)
        {
            RemoveElement(this.ElementList[m_DataList.IndexOf(aElementData)]);
        }
        m_DataList.Remove(aElementData);
    }

    /// <summary>
    /// Views carrying a PoolObject go back to the pool and are passed to the base without
    /// destruction; all others are passed with destroy set to true.
    /// </summary>
    public override void RemoveElement(T aElement, bool aIsDestroyGameObject = true)
    {
        bool isDestroy = true;
        if (m_UsePooling)
        {
            PoolObject poolObject = aElement.GetComponent<PoolObject>();
            if (poolObject != null)
            {
                poolObject.ReturnToPool();
                isDestroy = false;
            }
        }
        base.RemoveElement(aElement, isDestroy);
    }

    /// <summary>
    /// With recycling, the item count is the data count, since views are fewer than items.
    /// </summary>
    public override int GetItemCount()
    {
        if (m_UseRecycling)
        {
            return m_DataList.Count;
        }
        else
        {
            return base.GetItemCount();
        }
    }

    /// <summary>
    /// Positions outside DataList are ignored, so a spare view past the last item keeps its
    /// previous data.
    /// </summary>
    private void UpdateElementData(int aPosition, T aElement)
    {
        if (aPosition >= 0 && aPosition < DataList.Count)
        {
            CarouselElementGeneric<D> element = aElement;
            element.SetData(DataList[aPosition]);
        }
    }

    public void RefreshElement(D aData)
    {
        int elementIndex = DataList.IndexOf(aData);
        if (elementIndex >= 0)
        {
            base.RefreshElement(elementIndex);
        }
    }

    /// <summary>
    /// Item angle in radians is its slot angle plus current rotation plus start angle; e.g. with
    /// m_MaxItemDisplay 8 the slot angle is 2π/8 ≈ 0.785, so item 2 at rotation 0 and start angle 0
    /// sits at ≈ 1.571.
    /// </summary>
    private float GetIndexAngle(int aItemIndex, float aAngleElement)
    {
        return aItemIndex * aAngleElement + m_CurrentRotation + m_StartAngle;
    }
    /// <summary>
    /// Visible means strictly within m_DisplayAngle on either side of m_StartAngle.
    /// </summary>
    private bool IsIndexVisible(int aItemIndex, float aAngleElement)
    {
        float itemAngle = this.GetIndexAngle(aItemIndex, aAngleElement);
        return itemAngle > m_StartAngle - m_DisplayAngle && itemAngle < m_StartAngle + m_DisplayAngle;
    }
    /// <summary>
    /// Sets how many views exist: one per item without recycling, or with recycling the smaller of
    /// the item count and visible maximum plus one; e.g. 20 items and 5 visible give 6 views, while
    /// 3 items give 3.
    /// </summary>
    public void SetupViewInstances()
    {
        int itemCount = GetItemCount();
        if (m_PreviousItemCount == itemCount)
        {
            return;
        }

        int elementCount = itemCount;

        if (UseRecycling)
        {
            int itemVisibleCount = GetMaxVisibleItems();
            elementCount = Mathf.Min(itemCount, itemVisibleCount + EXTRA_RECYCLE_PANELS);
        }

        if (m_RemoveUnusedViews)
        {
            // Removes surplus views from the end, highest index first, so lower indices stay valid
            // while removing.
            for (int i = ElementList.Count - 1; i > elementCount; i--)
            {
                T removedElement = ElementList[i];
                this.RemoveElement(removedElement);
                if (OnViewInstanceRemoved != null)
                {
                    OnViewInstanceRemoved(removedElement);
                }
            }
        }

        // Adds views up to elementCount, notifying OnViewInstanceCreated after each one.
        for (int i = ElementList.Count; i < elementCount; i++)
        {
            this.AddNewElement();
            if (OnViewInstanceCreated != null)
            {
                OnViewInstanceCreated(ElementList[i]);
            }
        }

        m_PreviousItemCount = itemCount;
    }

    /// <summary>
    /// Rebinds and refreshes a visible view when its data Id differs from the item now at that
    /// position; views with no data yet are left alone here.
    /// </summary>
    protected override void OnElementVisible(int aPosition, T aElement)
    {
        base.OnElementVisible(aPosition, aElement);

        if (aElement.Data != null && aPosition < DataList.Count && aElement.Data.Id != DataList[aPosition].Id)
            {
                UpdateElementData(aPosition, aElement);
                aElement.Refresh();
            }
    }

    /// <summary>
    /// Recycling layout. While the item before m_StartItemIndex is visible, the last view moves to
    /// the front and is bound to that item. While the first item is hidden, the first view is
    /// hidden and moved to the back. Each remaining view is then placed on an ellipse by its item
    /// angle, or hidden when its item is off the arc.
    /// </summary>
    protected override void UpdateElementPosition()
    {
        if (!UseRecycling)
        {
            base.UpdateElementPosition();
            return;
        }

        // Slot angle in radians: a full circle divided by m_MaxItemDisplay.
        float angleElement = 360 * Mathf.Deg2Rad / m_MaxItemDisplay;
        int itemCount = GetItemCount();

        SetupViewInstances();

        while (m_StartItemIndex > 0 && IsIndexVisible(m_StartItemIndex - 1, angleElement))
        {
            m_StartItemIndex--;

            SendLastElementToFirst();
            UpdateElementData(m_StartItemIndex, ElementList[0]);

            if (ElementList[0].IsVisible)
            {
                ElementList[0].Refresh();
            }

            ElementList[0].SetVisible(true);
            ElementList[0].transform.SetAsFirstSibling();
        }
        while (m_StartItemIndex < itemCount && !IsIndexVisible(m_StartItemIndex, angleElement))
        {
            m_StartItemIndex++;
            ElementList[0].SetVisible(false);
            SendFirstElementToLast();
        }

        // When every item has scrolled out, the window wraps back to item 0.
        if (m_StartItemIndex == itemCount)
        {
            m_StartItemIndex = 0;
        }
        int elementIndex = 0;

        int centerElementIndex = GetCenterElementIndex();
        if (UseRecycling)
        {
            // Converts the centre item's data index into an index within ElementList.
            centerElementIndex -= m_StartItemIndex;
        }

        m_StartItemIndex = Mathf.Max(m_StartItemIndex, 0);

        int lastItemIndex = Mathf.Min(m_StartItemIndex + ElementList.Count, itemCount);
        for (int i = m_StartItemIndex; i < lastItemIndex; i++)
        {
            T element = ElementList[elementIndex];


            if (IsIndexVisible(i, angleElement))
            {
                if (!element.IsVisible)
                {
                    this.UpdateElementData(i, element);
                    element.SetVisible(true);
                    this.UpdateElementSiblingIndex(elementIndex, centerElementIndex);
                }

                this.OnElementVisible(i, element);

                float angleFinal = this.GetIndexAngle(i, angleElement);

                Vector3 localPosition = element.transform.localPosition;

                // x uses the cosine of the angle and z the sine, each with its own offset, scaled
                // by half the container width times m_WidthMod or m_DepthMod.
                localPosition.x = -Mathf.Cos(angleFinal + m_OffsetX) * Container.rect.width * m_WidthMod * 0.5f;
                localPosition.z = -Mathf.Sin(angleFinal + m_OffsetY) * Container.rect.width * m_DepthMod * 0.5f;

                element.SetPosition(localPosition);

                // Because -z divided by the depth radius equals the sine used for z, this is (1 -
                // sine) × π/m_DisplayAngle; e.g. sine 1 gives 0, sine 0 gives π/m_DisplayAngle,
                // and sine -1 gives twice that.
                float fatorElement = (1 - (-localPosition.z / (Container.rect.width * m_DepthMod * 0.5f))) * (Mathf.PI / m_DisplayAngle);

                element.SetDepth(fatorElement);
            }
            else
            {
                element.SetVisible(false);
            }
            elementIndex++;

        }

        // Views left over after the last item are hidden.
        for (; elementIndex < ElementList.Count; elementIndex++)
        {
            T element = ElementList[elementIndex];
            element.SetVisible(false);
        }

        m_ActiveChildCount = GetActiveChildCount();

    }

    /// <summary>
    /// With recycling, every item counts as active, so GetActiveChildCount equals the data count.
    /// </summary>
    public override bool IsElementActive(int aIndex)
    {
        if (UseRecycling)
        {
            return true;
        }
        return base.IsElementActive(aIndex);
    }

    protected override int GetActiveChildCount()
    {
        int totalActive = 0;
        for (int i = 0; i < DataList.Count; i++)
        {
            if (IsElementActive(i))
            {
                totalActive++;
            }
        }

        return totalActive;
    }

    /// <summary>
    /// Unless aDataOnly is set, the base clears the views first. In both cases remaining views are
    /// hidden and unbound, data is emptied, and the count cache and start index reset so the next
    /// SetupViewInstances rebuilds.
    /// </summary>
    public void Clear(bool aDataOnly = false, bool aIsDestroyGameObject = true)
    {
        if (!aDataOnly)
        {
            base.Clear(aIsDestroyGameObject);
        }

        for (int i = 0; i < ElementList.Count; i++)
        {
            T element = ElementList[i];
            element.SetVisible(false);
            element.SetData(null);
        }

        DataList.Clear();
        m_PreviousItemCount = 0;
        m_StartItemIndex = 0;
    }

    /// <summary>
    /// Pooled views go back to the pool before the data is cleared and the base tears down.
    /// </summary>
    protected override void OnDestroy()
    {
        if (m_UsePooling)
        {
            for (int i = 0; i < ElementList.Count; i++)
            {
                T element = ElementList[i];
                PoolObject poolObject = element.GetComponent<PoolObject>();
                if (poolObject != null)
                {
                    poolObject.ReturnToPool();
                }
            }
        }

        DataList.Clear();
        base.OnDestroy();
    }

    /// <summary>
    /// Sorts only DataList, and List.Sort is unstable, so equal items may swap; shown views are
    /// rebound by RefreshViewElements or the next layout.
    /// </summary>
    public virtual void Sort(Comparison<D> aCompare)
    {
        DataList.Sort(aCompare);
    }

    /// <summary>
    /// Binds each view to the item at m_StartItemIndex plus its own index, refreshes views that are
    /// visible, and hides views past the end of the data.
    /// </summary>
    public void RefreshViewElements()
    {
        this.SetupViewInstances();

        int firstVisibleDataIndex = this.m_StartItemIndex;

        for (int i = 0; i < ElementList.Count; i++)
        {
            if (firstVisibleDataIndex + i < DataList.Count)
            {
                UpdateElementData(firstVisibleDataIndex+i, ElementList[i]);

                if (ElementList[i].IsVisible)
                {
                    this.ElementList[i].Refresh();
                }
            }
            else
            {
                this.ElementList[i].SetVisible(false);
            }
        }
    }
    /// <summary>
    /// Recounts active items so the base focuses with the current count.
    /// </summary>
    public override void FocusOnElement(int aElementIndex, float aDuration = 0, System.Action aOnMoveFinished = null)
    {
        m_ActiveChildCount = GetActiveChildCount();
        base.FocusOnElement(aElementIndex, aDuration, aOnMoveFinished);
    }

    /// <summary>
    /// Linear search by GetDataId(); returns the first match, or null.
    /// </summary>
    public D FindDataById(string aId)
    {
        for (int i = 0; i < m_DataList.Count; i++)
        {
            D element = m_DataList[i];
            if (element.GetDataId() == aId)
            {
                return m_DataList[i];
            }
        }

        return null;
    }
    private int GetDataIndex(D aData)
    {
        return m_DataList.IndexOf(aData);
    }

    /// <summary>
    /// OnDataFocusChange receives the centre data index, and is called only when there is data.
    /// </summary>
    protected override void ElementFocusChange()
    {
        base.ElementFocusChange();
        if (DataList.Count > 0 && OnDataFocusChange != null)
        {
            OnDataFocusChange(GetCenterElementIndex());
        }
    }

    /// <summary>
    /// Focuses by data; an item not in the list gives index -1.
    /// </summary>
    public void FocusOnElement(D aData, float aDuration = 0, System.Action aOnMoveFinished = null)
    {
        FocusOnElement(GetDataIndex(aData), aDuration, aOnMoveFinished);
    }

    /// <summary>
    /// With recycling, the centre item's data index is shifted by m_StartItemIndex to locate its
    /// view; returns null when no view holds that item.
    /// </summary>
    public override T GetCenterElement()
    {
        int index = this.GetCenterElementIndex();
        if (this.UseRecycling)
        {
            index -= this.m_StartItemIndex;
        }
        if (index < 0 || index >= this.ElementList.Count)
        {
            return null;
        }

        return ElementList[index];
    }

    public T GetViewElement(int aDataIndex)
    {
        D data = DataList[aDataIndex];
        return GetViewElement(data);
    }

    /// <summary>
    /// Matches by the stamped Id, not by reference, and returns null when the item is not bound to
    /// any view.
    /// </summary>
    public T GetViewElement(D aData)
    {
        for (int i = 0; i < ElementList.Count; i++)
        {
            if (ElementList[i].Data != null)
            {
                if (ElementList[i].Data.Id == aData.Id)
                {
                    return ElementList[i];
                }
            }
        }

        return null;
    }

    public void TryRefreshView(int aDataIndex)
    {
        D data = DataList[aDataIndex];
        this.TryRefreshView(data);
    }

    /// <summary>
    /// Refreshes the item's view only if one currently shows it.
    /// </summary>
    public void TryRefreshView(D aData)
    {
        T element = GetViewElement(aData);
        if (element != null)
        {
            element.Refresh();
        }
    }

    /// <summary>
    /// Rotates the view list left by one; lists of 0 or 1 views stay unchanged.
    /// </summary>
    private void SendFirstElementToLast()
    {
        if (ElementList.Count <= 1)
        {
            return;
        }

        T element = ElementList[0];
        ElementList.Remove(element);
        ElementList.Add(element);
    }
    /// <summary>
    /// Rotates the view list right by one, moving the last view to index 0.
    /// </summary>
    private void SendLastElementToFirst()
    {
        if (ElementList.Count <= 1)
        {
            return;
        }

        int lastIndex = this.ElementList.Count;
        T element = ElementList[lastIndex-1];
        ElementList.Remove(element);
        ElementList.Insert(0, element);
    }
}
