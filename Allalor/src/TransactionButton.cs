using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Button that pays a price before running its action. It shows the price (in the "not enough"
/// colour when the player can't afford it). On click, an affordable price is spent (ITEM_REMOVE
/// of each lot, tracked with the location and reason given to Setup) and the action runs. When the
/// player is short of resources or soft currency, the BuyMissingResourcePopup offers the shortfall
/// for hard currency and, once bought, the purchase goes on; short of hard currency, the shop
/// opens. A refund button pays the price to the player instead (selling), after a confirmation
/// when SetupSellInfo gave it the item sold.
/// </summary>
public class TransactionButton : MonoBehaviour, ICDReportListener
{
    [SerializeField] private Button m_Button;
    [SerializeField] private TextMeshProUGUI m_PriceText;
    [SerializeField] private Image m_CurrencyIcon;
    [SerializeField] private Color m_AffordableColor = Color.white;
    [SerializeField] private Color m_NotAffordableColor = Color.red;

    private string m_Location;
    private string m_ReasonDetails;
    private readonly List<TemplateItemLot> m_Price = new List<TemplateItemLot>();
    private Action m_OnTransactionDone;
    private Func<bool> m_IsInteractable;
    private Action m_OnNotEnoughCurrency;
    private bool m_IsRefund;

    private TItem m_SellItem;
    private int m_SellQuantity;

    public Button Button { get { return m_Button; } }

    public TextMeshProUGUI PriceText { get { return m_PriceText; } }

    public bool IsRefund { get { return m_IsRefund; } }

    /// <summary>
    /// The lot shown on the button: the first currency lot of the price, else its first lot. Null
    /// for a free button.
    /// </summary>
    public TemplateItemLot CurrentPrice
    {
        get
        {
            for (int i = 0; i < m_Price.Count; i++)
            {
                if ((m_Price[i].GetItem().Category & EItemCategory.Currency) != 0)
                {
                    return m_Price[i];
                }
            }
            return m_Price.Count > 0 ? m_Price[0] : null;
        }
    }

    /// <summary>
    /// The Setup condition; true when none was given.
    /// </summary>
    public bool IsInteractable
    {
        get { return m_IsInteractable == null || m_IsInteractable(); }
    }

    /// <summary>
    /// True when the inventory holds every lot of the price (always for a refund).
    /// </summary>
    public bool CanAfford
    {
        get { return m_IsRefund || Manager.Inventory.HasItemLotConfigs(m_Price.ToArray()); }
    }

    private void Awake()
    {
        if (m_Button != null)
        {
            m_Button.onClick.AddListener(OnButtonClicked);
        }
    }

    private void Start()
    {
        Manager.CDCore.Register(this);
    }

    private void OnDestroy()
    {
        if (Manager.CDCore != null)
        {
            Manager.CDCore.Unregister(this);
        }
    }

    /// <summary>
    /// A price of aPrice in one currency. A price of 0 or less is free.
    /// </summary>
    public void Setup(string aLocation, string aReasonDetails, int aPrice, TItem aCurrency, Action aOnTransactionDone, Func<bool> aIsInteractable = null, bool aIsRefund = false, Action aOnNotEnoughCurrency = null)
    {
        m_Price.Clear();
        if (aPrice > 0)
        {
            m_Price.Add(new TemplateItemLot(aCurrency.TemplateId, aPrice));
        }
        SetupCommon(aLocation, aReasonDetails, aOnTransactionDone, aIsInteractable, aIsRefund, aOnNotEnoughCurrency);
    }

    /// <summary>
    /// A price of several lots (a recipe's inputs, currencies included). The list is copied.
    /// </summary>
    public void Setup(string aLocation, string aReasonDetails, List<TemplateItemLot> aPrice, Action aOnTransactionDone, Func<bool> aIsInteractable = null, bool aIsRefund = false, Action aOnNotEnoughCurrency = null)
    {
        m_Price.Clear();
        m_Price.AddRange(aPrice);
        SetupCommon(aLocation, aReasonDetails, aOnTransactionDone, aIsInteractable, aIsRefund, aOnNotEnoughCurrency);
    }

    private void SetupCommon(string aLocation, string aReasonDetails, Action aOnTransactionDone, Func<bool> aIsInteractable, bool aIsRefund, Action aOnNotEnoughCurrency)
    {
        m_Location = aLocation;
        m_ReasonDetails = aReasonDetails;
        m_OnTransactionDone = aOnTransactionDone;
        m_IsInteractable = aIsInteractable;
        m_IsRefund = aIsRefund;
        m_OnNotEnoughCurrency = aOnNotEnoughCurrency;
        m_SellItem = null;
        m_SellQuantity = 0;

        UpdateCurrencyPriceText();
        if (m_Button != null)
        {
            m_Button.interactable = IsInteractable;
        }
    }

    /// <summary>
    /// Changes the price (a timer's speed-up cost, for instance), keeping the rest of the setup.
    /// </summary>
    public void UpdatePrice(int aPrice, TItem aCurrency)
    {
        m_Price.Clear();
        if (aPrice > 0)
        {
            m_Price.Add(new TemplateItemLot(aCurrency.TemplateId, aPrice));
        }
        UpdateCurrencyPriceText();
    }

    /// <summary>
    /// The item and quantity a refund button sells; the sale is then confirmed through
    /// PopupTransactionConfirmation before the refund is paid.
    /// </summary>
    public void SetupSellInfo(TItem aSellItem, int aSellQuantity)
    {
        m_SellItem = aSellItem;
        m_SellQuantity = aSellQuantity;
    }

    /// <summary>
    /// Shows the price and whether the player can afford it.
    /// </summary>
    public void UpdateCurrencyPriceText()
    {
        TemplateItemLot price = CurrentPrice;
        if (m_PriceText != null)
        {
            m_PriceText.text = price != null ? FormatUtil.SpacedThousandsInteger((int)price.Quantity) : "0";
            m_PriceText.color = CanAfford ? m_AffordableColor : m_NotAffordableColor;
        }
        if (m_CurrencyIcon != null && price != null)
        {
            m_CurrencyIcon.sprite = AssetDictionaryUtil.GetCardSprite(price.GetItem().AssetDictKey);
        }
    }

    public void OnButtonClicked()
    {
        if (!IsInteractable)
        {
            return;
        }

        Manager.CDCore.BroadcastCommand(CDDispatchId.PLAYSOUND, SoundStringHolder.BUTTON_NEUTRAL);

        if (m_IsRefund)
        {
            if (m_SellItem != null)
            {
                ConfirmSale();
            }
            else
            {
                ExecuteTransaction();
            }
        }
        else if (CanAfford)
        {
            ExecuteTransaction();
        }
        else
        {
            OnNotEnoughCurrency();
        }
    }

    private void ExecuteTransaction()
    {
        for (int i = 0; i < m_Price.Count; i++)
        {
            TItem item = m_Price[i].GetItem();
            if (m_IsRefund)
            {
                Manager.CDCore.BroadcastCommand(CDDispatchId.ITEM_ADD, new DispatchAddItemContent(Manager.Inventory.Create(item), m_Price[i].Quantity, EventReasons.ItemSold, m_Location, m_ReasonDetails));
            }
            else
            {
                Manager.CDCore.BroadcastCommand(CDDispatchId.ITEM_REMOVE, new DispatchRemoveItemContent(item, (int)m_Price[i].Quantity, EventReasons.ItemBought, m_Location, m_ReasonDetails));
            }
        }

        if (m_OnTransactionDone != null)
        {
            m_OnTransactionDone();
        }
    }

    private void OnNotEnoughCurrency()
    {
        if (m_OnNotEnoughCurrency != null)
        {
            m_OnNotEnoughCurrency();
            return;
        }

        TCurrency hardCurrency = TemplateConfig.GetHardCurrency();
        for (int i = 0; i < m_Price.Count; i++)
        {
            // Hard currency can only be bought in the shop.
            if (m_Price[i].TemplateId.Id == hardCurrency.Id && Manager.Inventory.GetItemQuantityById(hardCurrency.Id) < m_Price[i].Quantity)
            {
                Manager.CDCore.BroadcastCommand(CDDispatchId.SCREEN_OPEN, EScreen.BlackMarketScreen);
                return;
            }
        }

        BuyMissingResourcePopupConfig config = new BuyMissingResourcePopupConfig(
            "UI_POPUP_BuyMissingResources_Title",
            "UI_POPUP_BuyMissingResources_Desc",
            "UI_BTN_Buy",
            "UI_BTN_Cancel",
            OnBuyMissingResourcePopupClosed,
            "UI_POPUP_BuyMissingResources_Resources",
            new List<TemplateItemLot>(m_Price));
        Manager.CDCore.BroadcastCommand(CDDispatchId.SCREEN_OPEN, EScreen.BuyMissingResourcePopup, config);
    }

    /// <summary>
    /// Okay means the shortfall was bought, so the purchase goes on if it is now affordable.
    /// </summary>
    private void OnBuyMissingResourcePopupClosed(EScreenResponse aResponse)
    {
        if (aResponse == EScreenResponse.Okay && CanAfford)
        {
            ExecuteTransaction();
        }
    }

    private void ConfirmSale()
    {
        PopupConfig config = new PopupConfig(
            "UI_POPUP_SellResource_Title",
            "UI_POPUP_SellResource_Desc",
            "UI_BTN_Sell",
            "UI_BTN_Cancel",
            OnSaleConfirmationClosed);
        Manager.CDCore.BroadcastCommand(CDDispatchId.SCREEN_OPEN, EScreen.PopupTransactionConfirmation, new object[] { config, CurrentPrice, m_SellItem, m_SellQuantity });
    }

    private void OnSaleConfirmationClosed(EScreenResponse aResponse)
    {
        if (aResponse == EScreenResponse.Okay || aResponse == EScreenResponse.ConfirmTransaction)
        {
            ExecuteTransaction();
        }
    }

    public void OnReport(CDDispatch aCDDispatch)
    {
        switch (aCDDispatch.m_DispatchID)
        {
            // Holdings changed: the price may have become (un)affordable. A refund is always
            // affordable, and its price text is the caller's (BuySellResourcePanel writes "+N").
            case CDDispatchId.ITEM_ADD:
            case CDDispatchId.ITEM_REMOVE:
                if (!m_IsRefund)
                {
                    UpdateCurrencyPriceText();
                }
                break;
        }
    }
}
