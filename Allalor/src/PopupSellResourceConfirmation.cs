/*
 * Fills a sell confirmation popup with the sold item's quantity and card image and with the sale
 * price on the confirm button.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class PopupSellResourceConfirmation : BasePopup 
{
	[SerializeField]
	private TextMeshProUGUI m_TxtResourceQty;

	[SerializeField]
	private Image m_ImgResource;

	[SerializeField]
	private TextMeshProUGUI m_TxtButtonQty;

    [SerializeField]
    private Animator m_ConfirmButtonAnimator;

	public override void Setup(object aInfo)
	{
		// Expects an array of base setup info, price lot, sold item and int quantity. Any other
		// argument returns before base setup.
		var o = aInfo as object[];
		if (o == null)
			return;

		base.Setup(o[0]);
		SetPrice(o[1] as TemplateItemLot, o[2] as TItem, (int)o[3]);
	}

	private void SetPrice(TemplateItemLot aPrice, TItem aSellingItem, int aSellingQty)
	{
		if (aPrice == null)
			return;

		// The lot quantity is cast to int before being formatted with spaced thousands.
		m_TxtButtonQty.text = FormatUtil.SpacedThousandsInteger((int) aPrice.Quantity);

		TItem item = aPrice.GetItem();
		// The animator Type is 0 for a soft-currency price and 1 for any other category.
		m_ConfirmButtonAnimator.SetInteger("Type", (item.Category == EItemCategory.SoftCurrency ? 0 : 1));

		m_TxtResourceQty.text = aSellingQty.ToString();
		m_ImgResource.sprite = AssetDictionaryUtil.GetCardSprite(aSellingItem.AssetDictKey);
	}
}
