using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// An equipment slot of an agent or shuttle: the equipped item's card (or the slot category's
/// icon when empty), its rarity and whether the slot is selected. A click passes the slot index to
/// the action given to Setup. The states go to the animator.
/// </summary>
public class PanelEquipItem : MonoBehaviour
{
    public enum EState
    {
        Empty,
        Normal
    }

    public enum ESelection
    {
        Unselected,
        Selected
    }

    [SerializeField] private Button m_Button;
    [SerializeField] private Image m_Image;
    [SerializeField] private Image m_TypeImage;
    [SerializeField] private Animator m_Animator;

    private int m_SlotIndex;
    private Action<int> m_OnClick;
    private EState m_State;

    public Button Button { get { return m_Button; } }

    public EState State { get { return m_State; } }

    private void Awake()
    {
        if (m_Button != null)
        {
            m_Button.onClick.AddListener(OnButtonClicked);
        }
    }

    public void Setup(ESelection aSelection, EState aState, ERarity aRarity, int aSlotIndex, Sprite aSprite, Action<int> aOnClick = null)
    {
        m_SlotIndex = aSlotIndex;
        m_OnClick = aOnClick;
        SetSprite(aSprite);
        SetState(aState);
        SetAnimatorInteger("Selection", (int)aSelection);
        SetAnimatorInteger("Rarity", (int)aRarity);
        if (m_Button != null)
        {
            m_Button.interactable = aOnClick != null;
        }
    }

    public void SetState(EState aState)
    {
        m_State = aState;
        SetAnimatorInteger("State", (int)aState);
    }

    public void SetSprite(Sprite aSprite)
    {
        if (m_Image != null)
        {
            m_Image.sprite = aSprite;
        }
    }

    /// <summary>
    /// The slot category's icon.
    /// </summary>
    public Sprite GetTypeSprite()
    {
        return m_TypeImage != null ? m_TypeImage.sprite : null;
    }

    /// <summary>
    /// The slot only displays from now on.
    /// </summary>
    public void DisableButton()
    {
        m_OnClick = null;
        if (m_Button != null)
        {
            m_Button.interactable = false;
        }
    }

    private void OnButtonClicked()
    {
        if (m_OnClick != null)
        {
            m_OnClick(m_SlotIndex);
        }
    }

    private void SetAnimatorInteger(string aId, int aValue)
    {
        if (m_Animator != null && m_Animator.isInitialized)
        {
            m_Animator.SetInteger(aId, aValue);
        }
    }
}
