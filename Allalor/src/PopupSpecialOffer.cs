/*
 * Shows a merchant's discounted offer, found through that merchant's MerchantDiscountAction in the
 * timed action manager. Setup resumes the action, copies the offer index and subzone from it and
 * wires the cancel and purchase buttons. Update then refreshes the countdown every frame while the
 * action is held. Buying adds the item, zeroes the action's remaining time, closes and reports the
 * purchase. Expiry of the same merchant's discount closes the popup.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;
using System.Collections.Generic;
using allalor.common.patterns;
using allalor.localization.driver;

using Spine.Unity;

public class PopupSpecialOffer : BaseScreen
{
	[SerializeField]
    private TextMeshProUGUI m_ItemName;

    [SerializeField]
    private TextMeshProUGUI m_RemainingTime;

    [SerializeField]
    private Animator m_Animator;

    [SerializeField]
    private RawImage m_ItemImage;

    [SerializeField]
    private Image m_ItemCategory;

    [SerializeField]
    private TextMeshProUGUI m_PowerLevel;

    [SerializeField]
    private StatsDisplayer m_StatsDisplayer;

	[SerializeField]
	private SkeletonGraphic m_SpineMerchant;

	[SerializeField]
	private RawImage m_SpriteMerchant;

	[SerializeField]
    private Button m_CancelButton;

    [SerializeField]
    private TransactionButton m_BtnTransaction;

    private TMerchant m_Merchant;
    private MerchantDiscountAction m_TimedAction;
    private MerchantOffer m_Offer;
    private int m_OfferIndex;
    private string m_SubZoneId;
    private TItem m_Item;

    private BaseItem m_BaseItem;    // Used to populate DCharacteristics when Display stats


    public override void Setup(object aInfo)
    {
        base.Setup(aInfo);

        m_Merchant = (TMerchant)aInfo;
        // A MerchantDiscountAction for this merchant must exist, since it is cast and used without
        // a check.
        m_TimedAction = (MerchantDiscountAction)Manager.TimedAction.Find(x => x is MerchantDiscountAction && ((MerchantDiscountAction)x).MerchantId == m_Merchant.Id);
        m_TimedAction.Resume();

        m_Offer = m_Merchant.Items[m_TimedAction.OfferIndex];
        // The offer index and subzone are copied here so the MERCHANT_OFFER_BOUGHT report can
        // still send them after m_TimedAction is cleared.
        m_OfferIndex = m_TimedAction.OfferIndex;
        m_SubZoneId = m_TimedAction.SubZoneId;
        m_Item = TemplateConfig.GetItem(m_Offer.Item.TemplateId.Id);

        m_CancelButton.onClick.AddListener(() => OnCancelButtonClicked());

        var transactionBtn = m_BtnTransaction;
        string location = "Popup special offer";
		string reasonDetails = "Special offer " + m_Merchant.Id;
		List<TemplateItemLot> itemCost = new List<TemplateItemLot>();
		itemCost.Add(m_Offer.Cost);
		// The cost list holds only the offer's single cost lot, and a successful transaction calls
		// OnPurchaseButtonClicked.
		transactionBtn.Setup(location, reasonDetails, itemCost, () => OnPurchaseButtonClicked(), null, false, null);

		UpdateDisplay();
    }

    private void Update()
    {
        RefreshRemainingTime();
    }

    private void RefreshRemainingTime()
    {
        // After expiry or purchase the action is null, so the countdown text keeps its last value.
        if (m_TimedAction != null)
        {
            m_RemainingTime.text = m_TimedAction.GetTimeRemainingInText();
        }
    }

    private void UpdateDisplay()
    {
		DisplayMerchant();

		m_ItemName.text = Singleton<LocalizationDriver>.Instance.GetString(ELocSections.content, m_Item.Name);
        m_ItemImage.texture = AssetDictionaryUtil.GetBigRewardTexture(m_Item.AssetDictKey);
        m_ItemCategory.sprite = AssetDictionaryUtil.GetSprite(TemplateConfig.GetItemCategory(m_Item.Category).AssetDictKey);

        // Only characteristic items show power and stats. The inventory item is created once and
        // reused on later UpdateDisplay calls.
        if (m_Item is TCharacteristic)
        {
            var characteristic = (TCharacteristic)m_Item;
            m_PowerLevel.text = characteristic.GetStatTotalValue(ECharacteristic.Power).Total.ToString();

            if (m_BaseItem == null)
            {
                m_BaseItem = Manager.Inventory.Create(m_Item.Id);
            }

			var characteristicContainer = (CharacteristicContainerEquipable)m_BaseItem;
			m_StatsDisplayer.Setup(characteristicContainer.GetData<DCharacteristic>(), false);
        }

        // The rarity enum is sent to the animator as its integer value.
        m_Animator.SetInteger("Rarity", (int)m_Item.Rarity);
    }

	private void DisplayMerchant()
	{
		if (Manager.Profile.UseCharactersAnimated)
		{
			m_SpineMerchant.gameObject.SetActive(true);
			m_SpriteMerchant.gameObject.SetActive(false);
		}
		else
		{
			m_SpineMerchant.gameObject.SetActive(false);
			m_SpriteMerchant.gameObject.SetActive(true);
		}
	}

	public override void OnReport(CDDispatch aCDDispatch)
    {
        switch (aCDDispatch.m_DispatchID)
        {
            case CDDispatchId.MERCHANT_DISCOUNT_EXPIRED:
                OnMerchantDiscountExpired((MerchantDiscountAction)aCDDispatch.m_Params[0]);
                break;
            
        }
    }

    private void OnMerchantDiscountExpired(MerchantDiscountAction aDiscountAction)
    {
        // Reports for other merchants' discounts are ignored.
        if (m_TimedAction != null && m_TimedAction.MerchantId == aDiscountAction.MerchantId)
        {
            m_TimedAction = null; // avoid to use local reference after remove it from manager
            Close();
        }
    }

    public override void OnCommand(CDDispatch aCDDispatch)
    {
        switch (aCDDispatch.m_DispatchID)
        {
            // Back button commands are handled here and not forwarded, while every other command
            // goes to the base screen.
            case CDDispatchId.EXECUTE_BACK_BUTTON_CODE:
                ManageSubMenuBackButtonAction((EBackButtonHandle)aCDDispatch.m_Params[0]);
                break;
            default:
                base.OnCommand(aCDDispatch);
                break;
        }
    }

    void ManageSubMenuBackButtonAction(EBackButtonHandle aBackButtonId)
    {
        if (aBackButtonId == EBackButtonHandle.PopupSpecialOffer)
        {
            Close();
        }
    }

    private void OnCancelButtonClicked()
    {
        Close();
    }


    private void OnPurchaseButtonClicked()
    {
        // Add Item
        BaseItem item = Manager.Inventory.Create(m_Offer.Item.TemplateId.Id);
		// The added quantity is the offer's item quantity, not one per created item.
		DispatchAddItemContent dispatchContent = new DispatchAddItemContent(item, m_Offer.Item.Quantity, EventReasons.ItemBought, "Popup Special Offer", $"{m_Offer.Item.TemplateId.Id}: Bought a special offer in spacemap");
        Manager.CDCore.BroadcastCommand(CDDispatchId.ITEM_ADD, dispatchContent);


        // Removing current timed action
        if (m_TimedAction != null)
        {
            // Setting zero remaining time ends the discount action, and the popup is closed only
            // if the action was still held.
            m_TimedAction.SetTimeRemaining(new TimeSpan(0, 0, 0));
            m_TimedAction = null; // avoid to use local reference after remove it from manager
            Close();
        }

        // Sent after closing, with the merchant id, offer index and subzone copied in Setup.
        Manager.CDCore.BroadcastReport(CDDispatchId.MERCHANT_OFFER_BOUGHT, m_Merchant.Id, m_OfferIndex, m_SubZoneId);
    }
}
