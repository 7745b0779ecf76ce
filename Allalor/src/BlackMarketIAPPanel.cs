/*
 * Shows a real-money currency card. It resolves the store Product for the transaction's unified id
 * and shows the store's localized price on the purchase button. Buying is enabled only while the
 * product is available. For a discounted card the pre-discount price is rebuilt from the store
 * price, and buying sends the transaction through the IAP_BUY command.
 */
using System.Globalization;
using TMPro;

using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public class BlackMarketIAPPanel : BlackMarketPanel
{
    [Header("Card Hard Currency")]
    [SerializeField] private TextMeshProUGUI m_DiscountPriceText = null;
    [SerializeField] private TextMeshProUGUI m_BtnPurchaseText = null;
    [SerializeField] private Button m_BtnPurchase = null;
    private CultureInfo m_Culture = null;
    private Product m_Product = null;

    public override void Setup(TTransaction aTransaction)
    {
        base.Setup(aTransaction);
        // The product is fetched once and cached, so later Setup calls reuse it. A missing product
        // leaves the button disabled with placeholder text.
        GetProductFromTransactionIAP();

        if (m_Product != null)
        {
            if (HaveDiscount())
            {
                UpdateDiscountPrice();
            }

            if (m_Product.availableToPurchase)
            {
                m_BtnPurchaseText.text = m_Product.metadata.localizedPriceString;
                EnablePurchase(true);
            }
            else
            {
                EnablePurchase(false);
            }
        }
        else
        {
            EnablePurchase(false);
        }
    }

    private void GetProductFromTransactionIAP()
    {
        if (m_Product == null)
        {
            TTransactionIAP tTransactionIAP = m_Transaction as TTransactionIAP;
            m_Product = Manager.IAP.GetProductFromUnifiedId(tTransactionIAP.UnifiedId);
        }
    }

    private void EnablePurchase(bool aIsEnable)
    {
        m_BtnPurchase.interactable = aIsEnable;
        if(!aIsEnable)
        {
            m_BtnPurchaseText.text = "---";
        }
    }

    /// <summary>
    /// The store price is taken as already discounted and scaled by 1 / (1 - Discount). With
    /// Discount 0.25 and a price of 7.50, this gives 7.50 × 1.3333… ≈ 10.00 once formatted to two
    /// decimals.
    /// </summary>
    private decimal CalculateBasePrice()
    {
        //calculating base price with the decimal precision

        decimal discount = (decimal)1 / ((decimal)1 - (decimal)m_Transaction.Discount); //reverse math for the discount
        decimal nkPrice = m_Product.metadata.localizedPrice;
        decimal basePrice = nkPrice * discount;
        return basePrice;
    }

    protected override void UpdateDiscountPrice()
    {
        if(m_Product == null) { return; }

        decimal basePrice = CalculateBasePrice();
        // Formatted as currency with two decimals by LocalizationUtil.
        m_DiscountPriceText.text = LocalizationUtil.FormatCurrency(basePrice, 2);
    }

    public override void OnClickBtnPurchase()
    {
        Manager.CDCore.BroadcastCommand(CDDispatchId.IAP_BUY, m_Transaction);
    }
}
