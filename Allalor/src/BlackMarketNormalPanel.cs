/*
 * Standard priced card. It turns the transaction's cost lot into the one-entry list given to the
 * purchase button, with the quantity reduced by any discount. It also refreshes the button's price
 * text each time the card is shown.
 */
using System.Collections.Generic;

using TMPro;

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// This class setup should be common to:
///     - Hard/Soft currency exchange
///     - LootBox buy
///     - Agent Buy
///     - Bundles ?
/// </summary>
public class BlackMarketNormalPanel : BlackMarketPanel
{
    [Header("Standard panel")]
    [SerializeField] private TextMeshProUGUI m_DiscountPriceText = null;
    [SerializeField] private Image m_DiscountIcon = null;
    [SerializeField] private TransactionButton m_BtnPurchase = null;
    protected List<TemplateItemLot> m_ItemList = new List<TemplateItemLot>();

    public override void Setup(TTransaction aTransaction)
    {
        base.Setup(aTransaction);
        // Cleared so that a repeated Setup still holds exactly one cost lot.
        m_ItemList.Clear();

        TemplateItemLot cost = ((TTransactionNormal)m_Transaction).Cost;
        if (HaveDiscount())
        {
            // CalculateDiscount rounds up, so a cost of 150 with Discount 0.25 removes ceil(37.5)
            // = 38 and leaves 112. A negative result is clamped to 0.
            int discount = CalculateDiscount(cost);
            int finalValue = (int)cost.Quantity - discount;
            if (finalValue < 0) { finalValue = 0; }

            TemplateItemLot item = new TemplateItemLot(cost.TemplateId, finalValue);
            m_ItemList.Add(item);
        }
        else
        {
            m_ItemList.Add(cost);
        }

        if(m_BtnPurchase != null)
        {
            //purchase button
            m_BtnPurchase.Setup("Shop Screen", aTransaction.ReasonDetails, m_ItemList, OnClickBtnPurchase, null, false);
        }

        if (m_DiscountIcon != null)
        {
            //discount icon
            m_DiscountIcon.sprite = AssetDictionaryUtil.GetCardSprite(cost.GetItem().AssetDictKey);
        }
    }

    protected override void UpdateDiscountPrice()
    {
        TemplateItemLot cost = ((TTransactionNormal)m_Transaction).Cost;
        // Shows the original, undiscounted cost quantity.
        m_DiscountPriceText.text = cost.Quantity.ToString();
    }

    protected override void Show()
    {
        base.Show();
        if (m_BtnPurchase != null)
        {
            //we require this so we can update the price of currency after the title update animation
            m_BtnPurchase.UpdateCurrencyPriceText();
        }
    }
}
