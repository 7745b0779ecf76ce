/*
 * Shows a timed starter-kit offer built from a StarterKitAction. Setup prices the purchase button
 * from the store product and lays out the bundle's lots. A successful IAP_BUY report for the same
 * UnifiedId grants the kit. Currency lots are added directly, while the other rewards open one at
 * a time, each one advancing when a loot box or preview screen closes. After the last reward the
 * popup closes.
 */
using System.Collections.Generic;
using System.Globalization;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;

using allalor.common.patterns;
using allalor.localization.driver;

using TMPro;

public class PopupStarterKit : BaseScreen
{
	[SerializeField]
	private BlackMarketBundleItemBig m_BundleItemBigPrefab;

	[SerializeField]
	private GameObject m_BundleItemPlusPrefab;
	[SerializeField]
	private RectTransform m_BundleItemContainer;

	[SerializeField]
	private TextMeshProUGUI m_TxtEndIn;

	[SerializeField]
	private TextMeshProUGUI m_TxtDiscount;

	[SerializeField]
	private TextMeshProUGUI m_TxtDiscountedPrice;

	[SerializeField]
	private TextMeshProUGUI m_BtnPurchaseText;

	[SerializeField]
	private Button m_BtnPurchase;
	private Product m_Product;
	private TTransactionStarterKit m_Transaction;
	private TBundle m_Bundle;
	private StarterKitAction m_StarterKitAction;

	private CultureInfo m_Culture;

	/// <summary>
	/// Rewards created on purchase. m_CurrentRewardIndex points at the one being shown, and
	/// m_OpeningRewards gates OpenNextReward so that screen-close reports before a purchase are
	/// ignored.
	/// </summary>
	private List<ItemRewardData> m_ItemRewards = new List<ItemRewardData>();
	private bool m_OpeningRewards;
	private int m_CurrentRewardIndex;

	public override void Setup( object aInfo )
	{
		base.Setup( aInfo );
		// aInfo must be a StarterKitAction; its transaction drives both price and rewards.
		m_StarterKitAction = (StarterKitAction) aInfo;
		m_Transaction = m_StarterKitAction.Transaction;

		SetupPrice();
		SetupRewards();
	}

	public void Update()
	{
		// Runs every frame, so the countdown text follows the action's remaining time.
		if( m_StarterKitAction != null )
		{
			var text = Singleton<LocalizationDriver>.Instance.GetString( ELocSections.general, "UI_POPUP_StarterKit_EndsIn" );
			m_TxtEndIn.text = string.Format( text, m_StarterKitAction.GetTimeRemainingInText() );
		}
	}

	private void SetupPrice()
	{
		GetProductFromTransactionIAP();
		// The button is disabled when the product is missing or unavailable; the discount text is
		// filled only for a positive discount.
		if( m_Product != null )
		{
			if( m_Transaction.Discount > 0f )
			{
				UpdateDiscountText();
			}

			if( m_Product.availableToPurchase )
			{
				m_BtnPurchaseText.text = m_Product.metadata.localizedPriceString;
			}
			else
			{
				m_BtnPurchase.interactable = false;
			}
		}
		else
		{
			m_BtnPurchase.interactable = false;
		}
	}

	private void SetupRewards()
	{
		m_Bundle = TemplateConfig.GetBundle( m_Transaction.RewardItem.TemplateId.Id );
		if( m_Bundle != null )
		{
			for( int i = 0; i < m_Bundle.Items.Count; i++ )
			{
				DisplayTemplateItemLot( m_Bundle.Items[i] );

				// Separators go only between lots, so n lots get n - 1 separators.
				if( i < m_Bundle.Items.Count - 1 )
				{
					AddSeparator();
				}
			}
		}
	}

	private void DisplayTemplateItemLot( TemplateItemLot aItemLot )
	{
		var temp = Instantiate( m_BundleItemBigPrefab );
		temp.transform.SetParent( m_BundleItemContainer, false );

		TAgentTier agentTier;
		// Agent tiers are checked before items. A lot that matches neither keeps its instantiated
		// card without any Setup call.
		bool isAgent = TemplateConfig.GetAgentTier( aItemLot.TemplateId.Id, out agentTier );
		if( isAgent )
		{
			temp.Setup( agentTier, (int) aItemLot.Quantity );
			return;
		}

		TItem item = TemplateConfig.GetItem( aItemLot.TemplateId.Id );
		if( item != null )
		{
			temp.Setup( item, (int) aItemLot.Quantity );
			return;
		}
	}

	private void AddSeparator()
	{
		GameObject temp = Instantiate( m_BundleItemPlusPrefab );
		temp.transform.SetParent( m_BundleItemContainer, false );
	}

	private void GetProductFromTransactionIAP()
	{
		// The product is looked up once and then reused.
		if( m_Product == null )
		{
			m_Product = Manager.IAP.GetProductFromUnifiedId( m_Transaction.UnifiedId );
		}
	}

	private void UpdateDiscountText()
	{
		string text = Singleton<LocalizationDriver>.Instance.GetString( ELocSections.general, "UI_SCREEN_BlackMarket_DiscountPourcentage" );
		// The fraction becomes a whole percentage; a discount of 0.25 shows 25.
		ushort discount = (ushort) ( m_Transaction.Discount * 100f );
		m_TxtDiscount.text = string.Format( text, discount );

		UpdateDiscountPrice();
	}

	private decimal CalculateBasePrice()
	{
		decimal price = m_Product.metadata.localizedPrice;
		// Recovers the undiscounted price from the store price; for example, 7.50 with a 0.25
		// discount gives 7.50 / 0.75 = 10.00, shown as the price before discount.
		return price * ( 1m / ( 1m - (decimal) m_Transaction.Discount ) );
	}

	private void UpdateDiscountPrice()
	{
		if( m_Product == null )
		{
			return;
		}

		decimal priceBase = CalculateBasePrice();
		m_TxtDiscountedPrice.text = LocalizationUtil.FormatCurrency( priceBase, 2 );
	}

	public void OnClickBtnPurchase()
	{
		Manager.CDCore.BroadcastCommand( CDDispatchId.IAP_BUY, m_Transaction );
	}

	public override void OnCommand( CDDispatch aCDDispatch )
	{
		switch( aCDDispatch.m_DispatchID )
		{
			case CDDispatchId.EXECUTE_BACK_BUTTON_CODE:
				{
					ManageSubMenuBackButtonAction( (EBackButtonHandle) aCDDispatch.m_Params[0] );
					break;
				}
			default:
				{
					base.OnCommand( aCDDispatch );
					break;
				}
		}
	}

	public override void OnReport( CDDispatch aCDDispatch )
	{
		switch( aCDDispatch.m_DispatchID )
		{
			case CDDispatchId.IAP_BUY:
				{
					TTransactionIAP aTransaction = (TTransactionIAP) aCDDispatch.m_Params[0];
					bool returnValue = (bool) aCDDispatch.m_Params[1];

					if( returnValue == true )
					{
						// Only a successful purchase whose UnifiedId matches this offer's
						// transaction grants the kit.
						if( aTransaction.UnifiedId == m_Transaction.UnifiedId )
						{
							OnPurchaseSuccess();
						}
					}
					break;
				}

			case CDDispatchId.SCREEN_CLOSE:
				{
					BaseScreen screen = (BaseScreen) aCDDispatch.m_Params[0];
					// Advances on a loot box closing, or on a preview closing while no loot box is
					// open, so one reward step counts as one close.
					if( screen.ScreenType == EScreen.LootBoxScreen || ( screen.ScreenType == EScreen.PopupPreview && !Manager.Screen.IsScreenOpen( EScreen.LootBoxScreen ) ) )
					{
						OpenNextReward();
					}
					break;
				}

			default:
				{
					base.OnReport( aCDDispatch );
					break;
				}
		}
	}

	private void OnPurchaseSuccess()
	{
		// The popup is deactivated and the action executed before rewards are granted. The game is
		// saved after all steps.
		Manager.CDCore.BroadcastCommand( CDDispatchId.SCREEN_DEACTIVATE, EScreen.PopupStarterKit );
		m_StarterKitAction.ExecuteNow();
		m_OpeningRewards = true;
		m_CurrentRewardIndex = 0;

		m_Bundle = TemplateConfig.GetBundle( m_Transaction.RewardItem.TemplateId.Id );
		if( m_Bundle != null )
		{
			for( int i = 0; i < m_Bundle.Items.Count; i++ )
			{
				TItem item = m_Bundle.Items[i].GetItem();
				// Lots whose category has the currency bit are added to the inventory directly
				// through ITEM_ADD.
				if( ( item.Category & EItemCategory.Currency ) != 0 )
				{
					Manager.CDCore.BroadcastCommand( CDDispatchId.ITEM_ADD,
						new DispatchAddItemContent( Manager.Inventory.Create( item.Id ), m_Bundle.Items[i].Quantity, EventReasons.IAP, "StarterKitPopup", "Bought StarterKit" )
					);
				}
			}

			m_ItemRewards = m_Bundle.CreateRewards( m_Transaction, "StarterKitPopup", string.Format( "{0}: Bought starterkit", m_Transaction.Id ) );
			// Only the first reward opens here; the remaining ones follow through OpenNextReward.
			TBundle.OpenReward( m_ItemRewards[0] );
		}

		Manager.CDCore.BroadcastCommand( CDDispatchId.SAVE_GAME );
	}

	private void ManageSubMenuBackButtonAction( EBackButtonHandle aBackButtonId )
	{
		if( aBackButtonId == EBackButtonHandle.PopupStarterKit )
		{
			Close();
		}
	}

	private void OpenNextReward()
	{
		if( !m_OpeningRewards )
		{
			return;
		}

		// With 3 rewards, index 0 opened at purchase, the next two closes open indices 1 and 2,
		// and the third close ends the sequence and closes the popup.
		if( m_CurrentRewardIndex < m_ItemRewards.Count - 1 )
		{
			m_CurrentRewardIndex++;
			TBundle.OpenReward( m_ItemRewards[m_CurrentRewardIndex] );
		}
		else
		{
			m_OpeningRewards = false;

			Close();
		}
	}
}
