/*
 * A single carousel slot that the carousel positions, blends by depth and shows or hides. When
 * m_SelectToCenter is set, the element has a select button that asks the carousel to focus it. The
 * button is enabled only while the element is visible and not at the center. InitCarouselElement
 * must run before any carousel-dependent call, because it stores the carousel and subscribes to
 * OnElementFocusChange. OnDestroy removes that subscription.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class CarouselElement : MonoBehaviour, ICarouselElement, IComparable<CarouselElement>
{
    [SerializeField] protected Animator m_Animator;
    [SerializeField]
    private GameObject m_Content;
    [Header("Carousel Element")] [SerializeField] private string m_AnimatorBlendParamName = "Blend";
    [SerializeField] private int m_SortIndex;
    [SerializeField] private Button m_CarouselElementSelectButton;
    [SerializeField] public float m_SelectionDuration;
    [Header("Element selection")] [SerializeField] private bool m_SelectToCenter = true;
    protected BaseCarousel m_BaseCarousel;

    private Transform m_CacheTransform;
    private bool m_IsVisible = true;
    /// <summary>
    /// Falls back to transform when accessed before Awake has cached it.
    /// </summary>
    public Transform CacheTransform => m_CacheTransform ?? transform;
    
    private void Awake()
    {
        m_CacheTransform = transform;
    }

    /// <summary>
    /// Without m_SelectToCenter no click listener or focus subscription is set up, and the button
    /// is then driven only by Refresh and SetVisible.
    /// </summary>
    public virtual void InitCarouselElement(BaseCarousel aBaseCarousel)
    {
        m_BaseCarousel = aBaseCarousel;
        if (m_SelectToCenter)
        {
            SetupSelectionButton();
        }
    }

    public bool IsVisible => m_IsVisible;

    public int SortIndex
    {
        get => m_SortIndex;
        set => m_SortIndex = value;
    }

    public virtual string GetElementId()
    {
        return string.Empty;
    }

    public void SetPosition(Vector3 aPosition)
    {
        CacheTransform.localPosition = aPosition;
    }

    /// <summary>
    /// Does nothing in edit mode or before the Animator is ready. Values are clamped, so 1.3
    /// becomes 1 and -0.2 becomes 0 for the blend parameter.
    /// </summary>
    public void SetDepth(float aPercent)
    {
        if (m_Animator == null || !m_Animator.isInitialized || !Application.isPlaying)
            return;

        aPercent = Mathf.Clamp(aPercent, 0f, 1f);
        m_Animator.SetFloat(m_AnimatorBlendParamName, aPercent);
    }

    /// <summary>
    /// Show runs only on a hidden-to-visible transition, while Hide runs on every call with false.
    /// A hidden element always ends with its select button disabled.
    /// </summary>
    public void SetVisible(bool aIsVisible)
    {
        if (aIsVisible)
        {
            if (m_IsVisible != aIsVisible)
                Show();
        }
        else
        {
            Hide();
        }

        m_IsVisible = aIsVisible;//do this after Show()

        if (!aIsVisible)
        {
            SetSelectButtonActive(false);
        }
    }

    protected virtual void Show()
    {
        m_Animator.enabled = true;
        RefreshCarouselElementSelectButton();
        if(m_Content != null)
            m_Content.SetActive(true);
    }

    protected virtual void Hide()
    {
        m_Animator.enabled = false;
        if(m_Content != null)
            m_Content.SetActive(false);
    }

    public virtual void Refresh()
    {
        RefreshCarouselElementSelectButton();
    }

    public void SetSelectButtonActive(bool aActive)
    {
        if (m_CarouselElementSelectButton != null)
        {
            m_CarouselElementSelectButton.interactable = aActive;
            // Turning off the raycast as well stops the disabled button graphic from swallowing
            // clicks meant for elements behind it.
            m_CarouselElementSelectButton.targetGraphic.raycastTarget = aActive;
        }
    }

    /// <summary>
    /// Passing the known center element avoids asking the carousel. Without a carousel, the button
    /// stays disabled.
    /// </summary>
    public void RefreshCarouselElementSelectButton(CarouselElement aCenterElement = null)
    {
        bool vShowButton = false;
        if (m_BaseCarousel != null)
        {
            bool vIsCenterElement = aCenterElement != null ? aCenterElement == this : m_BaseCarousel.IsCenterElement(this);
            vShowButton = !vIsCenterElement;
        }

        SetSelectButtonActive(vShowButton);
    }

    /// <summary>
    /// Orders ascending by SortIndex; an index of 1 compared with 4 gives -3, so it sorts first.
    /// </summary>
    public int CompareTo(CarouselElement aOther)
    {
        return SortIndex - aOther.SortIndex;
    }

    private void SetupSelectionButton()
    {
        if (m_CarouselElementSelectButton != null)
        {
            m_CarouselElementSelectButton.onClick.AddListener(OnSelectButtonClicked);
            m_BaseCarousel.OnElementFocusChange += OnElementFocusChange;
        }
        else
        {
            Debug.LogWarning("CarouselElementUiSelectable: Selection button not setup");
        }
    }

    private void OnSelectButtonClicked()
    {
        m_BaseCarousel.FocusOnElement(this, m_SelectionDuration);
    }

    /// <summary>
    /// Invisible elements keep the button off even when another element becomes the center.
    /// </summary>
    public void OnElementFocusChange(CarouselElement aCenterElement)
    {
        bool vIsCenterElement = aCenterElement == this;
        
        if (IsVisible)
        {
            SetSelectButtonActive(!vIsCenterElement);

        }
        else
        {
            SetSelectButtonActive(false);
        }
    }

    public virtual void OnDestroy()
    {
        if (m_BaseCarousel != null)
        {
            m_BaseCarousel.OnElementFocusChange -= OnElementFocusChange;
        }
    }
}
