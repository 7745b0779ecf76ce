/*
 * Shows up to two purchase buttons, one per price list in a BuyPopupConfig, and treats either
 * completed transaction as a confirm.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using allalor.common.patterns;
using allalor.localization.driver;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BuyPopup : BasePopup
{
    [SerializeField]
    private TransactionButton m_BtnBuyHardCurrency;
    [SerializeField]
    private TransactionButton m_BtnBuySoftCurrency;
    [SerializeField]
    private TextMeshProUGUI m_BtnBuyHardText;

    private List<TemplateItemLot> m_PriceHard;
    private List<TemplateItemLot> m_PriceSoft;

    public override void Setup(object aInfo)
    {
        base.Setup(aInfo as PopupConfig);

        BuyPopupConfig config = aInfo as BuyPopupConfig;
        m_PriceHard = config.HardCost;
        m_PriceSoft = config.SoftCost;

        // A button is shown only when its price list is non-null. Only the hard-currency button
        // gets the confirm label and an interactability check.
        m_BtnBuyHardCurrency.gameObject.SetActive(m_PriceHard != null);
        if (m_PriceHard != null)
        {
            m_BtnBuyHardText.text = Singleton<LocalizationDriver>.Instance.GetStringOrElse("general", config.ConfirmButtonLocKey);
            m_BtnBuyHardCurrency.Setup("Buy Popup", config.ReasonDetails, m_PriceHard, BtnConfirm_OnClick, IsBtnBuyHardInteractable);
        }
        m_BtnBuySoftCurrency.gameObject.SetActive(m_PriceSoft != null);
        if (m_PriceSoft != null)
        {
            m_BtnBuySoftCurrency.Setup("Buy Popup", config.ReasonDetails, m_PriceSoft, BtnConfirm_OnClick);
        }
    }

    private bool IsBtnBuyHardInteractable()
    {
        // Requires every lot of the hard price to be in the inventory. The list is copied to a new
        // array on each call.
        return Manager.Inventory.HasItemLotConfigs(m_PriceHard.ToArray());
    }
}
