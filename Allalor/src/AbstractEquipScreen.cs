/*
 * Drives an equipment screen for one equipper. It keeps three views in sync: a row of slot panels,
 * one panel for the item equipped in the selected slot, and a carousel. The carousel lists the
 * unequipped inventory items of that slot's allowed category plus the blueprints whose output
 * matches it. Selecting a slot rebuilds the carousel. Equip and unequip clicks broadcast commands
 * and move entries between the carousel and the equipped panel. Inventory reports keep the list
 * current while the factory screen is open. Setup subscribes to carousel events and Close
 * unsubscribes, and subclasses supply Equipper, ItemIndexStart and EquipPanels.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public abstract class AbstractEquipScreen : BaseScreen
{
	[Header( "Equip Screen" )]
	[SerializeField]
	protected PanelItemContent m_ItemContentPrefab;

	[SerializeField]
	protected GameObject m_EquipPanelContainer;

	[SerializeField]
	protected Sprite[] m_EquipmentIMG;

	[SerializeField]
	protected Image[] m_EquipmentImageContainer;

	[SerializeField]
	protected ItemCarousel m_Carousel;

	/// <summary>
	/// Supplied by the subclass. Every slot lookup reads its EquippedItemArray at ItemIndexStart
	/// plus a slot index relative to this screen, so with ItemIndexStart 4, slot 1 reads array
	/// entry 5.
	/// </summary>
	protected abstract CharacteristicContainerEquipable Equipper { get; }
	protected int m_SelectedEquipmentSlot;
	/// <summary>
	/// Data of the carousel entry currently in the Selected state; it is set back to Normal when
	/// focus moves to another entry.
	/// </summary>
	protected PanelItemData m_SelectedEquipPanelData;
	/// <summary>
	/// Created once, on the first Setup, and reused on later openings; it always shows whatever
	/// sits in the selected slot.
	/// </summary>
	protected PanelItemContent m_EquippedItemPanel;
	protected PanelItemContent.EItemType m_ItemType;

	protected virtual int ItemIndexStart { get { return 0; } }
	/// <summary>
	/// The base returns null, so RefreshEquipmentDisplay, OnEquipSlotClicked and
	/// OnEquipItemClicked, which index this list, need a subclass that overrides it.
	/// </summary>
	protected virtual List<PanelEquipItem> EquipPanels { get { return null; } }

	protected Sprite GetSprite( EItemCategory aItemCategory )
	{
		return AssetDictionaryUtil.GetSprite( TemplateConfig.GetItemCategory( aItemCategory ).AssetDictKey );
	}

	public override void Setup( object aInfo )
	{
		base.Setup( aInfo );
		// The null check keeps a single equipped panel across repeated Setup calls. The carousel
		// handlers below are added on every Setup and removed again in Close.
		if( m_EquippedItemPanel == null )
		{
			m_EquippedItemPanel = Instantiate( m_ItemContentPrefab, m_EquipPanelContainer.transform, false );
			m_EquippedItemPanel.SetData( new PanelItemData() );
			m_EquippedItemPanel.OnUnequipClick.AddListener( OnUnequippedItemClick );
		}

		m_Carousel.OnDataFocusChange += OnDataFocusChange;
		m_Carousel.OnViewInstanceCreated += OnViewInstanceCreated;
		m_Carousel.OnViewInstanceRemoved += OnViewInstanceRemoved;
	}

	private void OnViewInstanceCreated( PanelItemContent aItemPanel )
	{
		aItemPanel.OnEquipClick.AddListener( OnEquipItemClicked );
		aItemPanel.OnOpenFactoryClick.AddListener( OnOpenFactoryClicked );
	}

	private void OnViewInstanceRemoved( PanelItemContent aItemPanel )
	{
		aItemPanel.OnEquipClick.RemoveListener( OnEquipItemClicked );
		aItemPanel.OnOpenFactoryClick.RemoveListener( OnOpenFactoryClicked );
	}

	public override void Close()
	{
		// The carousel is cleared while the view handlers are still subscribed; the
		// unsubscriptions come after.
		m_Carousel.Clear( false, true );
		m_Carousel.OnDataFocusChange -= OnDataFocusChange;
		m_Carousel.OnViewInstanceCreated -= OnViewInstanceCreated;
		m_Carousel.OnViewInstanceRemoved -= OnViewInstanceRemoved;
		base.Close();
	}

	public EItemCategory GetCurrentSlotCategory()
	{
		// Requires Equipper to be set; gives the category the selected slot accepts, which filters
		// both the carousel and the incoming inventory reports.
		return Equipper.EquippedItemArray[ItemIndexStart + m_SelectedEquipmentSlot].AllowedCategory;
	}

	public override void OnReport( CDDispatch aCDDispatch )
	{
		switch( aCDDispatch.m_DispatchID )
		{
			case CDDispatchId.DISMANTLE_ITEM:
				{
					if( Equipper != null )
					{
						// Dismantling rebuilds the whole list rather than removing one entry.
						PopulateCarouselList( GetCurrentSlotCategory() );
					}
					break;
				}
			case CDDispatchId.ITEM_ADD:
				{
					DispatchAddItemContent content = (DispatchAddItemContent) aCDDispatch.m_Params[0];
					BaseItem item = content.m_Item;
					// Only an equipable item of the current slot's category, added while the
					// factory screen is open, is appended, so a crafted item appears without
					// rebuilding the list.
					if( item != null && item is CharacteristicContainerEquipable && item.Category == GetCurrentSlotCategory() && Manager.Screen.IsScreenOpen( EScreen.FactoryScreen ) )
					{
						AddItemToList( (CharacteristicContainerEquipable) item );
						m_Carousel.Refresh();
					}
					break;
				}
			case CDDispatchId.ITEM_REMOVE:
				{

					DispatchRemoveItemContent content = (DispatchRemoveItemContent) aCDDispatch.m_Params[0];
					// A removed blueprint recounts its shared entry, matched by Id, and drops it at zero. Other
					// removals of the current slot's category rebuild the whole list.
					if( content.m_Item != null && content.m_Item.Category == EItemCategory.Blueprint && Manager.Screen.IsScreenOpen( EScreen.FactoryScreen ) )
					{
						PanelItemData blueprintData = m_Carousel.FindDataById( content.m_Item.Id );
						if( blueprintData != null )
						{
							blueprintData.UpdateAmount();
							if( blueprintData.Amount == 0 )
							{
								RemoveItemFromList( blueprintData );
							}
							else
							{
								m_Carousel.RefreshElement( blueprintData );
							}
						}
					}
					else if( content.m_ItemTemplate != null && content.m_ItemTemplate.Category == GetCurrentSlotCategory() && Manager.Screen.IsScreenOpen( EScreen.FactoryScreen ) )
					{
						PopulateCarouselList( GetCurrentSlotCategory() );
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

	protected virtual void UnequipItem( PanelItemContent aItemPanel )
	{
		// The unequip command goes out first. The item then returns to the carousel, the equipped
		// panel goes empty, and the slot image is redrawn grayed because the slot no longer holds
		// an item.
		Manager.CDCore.BroadcastCommand( CDDispatchId.UNEQUIP_ITEM, Equipper, ItemIndexStart + m_SelectedEquipmentSlot );
		AddItemToList( (BaseContainerEquipable) aItemPanel.Item );
		m_EquippedItemPanel.SetState( PanelItemContent.EState.Empty );

		ShowEquipmentImage( m_SelectedEquipmentSlot );
		RefreshAllCharacteristics();
	}

	protected virtual void EquipItem( PanelItemContent aItemContentPanel )
	{
		// The previous item is read before EQUIP_ITEM is broadcast, because afterwards the slot
		// holds the new item. The previous item is then put back into the carousel.
		BaseContainerEquipable previousItem = Equipper.EquippedItemArray[ItemIndexStart + m_SelectedEquipmentSlot].Item;
		Manager.CDCore.BroadcastCommand( CDDispatchId.EQUIP_ITEM, Equipper, aItemContentPanel.Item, ItemIndexStart + m_SelectedEquipmentSlot );
		RemoveItemFromList( aItemContentPanel.Data );

		ShowEquipmentImage( m_SelectedEquipmentSlot );

		if( previousItem != null )
		{
			AddItemToList( previousItem );
		}

		DisplayEquippedPanel();
	}

	public void OnUnequippedItemClick( PanelItemContent aItemPanel )
	{
		UnequipItem( aItemPanel );
		RefreshEquipmentDisplay();
	}

	protected void OnEquipSlotClick( int aSlot )
	{
		// Clicking the slot that is already selected does nothing.
		if( aSlot != m_SelectedEquipmentSlot )
		{
			m_SelectedEquipmentSlot = aSlot;
			RefreshEquipmentDisplay();
		}
	}

	protected void RefreshEquipmentDisplay()
	{
		// Order matters: OnEquipSlotClicked sets the slot and rebuilds the carousel, then the slot
		// panels and the equipped panel are redrawn, and finally the centred carousel entry is
		// focused.
		OnEquipSlotClicked( m_SelectedEquipmentSlot );
		DisplayEquipSlotPanels( EquipPanels, OnEquipSlotClick );
		DisplayEquippedPanel();
		SelectCurrentItem();
	}

	protected void DisplayEquippedPanel()
	{
		BaseContainerEquipable itemAtSlot = GetItemAtSlot( m_SelectedEquipmentSlot );
		if( itemAtSlot != null )
		{
			m_EquippedItemPanel.Setup( itemAtSlot, 1, PanelItemContent.EState.Equipped, PanelItemContent.ECardType.Item, m_ItemType, true );
		}
		else
		{
			m_EquippedItemPanel.Setup( null, 0, PanelItemContent.EState.Empty, PanelItemContent.ECardType.Item, m_ItemType, true );
		}
	}

	private BaseContainerEquipable GetItemAtSlot( int aSlot )
	{
		EquipableSlot currenEquipableSlot = Equipper.EquippedItemArray[ItemIndexStart + aSlot];
		return currenEquipableSlot.Item;
	}

	protected void Refresh()
	{
		// Each carousel panel is refreshed. When the slot holds an item, each panel first shows
		// its stats compared against that equipped item.
		EquipableSlot equipableSlot = Equipper.EquippedItemArray[ItemIndexStart + m_SelectedEquipmentSlot];
		if( equipableSlot.Item != null )
		{
			CharacteristicContainerEquipable item = (CharacteristicContainerEquipable) equipableSlot.Item;
			foreach( PanelItemContent panel in m_Carousel.ElementList )
			{
				panel.DisplayComparedStats( item );
				panel.Refresh();
			}
		}
		else
		{
			foreach( PanelItemContent panel in m_Carousel.ElementList )
			{
				panel.Refresh();
			}
		}
		UpdateEquippedPanelState();
		RefreshAllCharacteristics();
	}

	protected void SetItemInfo( CharacteristicContainerEquipable aCharacteristicContainerEquipable )
	{
		UpdateEquippedPanelState();
	}

	protected virtual void RefreshAllCharacteristics()
	{
		// Compared stats are shown only when the selected entry and the equipped item are both
		// characteristic containers.
		if( m_SelectedEquipPanelData != null &&
			GetItemAtSlot( m_SelectedEquipmentSlot ) is CharacteristicContainerEquipable &&
			m_SelectedEquipPanelData.Item is CharacteristicContainerEquipable )
		{
			foreach( PanelItemContent panel in m_Carousel.ElementList )
			{
				panel.DisplayComparedStats( (CharacteristicContainerEquipable) GetItemAtSlot( m_SelectedEquipmentSlot ) );
			}
		}
	}

	protected void ShowEquipmentImage( int aSlotIndex )
	{
		// Slots past the end of the image array are skipped. Both branches use the slot's category
		// sprite, and only the colour differs: neutral when filled, grayed when empty.
		if( aSlotIndex < m_EquipmentImageContainer.Length )
		{
			if( Equipper.EquippedItemArray[ItemIndexStart + aSlotIndex].Item != null )
			{
				m_EquipmentImageContainer[aSlotIndex].sprite = GetSprite( Equipper.EquippedItemArray[ItemIndexStart + aSlotIndex].AllowedCategory );
				m_EquipmentImageContainer[aSlotIndex].color = Manager.ConfigModule.NeutralColor;
			}
			else
			{
				m_EquipmentImageContainer[aSlotIndex].sprite = GetSprite( Equipper.EquippedItemArray[ItemIndexStart + aSlotIndex].AllowedCategory );
				m_EquipmentImageContainer[aSlotIndex].color = Manager.ConfigModule.GrayedColor;
			}
		}
	}

	protected void UpdateEquippedPanelState()
	{
		if( Equipper.EquippedItemArray[ItemIndexStart + m_SelectedEquipmentSlot].Item == null )
		{
			m_EquippedItemPanel.SetState( PanelItemContent.EState.Empty );
		}
		else
		{
			m_EquippedItemPanel.SetState( PanelItemContent.EState.Equipped );
		}

		m_EquippedItemPanel.Refresh();
	}

	public void OnEquipSlotClicked( int aSlotNb )
	{
		m_SelectedEquipmentSlot = aSlotNb;
		PopulateCarouselList( Equipper.EquippedItemArray[ItemIndexStart + aSlotNb].AllowedCategory );
		UpdateEquippedPanelState();

		m_EquippedItemPanel.SetImgCategory( EquipPanels[m_SelectedEquipmentSlot].GetTypeSprite() );
	}

	private void OnDataFocusChange( int aDataIndex )
	{
		PanelItemData panelData = null;
		// An index past the end of DataList leaves no entry selected.
		if( aDataIndex < m_Carousel.DataList.Count )
		{
			panelData = m_Carousel.DataList[aDataIndex];
		}

		if( m_SelectedEquipPanelData != null )
		{
			// Moving focus returns the old entry to Normal and clears its IsNew flag, so an item
			// counts as seen once it has been focused and then left.
			m_SelectedEquipPanelData.State = PanelItemContent.EState.Normal;
			m_SelectedEquipPanelData.Item.GetData().IsNew = false;
			m_Carousel.RefreshElement( m_SelectedEquipPanelData );
		}

		if( panelData != null )
		{
			panelData.State = PanelItemContent.EState.Selected;
			m_Carousel.RefreshElement( panelData );
		}
		m_SelectedEquipPanelData = panelData;
	}

	private void PopulateCarouselList( EItemCategory aCategory )
	{
		// Inventory items of the category that are not equipped on another item come first, then
		// blueprints; focus then goes to index 0.
		m_Carousel.Clear( true, false );
		List<BaseItem> itemList = Manager.Inventory.TryGetItems( aCategory );
		for( int i = 0; i < itemList.Count; i++ )
		{
			BaseContainerEquipable item = (BaseContainerEquipable) itemList[i];
			if( item != null && item.EquippedOnItem == null )
			{
				AddItemToList( item );
			}
		}

		List<string> blueprintIdAdded = new List<string>();
		List<BaseItem> blueprintList = Manager.Inventory.TryGetItems( EItemCategory.Blueprint );
		for( int i = 0; i < blueprintList.Count; i++ )
		{
			DBlueprint data = blueprintList[i].GetData<DBlueprint>();
			// The category is treated as bit flags: a blueprint is listed when its recipe output
			// shares any bit with the slot category. The Id list lets several copies of one
			// blueprint produce a single entry.
			if( ( data.GetRecipe().GetTItemOut().Category & aCategory ) != 0
				&& !blueprintIdAdded.Contains( data.Id ) )
			{
				blueprintIdAdded.Add( data.Id );
				AddBlueprintToList( (Blueprint) blueprintList[i] );
			}
		}
		m_Carousel.FocusOnElement( 0 );
	}

	private PanelItemContent.ECardType GetCardType( DItem aItemData )
	{
		if( aItemData.Category == EItemCategory.Blueprint )
		{
			DBlueprint blueprintData = aItemData as DBlueprint;
			// A permanent blueprint shows as a Blueprint card, any other as a Schematic card.
			return blueprintData.IsPermanent ? PanelItemContent.ECardType.Blueprint : PanelItemContent.ECardType.Schematic;
		}
		else
		{
			return PanelItemContent.ECardType.Item;
		}
	}

	protected void AddItemToList( BaseContainerEquipable aItem )
	{
		PanelItemContent.ECardType cardType = GetCardType( aItem.GetData() );
		PanelItemData panelData = PanelItemContent.CreateItemData( aItem, 1, PanelItemContent.EState.Normal, cardType, m_ItemType, true );
		m_Carousel.AddData( panelData );
	}

	private PanelItemData FindItemInCarousel( string aId )
	{
		for( int i = 0; i < m_Carousel.DataList.Count; i++ )
		{
			PanelItemData panelData = m_Carousel.DataList[i];
			if( panelData.Id == aId )
			{
				return panelData;
			}
		}

		return null;
	}

	protected void AddBlueprintToList( Blueprint aBlueprint )
	{
		// An existing entry with the same Id is reused. UpdateAmount then recounts it, and a count
		// of zero removes it again, which also runs the full Refresh.
		PanelItemData panelData = FindItemInCarousel( aBlueprint.Id );
		if( panelData == null )
		{
			DBlueprint data = aBlueprint.GetData<DBlueprint>();
			PanelItemContent.ECardType cardType = data.IsPermanent ? PanelItemContent.ECardType.Blueprint : PanelItemContent.ECardType.Schematic;
			panelData = PanelItemContent.CreateItemData( aBlueprint, 1, PanelItemContent.EState.Normal, cardType, m_ItemType, true );
			m_Carousel.AddData( panelData );
		}
		panelData.UpdateAmount();

		if( panelData.Amount == 0 )
		{
			RemoveItemFromList( panelData );
		}
	}

	protected void DisplayEquipSlotPanels( List<PanelEquipItem> aEquipPanels, System.Action<int> OnEquippedItemClick )
	{
		// Only as many slots as both the equipper's array length and the panel list allow are
		// drawn; for example, 6 slots with 4 panels draws panels 0 to 3.
		int count = Mathf.Min( Equipper.EquippedItemArray.Length, aEquipPanels.Count );
		for( int i = 0; i < count; i++ )
		{
			Sprite sprite = null;
			PanelEquipItem.EState state = PanelEquipItem.EState.Empty;
			PanelEquipItem.ESelection selectionState = PanelEquipItem.ESelection.Unselected;
			ERarity rarity = ERarity.Basic;

			EquipableSlot equipableSlot = Equipper.EquippedItemArray[ItemIndexStart + i];
			PanelEquipItem panel = aEquipPanels[i];

			if( equipableSlot.Item == null )
			{
				sprite = GetSprite( Equipper.EquippedItemArray[ItemIndexStart + i].AllowedCategory );
			}
			else
			{
				sprite = AssetDictionaryUtil.GetCardSprite( equipableSlot.Item.GetData<DItem>().AssetDictKey );
				state = PanelEquipItem.EState.Normal;
				rarity = equipableSlot.Item.GetData().Rarity;
			}

			// The selection compares the relative index i with m_SelectedEquipmentSlot.
			if( m_SelectedEquipmentSlot == i )
			{
				selectionState = PanelEquipItem.ESelection.Selected;
			}

			panel.Setup( selectionState, state, rarity, i, sprite, OnEquippedItemClick );
		}
	}

	private void OnOpenFactoryClicked( PanelItemContent aItemPanel )
	{
		FactoryScreenConfig config = new FactoryScreenConfig();
		config.Item = aItemPanel.Item;
		config.ItemCategory = Equipper.EquippedItemArray[ItemIndexStart + m_SelectedEquipmentSlot].AllowedCategory;

		Manager.CDCore.BroadcastCommand( CDDispatchId.SCREEN_OPEN, EScreen.FactoryScreen, config );
	}

	private void OnEquipItemClicked( PanelItemContent aItemPanel )
	{
		// Clicking the item already equipped is ignored.
		if( ( m_EquippedItemPanel.Item == aItemPanel.Item ) )
		{
			return;
		}
		// The card sprite is read before equip and unequip change the panels. When the slot is
		// occupied, the current item is unequipped first, which returns it to the carousel before
		// the new one is equipped.
		Sprite sprite = AssetDictionaryUtil.GetCardSprite( (aItemPanel.Item).GetData().AssetDictKey );
		if( m_EquippedItemPanel.Item != null )
		{
			UnequipItem( m_EquippedItemPanel );
		}

		if( aItemPanel.Item != null )
		{
			EquipItem( aItemPanel );
		}

		EquipPanels[m_SelectedEquipmentSlot].SetState( PanelEquipItem.EState.Normal );
		EquipPanels[m_SelectedEquipmentSlot].SetSprite( sprite );

		SelectCurrentItem();
	}

	protected void TryRemoveItemFromList( BaseItem aItem )
	{
		for( int i = 0; i < m_Carousel.DataList.Count; i++ )
		{
			PanelItemData panelData = m_Carousel.DataList[i];
			// Matches by UniqueId, so only that one instance is removed; the overload below
			// matches by template Id and removes the first entry found.
			if( panelData.Item != null && panelData.Item.UniqueId == aItem.UniqueId )
			{
				RemoveItemFromList( panelData );
				break;
			}
		}
	}

	protected void TryRemoveItemFromList( string aItemId )
	{
		for( int i = 0; i < m_Carousel.DataList.Count; i++ )
		{
			PanelItemData panelData = m_Carousel.DataList[i];
			if( panelData.Item != null && panelData.Item.Id == aItemId )
			{
				RemoveItemFromList( panelData );
				break;
			}
		}
	}

	protected void RemoveItemFromList( PanelItemData aItemData )
	{
		// After the entry is dropped, the carousel redraws and then Refresh recomputes compared
		// stats and the equipped panel state.
		m_Carousel.RemoveData( aItemData );
		m_Carousel.Refresh();
		Refresh();
	}

	public void SelectCurrentItem()
	{
		// Runs only when the carousel has view elements; it focuses the entry at the carousel's
		// centre.
		if( m_Carousel.ElementList.Count > 0 )
		{
			OnDataFocusChange( m_Carousel.GetCenterElementIndex() );
		}
	}

	public void OnPlaySound()
	{
	}
}
