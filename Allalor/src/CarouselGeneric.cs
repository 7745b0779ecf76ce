using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Carousel laying its elements on a ring seen from the front. Item i sits at the angle
/// i * (2π / m_MaxItemDisplay) + m_CurrentRotation + m_StartAngle (radians); items within
/// m_DisplayAngle of m_StartAngle are visible, and the item at m_StartAngle is the center (focused)
/// one. Dragging turns the ring and the release snaps it onto the nearest item; FocusOnElement
/// turns it onto a given item, at once or over a duration. Layout changes are applied on the next
/// Update, so adding many elements lays them out once.
/// </summary>
public class CarouselGeneric<T> : BaseCarousel, IBeginDragHandler, IEndDragHandler, IDragHandler, IInitializePotentialDragHandler
    where T : CarouselElement
{
    [Header("Layout")]
    [SerializeField] private RectTransform m_Container;
    [SerializeField] protected int m_MaxItemDisplay = 8;
    [SerializeField] protected float m_StartAngle = -Mathf.PI * 0.5f;
    [SerializeField] protected float m_DisplayAngle = Mathf.PI * 0.5f;
    [SerializeField] protected float m_OffsetX;
    [SerializeField] protected float m_OffsetY;
    [SerializeField] protected float m_WidthMod = 1f;
    [SerializeField] protected float m_DepthMod = 1f;

    [Header("Input")]
    [SerializeField] private float m_DragSpeed = 1f;
    [SerializeField] private float m_SnapDuration = 0.2f;

    protected float m_CurrentRotation;
    protected int m_StartItemIndex;
    protected int m_ActiveChildCount;

    private readonly List<T> m_ElementList = new List<T>();
    private bool m_LayoutDirty;
    private int m_LastCenterIndex = -1;

    private bool m_IsMoving;
    private float m_MoveFrom;
    private float m_MoveTo;
    private float m_MoveDuration;
    private float m_MoveTime;
    private Action m_OnMoveFinished;

    public List<T> ElementList
    {
        get { return m_ElementList; }
    }

    public RectTransform Container
    {
        get { return m_Container != null ? m_Container : (RectTransform)transform; }
    }

    public override bool UseRecycling
    {
        get { return false; }
    }

    /// <summary>
    /// Radians between two neighbouring items.
    /// </summary>
    protected float AngleElement
    {
        get { return 360 * Mathf.Deg2Rad / Mathf.Max(1, m_MaxItemDisplay); }
    }

    protected override void Awake()
    {
        base.Awake();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        m_ElementList.Clear();
    }

    private void Update()
    {
        if (m_IsMoving)
        {
            m_MoveTime += Time.deltaTime;
            float t = m_MoveDuration > 0 ? Mathf.Clamp01(m_MoveTime / m_MoveDuration) : 1f;
            SetRotation(Mathf.Lerp(m_MoveFrom, m_MoveTo, t));
            if (t >= 1f)
            {
                EndMove();
            }
        }
        else if (m_LayoutDirty)
        {
            m_LayoutDirty = false;
            UpdateElementPosition();
        }
    }

    #region Elements

    public void AddElement(T aElement, bool aWorldPosition = false, int aIndex = -1)
    {
        aElement.transform.SetParent(Container, aWorldPosition);
        if (aIndex < 0 || aIndex > m_ElementList.Count)
        {
            m_ElementList.Add(aElement);
        }
        else
        {
            m_ElementList.Insert(aIndex, aElement);
        }
        aElement.InitCarouselElement(this);
        // Hidden until the layout shows it: a recycled view gets its data as it turns visible.
        aElement.SetVisible(false);
        m_LayoutDirty = true;
    }

    public virtual void RemoveElement(T aElement, bool aIsDestroyGameObject = true)
    {
        m_ElementList.Remove(aElement);
        DisposeElement(aElement, aIsDestroyGameObject);
        m_LayoutDirty = true;
    }

    /// <summary>
    /// Removes every element and turns the ring back to its first item.
    /// </summary>
    public void Clear(bool aIsDestroyGameObject)
    {
        for (int i = 0; i < m_ElementList.Count; i++)
        {
            DisposeElement(m_ElementList[i], aIsDestroyGameObject);
        }
        m_ElementList.Clear();
        m_CurrentRotation = 0;
        m_StartItemIndex = 0;
        m_ActiveChildCount = 0;
        m_LastCenterIndex = -1;
        m_IsMoving = false;
        m_LayoutDirty = true;
    }

    private void DisposeElement(T aElement, bool aIsDestroyGameObject)
    {
        if (aElement == null)
        {
            return;
        }
        if (aIsDestroyGameObject)
        {
            Destroy(aElement.gameObject);
        }
        else
        {
            aElement.transform.SetParent(null);
            aElement.gameObject.SetActive(false);
        }
    }

    public void Sort(Comparison<T> aComparison)
    {
        m_ElementList.Sort(aComparison);
        m_LayoutDirty = true;
    }

    public virtual int GetItemCount()
    {
        return m_ElementList.Count;
    }

    public virtual bool IsElementActive(int aIndex)
    {
        return aIndex >= 0 && aIndex < m_ElementList.Count && m_ElementList[aIndex].gameObject.activeSelf;
    }

    protected virtual int GetActiveChildCount()
    {
        int count = 0;
        for (int i = 0; i < m_ElementList.Count; i++)
        {
            if (IsElementActive(i))
            {
                count++;
            }
        }
        return count;
    }

    /// <summary>
    /// How many items the display angle holds at most.
    /// </summary>
    public int GetMaxVisibleItems()
    {
        return Mathf.Max(1, Mathf.CeilToInt(2 * m_DisplayAngle / AngleElement) + 1);
    }

    #endregion

    #region Layout

    protected virtual void UpdateElementPosition()
    {
        float angleElement = AngleElement;
        int centerIndex = GetCenterElementIndex();
        float radius = Container.rect.width * 0.5f;

        for (int i = 0; i < m_ElementList.Count; i++)
        {
            T element = m_ElementList[i];
            float angle = i * angleElement + m_CurrentRotation + m_StartAngle;
            bool visible = IsElementActive(i) && angle > m_StartAngle - m_DisplayAngle && angle < m_StartAngle + m_DisplayAngle;
            if (!visible)
            {
                element.SetVisible(false);
                continue;
            }

            if (!element.IsVisible)
            {
                element.SetVisible(true);
            }
            UpdateElementSiblingIndex(i, centerIndex);
            OnElementVisible(i, element);

            Vector3 localPosition = element.transform.localPosition;
            localPosition.x = -Mathf.Cos(angle + m_OffsetX) * radius * m_WidthMod;
            localPosition.z = -Mathf.Sin(angle + m_OffsetY) * radius * m_DepthMod;
            element.SetPosition(localPosition);
            element.SetDepth(radius > 0 ? (1 - (-localPosition.z / (radius * m_DepthMod))) * (Mathf.PI / m_DisplayAngle) : 1f);
        }

        m_ActiveChildCount = GetActiveChildCount();
    }

    /// <summary>
    /// Draws the center element over the others.
    /// </summary>
    protected void UpdateElementSiblingIndex(int aElementIndex, int aCenterElementIndex)
    {
        if (aElementIndex == aCenterElementIndex)
        {
            m_ElementList[aElementIndex].transform.SetAsLastSibling();
        }
    }

    /// <summary>
    /// Called for each element placed on the visible arc (aPosition is its item index).
    /// </summary>
    protected virtual void OnElementVisible(int aPosition, T aElement)
    {
    }

    /// <summary>
    /// Lays the elements out now and refreshes the visible ones.
    /// </summary>
    public void Refresh()
    {
        m_LayoutDirty = false;
        UpdateElementPosition();
        for (int i = 0; i < m_ElementList.Count; i++)
        {
            if (m_ElementList[i].IsVisible)
            {
                m_ElementList[i].Refresh();
            }
        }
        RefreshFocus();
    }

    public void RefreshElement(int aItemIndex)
    {
        int elementIndex = UseRecycling ? aItemIndex - m_StartItemIndex : aItemIndex;
        if (elementIndex >= 0 && elementIndex < m_ElementList.Count)
        {
            m_ElementList[elementIndex].Refresh();
        }
    }

    /// <summary>
    /// Tells the listeners which element is centered, even when it did not change.
    /// </summary>
    public void RefreshFocus()
    {
        m_LastCenterIndex = GetCenterElementIndex();
        ElementFocusChange();
    }

    protected virtual void ElementFocusChange()
    {
        if (OnElementFocusChange != null)
        {
            OnElementFocusChange(GetCenterElement());
        }
    }

    private void SetRotation(float aRotation)
    {
        m_CurrentRotation = aRotation;
        UpdateElementPosition();
        int centerIndex = GetCenterElementIndex();
        if (centerIndex != m_LastCenterIndex)
        {
            m_LastCenterIndex = centerIndex;
            ElementFocusChange();
        }
    }

    #endregion

    #region Focus

    /// <summary>
    /// Item index of the centered item (0 for an empty carousel).
    /// </summary>
    public override int GetCenterElementIndex()
    {
        int index = Mathf.RoundToInt(-m_CurrentRotation / AngleElement);
        return Mathf.Max(0, Mathf.Min(index, GetItemCount() - 1));
    }

    /// <summary>
    /// Position of the centered element in ElementList.
    /// </summary>
    public override int GetCenterElementPosition()
    {
        return UseRecycling ? GetCenterElementIndex() - m_StartItemIndex : GetCenterElementIndex();
    }

    public virtual T GetCenterElement()
    {
        int index = GetCenterElementIndex();
        return index >= 0 && index < m_ElementList.Count ? m_ElementList[index] : null;
    }

    public override bool IsCenterElement(CarouselElement aElement)
    {
        return aElement != null && aElement == GetCenterElement();
    }

    public override int GetElementIndex(CarouselElement aElement)
    {
        int index = m_ElementList.IndexOf(aElement as T);
        if (index >= 0 && UseRecycling)
        {
            index += m_StartItemIndex;
        }
        return index;
    }

    public override CarouselElement FindElementById(string aId)
    {
        return m_ElementList.Find(aElement => aElement.GetElementId() == aId);
    }

    public override CarouselElement FindElement(Predicate<CarouselElement> aPredicate)
    {
        return m_ElementList.Find(aElement => aPredicate(aElement));
    }

    public override void FocusOnElement(CarouselElement aElement, float aDuration = 0, Action aOnMoveFinished = null)
    {
        FocusOnElement(Mathf.Max(0, GetElementIndex(aElement)), aDuration, aOnMoveFinished);
    }

    /// <summary>
    /// Turns the ring onto the item, clamped to the existing items. The callback runs once the
    /// item is centered.
    /// </summary>
    public virtual void FocusOnElement(int aElementIndex, float aDuration = 0, Action aOnMoveFinished = null)
    {
        int index = Mathf.Max(0, Mathf.Min(aElementIndex, GetItemCount() - 1));
        m_MoveFrom = m_CurrentRotation;
        m_MoveTo = -index * AngleElement;
        m_MoveDuration = aDuration;
        m_MoveTime = 0;
        m_OnMoveFinished = aOnMoveFinished;

        if (aDuration <= 0)
        {
            SetRotation(m_MoveTo);
            EndMove();
        }
        else
        {
            m_IsMoving = true;
        }
    }

    private void EndMove()
    {
        m_IsMoving = false;
        m_LayoutDirty = false;
        SetRotation(m_MoveTo);
        RefreshFocus();
        Action onMoveFinished = m_OnMoveFinished;
        m_OnMoveFinished = null;
        if (onMoveFinished != null)
        {
            onMoveFinished();
        }
    }

    #endregion

    #region Drag

    public void OnInitializePotentialDrag(PointerEventData aEventData)
    {
        m_IsMoving = false;
    }

    public void OnBeginDrag(PointerEventData aEventData)
    {
        m_IsMoving = false;
    }

    /// <summary>
    /// A drag across the whole ring's width turns it by one radian (times the drag speed), kept
    /// between the first and the last item.
    /// </summary>
    public void OnDrag(PointerEventData aEventData)
    {
        float width = Mathf.Max(1f, Container.rect.width * m_WidthMod);
        float minRotation = -Mathf.Max(0, GetItemCount() - 1) * AngleElement;
        SetRotation(Mathf.Clamp(m_CurrentRotation + aEventData.delta.x / width * m_DragSpeed, minRotation, 0f));
    }

    public void OnEndDrag(PointerEventData aEventData)
    {
        FocusOnElement(GetCenterElementIndex(), m_SnapDuration);
    }

    #endregion
}
