using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// A factory construction slot. CurrentState is Empty while the slot is free to craft, Crafting
/// while its production runs (time left, speed-up for hard currency), Ready once the product was
/// delivered (a tap on the ready slot frees it), and Upgrade for a slot still to buy. Slots the
/// profile has not opened stay hidden and are never free.
/// </summary>
public class PanelConstructionSlot : PoolObject, ICDReportListener
{
    [SerializeField] private Animator m_Animator;
    [SerializeField] private TextMeshProUGUI m_TimerText;
    [SerializeField] private Image m_ProductImage;
    [SerializeField] private TransactionButton m_SpeedUpTransactionButton;
    [SerializeField] private EventTrigger m_ReadyEventTrigger;

    private int m_Index;
    private EConstructionSlotState m_CurrentState = EConstructionSlotState.Empty;
    private FactoryProductionAction m_Production;

    public EConstructionSlotState CurrentState { get { return m_CurrentState; } }

    public int Index { get { return m_Index; } }

    public FactoryProductionAction Production { get { return m_Production; } }

    public Button SpeedUpButton { get { return m_SpeedUpTransactionButton != null ? m_SpeedUpTransactionButton.Button : null; } }

    public EventTrigger ReadyEventTrigger { get { return m_ReadyEventTrigger; } }

    private void Awake()
    {
        if (m_ReadyEventTrigger != null)
        {
            EventTrigger.Entry entry = new EventTrigger.Entry();
            entry.eventID = EventTriggerType.PointerClick;
            entry.callback.AddListener(OnReadyClicked);
            m_ReadyEventTrigger.triggers.Add(entry);
        }
    }

    private void OnDestroy()
    {
        StopProduction();
    }

    /// <summary>
    /// The slot's place and its state in the profile: an available slot starts free, one still
    /// closed (profile Empty) starts locked.
    /// </summary>
    public void Init(int aIndex, EConstructionSlotState aProfileState)
    {
        m_Index = aIndex;
        StopProduction();
        SetState(aProfileState == EConstructionSlotState.Empty ? EConstructionSlotState.Upgrade : aProfileState);
    }

    /// <summary>
    /// Available (a slot just opened) frees the slot.
    /// </summary>
    public void SetState(EConstructionSlotState aState)
    {
        m_CurrentState = aState == EConstructionSlotState.Available ? EConstructionSlotState.Empty : aState;
        if (m_Animator != null && m_Animator.isInitialized)
        {
            m_Animator.SetInteger("State", (int)m_CurrentState);
        }
    }

    public void SetProduction(FactoryProductionAction aProduction)
    {
        StopProduction();
        m_Production = aProduction;
        if (aProduction == null)
        {
            SetState(EConstructionSlotState.Empty);
            return;
        }

        Manager.CDCore.Register(this);
        if (m_ProductImage != null)
        {
            m_ProductImage.sprite = AssetDictionaryUtil.GetCardSprite(aProduction.ProdRecipeConfig.GetTItemOut().AssetDictKey);
        }

        if (aProduction.IsFinished)
        {
            SetState(EConstructionSlotState.Ready);
            return;
        }

        SetState(EConstructionSlotState.Crafting);
        if (m_SpeedUpTransactionButton != null)
        {
            m_SpeedUpTransactionButton.Setup("Factory Screen", "Speed up crafting item", GetSpeedUpPrice(), GetSpeedUpCurrency(), OnSpeedUpClicked);
        }
        Manager.Update.Register(EUpdateType.Normal, StandardUpdate);
    }

    private void StopProduction()
    {
        if (m_Production == null)
        {
            return;
        }
        m_Production = null;
        if (Manager.CDCore != null)
        {
            Manager.CDCore.Unregister(this);
        }
        if (Manager.Update != null)
        {
            Manager.Update.Unregister(EUpdateType.Normal, StandardUpdate);
        }
    }

    private TBracketCostTable GetSpeedUpTable()
    {
        return TemplateConfig.GetBracketCostTable(TemplateConfig.GlobalConfig().DefaultSpeedUpCost.Id);
    }

    private int GetSpeedUpPrice()
    {
        return GetSpeedUpTable().MathIntervalFunction.GetValueInt(m_Production.GetTimeRemaining().TotalSeconds);
    }

    private TItem GetSpeedUpCurrency()
    {
        return TemplateConfig.GetCurrency(GetSpeedUpTable().Currency.Id);
    }

    private void StandardUpdate()
    {
        if (m_Production == null || m_CurrentState != EConstructionSlotState.Crafting)
        {
            return;
        }
        if (m_TimerText != null)
        {
            m_TimerText.text = m_Production.GetTimeRemainingInText();
        }
        if (m_SpeedUpTransactionButton != null)
        {
            m_SpeedUpTransactionButton.UpdatePrice(GetSpeedUpPrice(), GetSpeedUpCurrency());
        }
    }

    private void OnSpeedUpClicked()
    {
        if (m_Production != null && !m_Production.IsFinished)
        {
            m_Production.ExecuteNow();
        }
    }

    /// <summary>
    /// The product is already in the inventory; the tap frees the slot.
    /// </summary>
    private void OnReadyClicked(BaseEventData aEventData)
    {
        if (m_CurrentState == EConstructionSlotState.Ready)
        {
            StopProduction();
            SetState(EConstructionSlotState.Empty);
        }
    }

    public void OnReport(CDDispatch aCDDispatch)
    {
        if (aCDDispatch.m_DispatchID == CDDispatchId.TIMED_ACTION_COMPLETE && aCDDispatch.m_Params[0] == m_Production)
        {
            if (Manager.Update != null)
            {
                Manager.Update.Unregister(EUpdateType.Normal, StandardUpdate);
            }
            SetState(EConstructionSlotState.Ready);
        }
    }
}
