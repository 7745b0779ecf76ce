/*
 * Drives one buy-or-sell row for a single item. Setup looks up the item's template, wires the plus
 * and minus buttons, then RefreshButton clamps the chosen amount and reconfigures the
 * TransactionButton with the computed price. Each plus or minus press steps m_CurrentValue by
 * m_IncrementValue and runs the same clamp and refresh. Confirming broadcasts an ITEM_ADD or
 * ITEM_REMOVE command with the current amount, while the transaction button reads m_IsInteractable
 * through the IsInteractable delegate.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BuySellResourcePanel : MonoBehaviour
{
    public TransactionButton TransactionButton { get { return m_TransactionButton; } }

	
    [Header("Item Transaction")]
    [SerializeField] private Mode m_PanelMode;
    [SerializeField] private Image m_ItemIcon;

    [Header("Text")]
    [SerializeField] private TextMeshProUGUI m_ItemQuantity;

    [Header("Button")]
    [SerializeField] private Button m_AddButton;
    [SerializeField] private Button m_RemoveButton;
    [SerializeField] private TransactionButton m_TransactionButton;


    /// <summary>
    /// Step applied by each plus or minus press; with the defaults, the amount starts at 20 and
    /// moves by 5.
    /// </summary>
    [SerializeField] private int m_IncrementValue = 5;
    [SerializeField] private int m_CurrentValue = 20;

    private BaseItem m_BaseItem;
    private TItem m_BaseItemTemplate;

    /// <summary>
    /// Becomes false when the template or the mode's price is missing, or when the amount is zero.
    /// </summary>
    private bool m_IsInteractable = true;

    enum Mode
    {
        Buy,
        Sell
    }

    public void Setup(BaseItem aInfo)
    {
        m_BaseItem = aInfo;
        m_BaseItemTemplate = TemplateConfig.GetItem(m_BaseItem.Id);
        m_ItemIcon.sprite = AssetDictionaryUtil.GetCardSprite(aInfo.GetData().AssetDictKey);

        // Without a template, the panel stays non-interactable and no listeners are registered, so
        // plus and minus do nothing. RefreshCost is also skipped, because it reads the template.
        if (m_BaseItemTemplate == null)
        {
            m_IsInteractable = false;
            return;
        }

        RegisterEvent();

        RefreshButton();
    }

    /// <summary>
    /// RemoveAllListeners clears every listener on the two buttons, not only OnAdd and OnRemove.
    /// </summary>
    void OnDestroy()
    {
        UnregisterEvent();
    }

    private void RegisterEvent()
    {
        if (m_AddButton != null)
        {
            m_AddButton.onClick.AddListener(OnAdd);
        }

        if (m_RemoveButton != null)
        {
            m_RemoveButton.onClick.AddListener(OnRemove);
        }
    }

    private void UnregisterEvent()
    {
        if (m_AddButton != null)
        {
            m_AddButton.onClick.RemoveAllListeners();
        }

        if (m_RemoveButton != null)
        {
            m_RemoveButton.onClick.RemoveAllListeners();
        }
    }

    private void RefreshButton()
    {
        ClampValue();
        RefreshCost();
    }

    private void RefreshCost()
    {
        
        // A missing price for the panel's own mode shows "-" for both price and quantity and
        // disables the transaction.
        if ((m_PanelMode == Mode.Buy && m_BaseItemTemplate.BuyPrice == null) ||
            (m_PanelMode == Mode.Sell && m_BaseItemTemplate.SellPrice == null))
        {
            m_IsInteractable = false;

            m_TransactionButton.PriceText.text = "-";
            m_ItemQuantity.text = "-";
        }
        else
        {
            // A zero amount leaves the button visible but not interactable.
            m_IsInteractable = m_CurrentValue != 0;

            if (m_PanelMode == Mode.Buy)
            {
                // The total is rounded up, so an amount of 5 at a unit price of 2.5 costs
                // CeilToInt(12.5) = 13.
                int realQuantityBuy = Mathf.CeilToInt(m_CurrentValue * m_BaseItemTemplate.BuyPrice.Quantity);

                m_TransactionButton.Setup("BuySellResource Screen", "Buy resources", realQuantityBuy,
                    m_BaseItemTemplate.BuyPrice.GetItem(), OnBuy, IsInteractable, false, null);

                m_ItemQuantity.text = m_CurrentValue.ToString();
            }
            else
            {
            // Rounds up the same way as the buy path before being passed to Setup and shown below.
            int realQuantitySell = Mathf.CeilToInt(m_CurrentValue * m_BaseItemTemplate.SellPrice.Quantity);

            m_TransactionButton.Setup("BuySellResource Screen", "Sell resources", realQuantitySell,
                    m_BaseItemTemplate.SellPrice.GetItem(), OnSell, IsInteractable, true, null);

                m_ItemQuantity.text = m_CurrentValue.ToString();

                // After Setup, the sell path rebuilds the price label itself: it clears the label,
                // adds "+" when the button is a refund, then appends the spaced-thousands amount.
                m_TransactionButton.PriceText.text = string.Empty;

                if (m_TransactionButton.IsRefund)
                {
                    m_TransactionButton.PriceText.text += "+";
                }

                m_TransactionButton.PriceText.text += FormatUtil.SpacedThousandsInteger(realQuantitySell);

                m_TransactionButton.SetupSellInfo(m_BaseItemTemplate, m_CurrentValue);
            }
        }
    }
    

    /// <summary>
    /// Buy only stops the amount from going below zero. Sell also caps it at the smaller of
    /// MaxQuantityDisplay and the owned quantity, so owning 12 with a cap of 999 turns a request of
    /// 20 into 12.
    /// </summary>
    private void ClampValue()
    {
        if (m_PanelMode == Mode.Buy)
        {
            m_CurrentValue = Mathf.Max(m_CurrentValue, 0);
        }
        else if(m_PanelMode == Mode.Sell)
        {
            int maxValue = Mathf.Min(TemplateConfig.GlobalConfig().MaxQuantityDisplay, Manager.Inventory.GetItemQuantityById(m_BaseItem.Id, true));

            m_CurrentValue = Mathf.Clamp(m_CurrentValue, 0, maxValue);
        }
    }

    private void OnAdd()
    {
        m_CurrentValue += m_IncrementValue;

        RefreshButton();
    }

    private void OnRemove()
    {
        // This can go negative; the clamp in RefreshButton brings it back to zero or above.
        m_CurrentValue -= m_IncrementValue;

        RefreshButton();
    }

    private void OnBuy()
    {
        // The current amount is sent as-is, since ClampValue already ran on the last change.
        Manager.CDCore.BroadcastCommand(CDDispatchId.ITEM_ADD,
            new DispatchAddItemContent(m_BaseItem, m_CurrentValue, EventReasons.ItemBought, "BuySellResource Screen", "Resources bought"));
    }

    private void OnSell()
    {
        // The sell template is fetched again by its own template id, then RefreshButton re-clamps
        // against the owned quantity.
        TItem m_Item = TemplateConfig.GetItem(m_BaseItemTemplate.TemplateId.Id);

        Manager.CDCore.BroadcastCommand(CDDispatchId.ITEM_REMOVE, 
            new DispatchRemoveItemContent(m_Item, m_CurrentValue, EventReasons.ItemSold, "BuySellResource Screen", "Resources sold"));   

        RefreshButton();
    }

    public bool IsInteractable()
    {
        return m_IsInteractable;
    }
}
