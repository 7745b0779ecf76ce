using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// A sort filter of a ButtonGroup: off, or sorting by its kind in ascending or descending order.
/// Clicking the selected filter switches its order; clicking another turns this one off. The
/// state is shown through the animator's "State" integer.
/// </summary>
public class SortingFilterButton : MonoBehaviour, IButtonGroupElement
{
    public enum EState
    {
        Off,
        Ascending,
        Descending
    }

    [SerializeField] private Button m_Button;
    [SerializeField] private ButtonGroup m_ButtonGroup;
    [SerializeField] private Animator m_Animator;
    [SerializeField] private ESortType m_AscendingSortType;
    [SerializeField] private ESortType m_DescendingSortType;

    private readonly UnityEvent<Button> m_OnClicked = new UnityEvent<Button>();
    private EState m_State = EState.Off;

    public Button Button { get { return m_Button; } }

    public UnityEvent<Button> OnClicked { get { return m_OnClicked; } }

    public EState State { get { return m_State; } }

    private void Awake()
    {
        if (m_Button != null)
        {
            m_Button.onClick.AddListener(OnButtonClick);
        }
        if (m_ButtonGroup != null)
        {
            m_ButtonGroup.Register(this);
        }
    }

    private void OnDestroy()
    {
        if (m_ButtonGroup != null)
        {
            m_ButtonGroup.Unregister(this);
        }
    }

    private void OnButtonClick()
    {
        m_OnClicked.Invoke(m_Button);
    }

    /// <summary>
    /// The sort of the current state; None when off.
    /// </summary>
    public ESortType GetSortType()
    {
        return GetSortType(m_State);
    }

    public ESortType GetSortType(EState aState)
    {
        switch (aState)
        {
            case EState.Ascending:
                return m_AscendingSortType;
            case EState.Descending:
                return m_DescendingSortType;
            default:
                return ESortType.None;
        }
    }

    public void SetState(EState aState)
    {
        m_State = aState;
        if (m_Animator != null)
        {
            m_Animator.SetInteger("State", (int)aState);
        }
    }

    /// <summary>
    /// A filter turned on starts descending; a second click on it switches the order.
    /// </summary>
    public void OnGroupButtonClicked(bool aIsSelected)
    {
        if (!aIsSelected)
        {
            SetState(EState.Off);
        }
        else
        {
            SetState(m_State == EState.Descending ? EState.Ascending : EState.Descending);
        }
    }
}
