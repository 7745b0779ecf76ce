/*
 * Offers to buy, with hard currency, whatever the player lacks from a list of required item lots.
 * Setup reads the config, then SetResourcePanel compares each lot with the inventory. It shows
 * pooled icons for missing items or a text amount for missing currency, and sums a hard-currency
 * price. Only after that sum is computed is the buy button set up with the total. When the
 * button's transaction completes, OnTransactionDone adds the still-missing quantities, resets
 * GlobalCooldown and answers Okay through the base popup.
 */
using System;
using System.Collections.Generic;
using System.IO;
using DG.Tweening;
using allalor.localization.driver;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BuyMissingResourcePopup : BasePopup
{
    [SerializeField]
    private TransactionButton m_BtnBuy;
    [SerializeField]
    private RectTransform m_ContainerResource;
    [SerializeField]
    private GameObject m_PanelResource;
    [SerializeField]
    private GameObject m_PanelCurrency;
    [SerializeField]
    private TextMeshProUGUI m_TxtCurrencyAmount;
    [SerializeField]
    private TextMeshProUGUI m_ResourcesText;

    private List<TemplateItemLot> m_Cost;
    private int m_HardCurrencyCost;

    public override void Setup(object aInfo)
    {
        base.Setup(aInfo);
        // This is an as cast, so a payload of another type yields null and the next line throws.
        BuyMissingResourcePopupConfig config = aInfo as BuyMissingResourcePopupConfig;
        m_ResourcesText.text = config.ResourceText;
        m_Cost = config.Cost;
        SetResourcePanel();
        m_BtnBuy.Setup("BuyMissingResource Screen", "Buy missing resources with hard currency", m_HardCurrencyCost, TemplateConfig.GetHardCurrency(), OnTransactionDone);
    }

    private void SetResourcePanel()
    {
        bool hasResource = false;
        bool hasCurrency = false;
        for (int i = 0; i < m_Cost.Count; i++)
        {
            TItem item = TemplateConfig.GetItem(m_Cost[i].TemplateId.Id);
            if (item.Category != EItemCategory.SoftCurrency && item.Category != EItemCategory.HardCurrency)
            {
                // The shortfall is the required quantity minus the owned quantity. Lots already
                // covered give zero or less and are skipped.
                int balance = (int)m_Cost[i].Quantity - Manager.Inventory.GetItemQuantityById(m_Cost[i].TemplateId.Id);
                if (balance > 0)
                {
                    hasResource = true;
                    PanelResourceContent panel = Manager.Pool.GetFromPool(PoolObjectId.InventoryIcon) as PanelResourceContent;
                    panel.SetupForBuyMissingResources(item, balance);
                    panel.transform.SetParent(m_ContainerResource, false);

                    // Rounded up per lot. A shortfall of 6 at a unit price of 0.3 adds ceil(1.8) =
                    // 2, so the total can exceed rounding the sum once.
                    m_HardCurrencyCost += Mathf.CeilToInt((float)(balance * item.BuyPrice.Quantity));
                }
            }
            else
            {
                int balance = (int)m_Cost[i].Quantity - Manager.Inventory.GetItemQuantityById(m_Cost[i].TemplateId.Id);
                if (balance > 0)
                {
                    hasCurrency = true;
                    // Only one currency amount is displayed, so with several currency lots short,
                    // the last one's shortfall remains.
                    m_TxtCurrencyAmount.text = FormatUtil.SpacedThousandsInteger(balance);

                    m_HardCurrencyCost += Mathf.CeilToInt((float)(balance * TemplateConfig.GetSoftCurrency().ConvertionRate));
                }
            }
        }
        m_PanelResource.SetActive(hasResource);
        m_PanelCurrency.SetActive(hasCurrency);
    }

    private void OnTransactionDone()
    {
        BuyMissingResources();
        GlobalCooldown.Reset();
        BtnConfirm_OnClick();
    }

    private void BuyMissingResources()
    {
        for (int i = 0; i < m_Cost.Count; i++)
        {
            TItem item = TemplateConfig.GetItem(m_Cost[i].TemplateId.Id);
            // Recomputed from the inventory at purchase time rather than reused from Setup, and
            // currency lots are added the same way as items.
            int balance = (int)m_Cost[i].Quantity - Manager.Inventory.GetItemQuantityById(m_Cost[i].TemplateId.Id);
            if (balance > 0)
            {
                Manager.CDCore.BroadcastCommand(CDDispatchId.ITEM_ADD, new object[] { new DispatchAddItemContent(Manager.Inventory.Create(item), (float)balance, EventReasons.ItemBought, "BuyMissingResources Screen", "Buying missing resources needed for transaction with hard currency") });
            }
        }
    }

    public bool IsInteractable()
    {
        // Checks the inventory against a single hard-currency lot sized to the total accumulated
        // in SetResourcePanel.
        return Manager.Inventory.HasItemLotConfigs(new TemplateItemLot(TemplateConfig.GetHardCurrency().TemplateId, m_HardCurrencyCost));
    }
}
public class BuyMissingResourcePopupConfig : PopupConfig
{
    public BuyMissingResourcePopupConfig(string aTitle, string aDesc, string aConfirmText, string aCancelText, Action<EScreenResponse> aOnClose, string aResourceText, List<TemplateItemLot> aCost)
    : base(aTitle, aDesc, aConfirmText, aCancelText, aOnClose, true, true)
    {
        ResourceText = aResourceText;
        Cost = aCost;
    }

    public string ResourceText { get; private set; }
    public List<TemplateItemLot> Cost { get; private set; }
}
