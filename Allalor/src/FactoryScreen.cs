/*
 * Runs the factory crafting screen. The player picks a tab or sub-category, the carousel is
 * refilled with matching blueprints from inventory, and the centered blueprint drives the recipe
 * panels and the craft button. Setup builds pooled construction-slot and resource panels and turns
 * off main UI and 3D rendering. It then selects a tab, or a requested item, by switching toggles
 * on. Close reverses the rendering, subscription, tutorial and pooling work. Crafting consumes a
 * non-permanent blueprint and broadcasts a new production action, and reports about items, new
 * timed actions and factory upgrades keep the panels and slots in step.
 */
using Allalor.Igloo.CheatManager;
using allalor.common.patterns;
using allalor.localization.driver;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FactoryScreen : BaseScreen
{
	#region Fields & Properties

	#region Panel

	[SerializeField] private Animator m_Animator = null;
	[SerializeField] private Transform m_PnlResourcesContainer = null;
	[SerializeField] private Transform m_ConstructionSlotContainer = null;

	#endregion

	#region PanelConstructionSlot

	[Header("Panel")]
	[SerializeField] private PanelConstructionSlot m_PanelConstructionSlot = null;
	[SerializeField] private TMPro.TextMeshProUGUI m_TxtInventoryAmount = null;

	#endregion

	#region Tabs

	[Header("Tabs")]
	[SerializeField] private TabData[] m_TabDatas = null;

	[System.Serializable]
	public struct TabData
	{
		[SerializeField] private string m_LocalizedName;
		[SerializeField] private AllalorToggle m_Toggle;
		[SerializeField] private Image m_ToggleImageSelected;
		[SerializeField] private Image m_ToggleImageUnselected;
		[SerializeField] private string m_StartProductionSound;
		/// <summary>
		/// A bit mask: GetTabIndexByCategory matches this tab when any of its bits overlaps the
		/// requested category.
		/// </summary>
		[SerializeField, BitMask(typeof(EItemCategory))] private EItemCategory m_AllowedCategory;

		[Header("Sub Panel")]
		[SerializeField] private InOutTransitionAnimator m_SubPanel;
		[SerializeField] private ToggleCategory[] m_SubToggles;

		public int SelectedIndex { get; set; }
		private ToggleCategory m_SelectedCategory;
		public ToggleCategory SelectedCategory
		{
			get => m_SelectedCategory;
			// Besides storing the sub-category, the setter puts its icon on both the selected and
			// unselected tab images, and leaves them unchanged when the sub-category has no icon.
			set
			{
				m_SelectedCategory = value;
				if(value.ToggleIcon != null)
				{
					m_ToggleImageSelected.sprite = value.ToggleIcon;
					m_ToggleImageUnselected.sprite = value.ToggleIcon;
				}
			}
		}
		public string LocalizedName => m_LocalizedName;
		public AllalorToggle Toggle => m_Toggle;
		public Image ToggleImageSelected => m_ToggleImageSelected;
		public Image ToggleImageUnselected => m_ToggleImageUnselected;
		public string StartProductionSound => m_StartProductionSound;
		public EItemCategory AllowedCategory => m_AllowedCategory;

		public InOutTransitionAnimator SubCategoryPanel => m_SubPanel;
		public ToggleCategory[] SubToggles => m_SubToggles;
	}

	[System.Serializable]
	public struct ToggleCategory
	{
		[SerializeField] private AllalorToggle m_Toggle;
		[SerializeField, BitMask(typeof(EItemCategory))] private EItemCategory m_Category;
		[SerializeField] private Sprite m_ToggleIcon;

		public AllalorToggle Toggle => m_Toggle;
		public EItemCategory Category => m_Category;
		public Sprite ToggleIcon => m_ToggleIcon;
		public int SelectedIndex { get; set; }
	}

	/// <summary>
	/// Index into m_TabDatas of the tab whose content the carousel shows. FillUpScrollList reads it
	/// to tag cards, so it must be updated before ChangeCarouselCategory runs.
	/// </summary>
	private int m_SelectedTabIndex;

	#endregion

	#region Craft Button

	[Header("Craft Button")]
	[SerializeField] private TransactionButton m_BtnCraft;

	#endregion

	#region Tutorial

	[Header("Tutorial")]
	[SerializeField] private TutorialElement m_FirstRequirementTutorialElementPrefab;

	[SerializeField] private TutorialElementButton m_FirstProductionSlotTutorialElementPrefab;
	[SerializeField] private TutorialElementEventTrigger m_FirstProductionSlotTutorialElementReadyPrefab;

	/// <summary>
	/// The six pooled resource panels made in CreateDisplay. Close returns them and sets this to
	/// null, which is why ClearPanel checks for null.
	/// </summary>
	private PanelResourceContent[] m_PanelResourceContentList;
	/// <summary>
	/// One pooled panel per profile construction slot, index-aligned with
	/// Manager.Profile.ConstructionSlotsData; OnFactoryUpgrade relies on that alignment.
	/// </summary>
	private PanelConstructionSlot[] m_PanelConstructionSlots;

	private TutorialElement m_FirstRequirementTutorialElement;

	private TutorialElementButton m_FirstProductionSlotTutorialElement;
	private TutorialElementEventTrigger m_FirstProductionSlotTutorialElementReady;

	#endregion

	#region Carousel

	[Header("Carousel")]
	[SerializeField] private ItemCarousel m_Carousel;
	[SerializeField] private FactoryCarouselSorter m_CarouselSorter;
	/// <summary>
	/// The last centered carousel card; its item's new flag is cleared once focus moves to another
	/// card.
	/// </summary>
	private PanelItemContent m_LastPanelFocused;

	#endregion
	#endregion

	#region Unity Callbacks
	#endregion

	#region Public Methods		

	/// <summary>
	/// Panels are built before any tab is selected, so the focus handler and resource panels exist
	/// when toggles start changing content. A FactoryScreenConfig opens on the tab that holds its
	/// item; any other info opens the first tab.
	/// </summary>
	public override void Setup(object aInfo)
	{
		base.Setup(aInfo);
		CreateDisplay();

		Manager.CDCore.BroadcastCommand(CDDispatchId.ENABLE_MAIN_UI_RENDERING, false);
		Manager.CDCore.BroadcastCommand(CDDispatchId.ENABLE_3D_RENDERING, false);
		
		if(aInfo is FactoryScreenConfig)
		{
			FactoryScreenConfig config = (FactoryScreenConfig)aInfo;
			SelectItem(config.ItemCategory, config.Item);
		}
		else
		{
			SelectTab(0);
		}
	}

	/// <summary>
	/// Selects only by switching toggles on; the carousel is filled by the toggle value-change
	/// handlers, not here. For a tab with a sub panel, a negative sub index (the default) falls
	/// back to the first sub toggle, so SelectTab(2) turns on SubToggles[0] of tab 2.
	/// </summary>
	private void SelectTab(int aIndex, int aSubToggleIndex = -1)
	{
		m_TabDatas[aIndex].Toggle.isOn = true;
		
		if (m_TabDatas[aIndex].SubCategoryPanel == null || m_TabDatas[aIndex].SubToggles.Length == 0)
		{
			m_TabDatas[aIndex].Toggle.isOn = true;
		}
		else
		{
			aSubToggleIndex = Mathf.Max(aSubToggleIndex, 0);
			m_TabDatas[aIndex].SubToggles[aSubToggleIndex].Toggle.isOn = true;
		}
	}

	/// <summary>
	/// Does nothing when no tab's mask overlaps the category. Otherwise it picks the tab and sub
	/// toggle, then focuses the card whose item has the same UniqueId, or the first card when none
	/// matches.
	/// </summary>
	private void SelectItem(EItemCategory aCateg, BaseItem aItem)
	{
		int tabIndex = GetTabIndexByCategory(aCateg);
		if(tabIndex >= 0)
		{
			SelectTab(tabIndex, GetSubToggleIndex(tabIndex, aCateg));
			int index = GetItemDataIndexById(aItem.UniqueId);
			m_Carousel.FocusOnElement(index);
			m_Carousel.Refresh();
		}
	}

	/// <summary>
	/// Unlike the tab lookup, this matches the sub toggle by exact category equality, and it
	/// returns 0 (the first sub toggle) when none matches.
	/// </summary>
	private int GetSubToggleIndex(int aTabIndex, EItemCategory aCateg)
	{
		int index = 0;
		TabData tab = m_TabDatas[aTabIndex];
		for(int i = 0; i < tab.SubToggles.Length; i++)
		{
			ToggleCategory subTab = tab.SubToggles[i];
			if(subTab.Category == aCateg)
			{
				index = i;
				break;
			}
		}

		return index;
	}

	/// <summary>
	/// Returns 0, the first card, when no card holds that id, so a missing item still leaves a
	/// valid focus.
	/// </summary>
	private int GetItemDataIndexById(string aUniqueId)
	{
		for (int i = 0; i < m_Carousel.DataList.Count; i++)
		{
			if(m_Carousel.DataList[i].Item != null && m_Carousel.DataList[i].Item.UniqueId == aUniqueId)
			{
				return i;
			}
		}

		return 0;
	}

	/// <summary>
	/// Returns the first tab whose allowed mask shares any bit with aCateg, or -1. With tab 0
	/// allowing A|B and tab 1 allowing B, category B gives 0.
	/// </summary>
	private int GetTabIndexByCategory(EItemCategory aCateg)
	{
		for(int i = 0; i < m_TabDatas.Length; i++)
		{
			if ((m_TabDatas[i].AllowedCategory & aCateg) != 0)
			{
				return i;
			}
		}

		return -1;
	}

	/// <summary>
	/// Unsubscribes from focus changes before clearing the carousel, and turns main UI and 3D
	/// rendering back on to match Setup. Resource panels and construction slots go back to the
	/// pool; only the resource array is set to null.
	/// </summary>
	public override void Close()
	{
		base.Close();
		m_Carousel.OnElementFocusChange -= OnCarouselFocusChange;
		m_Carousel.Clear();
		Manager.CDCore.BroadcastCommand(CDDispatchId.ENABLE_MAIN_UI_RENDERING, true);
		Manager.CDCore.BroadcastCommand(CDDispatchId.ENABLE_3D_RENDERING, true);

		CleanTutorial();

		for (int i = 0; i < m_PanelResourceContentList.Length; i++)
		{
			m_PanelResourceContentList[i].ReturnToPool();
		}
		m_PanelResourceContentList = null;

		for (int i = 0; i < m_PanelConstructionSlots.Length; i++)
		{
			m_PanelConstructionSlots[i].ReturnToPool();
		}
	}

	public void BtnOnClose()
	{
		Manager.CDCore.BroadcastCommand(CDDispatchId.SCREEN_CLOSE, EScreen.FactoryScreen);
	}

	private void CleanTutorial()
	{
		if (m_FirstRequirementTutorialElement != null)
		{
			Destroy(m_FirstRequirementTutorialElement.gameObject);
			m_FirstRequirementTutorialElement = null;
		}

		if (m_FirstProductionSlotTutorialElement != null)
		{
			Destroy(m_FirstProductionSlotTutorialElement.gameObject);
			m_FirstProductionSlotTutorialElement = null;
		}
		if (m_FirstProductionSlotTutorialElementReady != null)
		{
			Destroy(m_FirstProductionSlotTutorialElementReady.gameObject);
			m_FirstProductionSlotTutorialElementReady = null;
		}
	}

	/// <summary>
	/// FACTORY_UPGRADE carries a slot index as its first parameter, and TIMED_ACTION_ADD carries
	/// the new action. Item changes only refresh the recipe panels and craft button; the carousel
	/// list is not rebuilt. Other reports go to the base class.
	/// </summary>
	public override void OnReport(CDDispatch aCDDispatch)
	{
		switch (aCDDispatch.m_DispatchID)
		{
			case CDDispatchId.FACTORY_UPGRADE:
				OnFactoryUpgrade((int)aCDDispatch.m_Params[0]);
				break;
			case CDDispatchId.TIMED_ACTION_ADD:
				OnTimedActionAdd((BaseTimedAction)aCDDispatch.m_Params[0]);
				break;
			case CDDispatchId.ITEM_ADD:
			case CDDispatchId.ITEM_REMOVE:
				UpdateDisplay();
				break;
			default:
				base.OnReport(aCDDispatch);
				break;
		}
	}

	/// <summary>
	/// Every command still reaches the base handler after the back-button case.
	/// </summary>
	public override void OnCommand(CDDispatch aCDDispatch)
	{
		if (aCDDispatch.m_DispatchID == CDDispatchId.EXECUTE_BACK_BUTTON_CODE)
		{
			ManageSubMenuBackButtonAction((EBackButtonHandle)aCDDispatch.m_Params[0]);
		}

		base.OnCommand(aCDDispatch);
	}

	/// <summary>
	/// For this screen's back-button id, the screen closes when the back-button feature is
	/// unlocked; otherwise the quit-game confirmation is shown. Other ids are ignored here.
	/// </summary>
	private void ManageSubMenuBackButtonAction(EBackButtonHandle aBackButtonId)
	{
		if (aBackButtonId == EBackButtonHandle.FactoryScreen)
		{
			if (Manager.FeaturesUnlock.IsFeatureUnlocked(EGameFeature.BackButton))
			{
				BtnOnClose();
			}
			else
			{
				Manager.BackButtonManager.ShowQuitGameConfirmation();
			}
		}
	}

	/// <summary>
	/// Runs on every tab toggle change. If the previously selected tab has a sub panel, its outro
	/// plays whenever a different tab's toggle changes. When a tab without a sub panel turns on,
	/// the carousel position is first saved into the previous tab; SetCarouselIndex must run before
	/// m_SelectedTabIndex changes. That tab's category is then loaded. A tab with a sub panel only
	/// opens the panel, and its content waits for a sub toggle.
	/// </summary>
	public void BtnTabToggle_OnValueChange(AllalorToggle aToggle)
	{
		int previousTabIndex = m_SelectedTabIndex;

		for(int i=0;i< m_TabDatas.Length; i++)
		{
			if (aToggle != m_TabDatas[i].Toggle)
			{
				if(previousTabIndex == i && m_TabDatas[i].SubCategoryPanel != null)
				{
					CloseSubCategoryPanel(m_TabDatas[i]);
				}
				continue;
			}

			if (!aToggle.isOn)
			{
				continue;
			}

			if (m_TabDatas[i].SubCategoryPanel == null)
			{
				SetCarouselIndex();

				m_SelectedTabIndex = i;

				ChangeCarouselCategory(m_TabDatas[i].AllowedCategory);
			}
			else
			{
				m_SelectedTabIndex = i;
				OpenSubCategoryPanel(m_TabDatas[i]);
			}
		}
	}

	/// <summary>
	/// Reacts only to a sub toggle turning on, and searches only the currently selected tab. The
	/// carousel position is saved first, then the sub panel closes. The tab takes the
	/// sub-category's icon through SelectedCategory, and the carousel loads that category.
	/// </summary>
	public void BtnSubCategoryTabToggle_OnValueChange(AllalorToggle aToggle)
	{
		if (!aToggle.isOn)
		{
			return;
		}

		SetCarouselIndex();

		for (int i = 0; i < m_TabDatas[m_SelectedTabIndex].SubToggles.Length; i++)
		{
			if (aToggle != m_TabDatas[m_SelectedTabIndex].SubToggles[i].Toggle)
			{
				continue;
			}

			CloseSubCategoryPanel(m_TabDatas[m_SelectedTabIndex]);

			m_TabDatas[m_SelectedTabIndex].SelectedCategory = m_TabDatas[m_SelectedTabIndex].SubToggles[i];

			ChangeCarouselCategory(m_TabDatas[m_SelectedTabIndex].SubToggles[i].Category);
			return;
		}
	}

	/// <summary>
	/// PlayOutro and PlayIntro run as coroutines on this MonoBehaviour, so the animation plays over
	/// several frames and these calls return at once.
	/// </summary>
	private void CloseSubCategoryPanel(TabData aTabData)
	{
		StartCoroutine(aTabData.SubCategoryPanel.PlayOutro());
	}

	private void OpenSubCategoryPanel(TabData aTabData)
	{
		StartCoroutine(aTabData.SubCategoryPanel.PlayIntro());
	}

	#endregion

	#region Private Methods		

	/// <summary>
	/// Passed to the craft button as its interactability check. Returns true only when the carousel
	/// has cards and at least one construction slot is in the Empty state.
	/// </summary>
	public bool IsInteractable()
	{
		if (m_Carousel.DataList.Count == 0)
		{
			return false;
		}

		for (int i = 0; i < m_PanelConstructionSlots.Length; i++)
		{
			if (m_PanelConstructionSlots[i].CurrentState == EConstructionSlotState.Empty)
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Crafts the centered blueprint at most once, and only if some slot is Empty; the loop just
	/// tests for such a slot and does not pass it on. The button's interactable state is then
	/// recomputed from its check.
	/// </summary>
	private void OnCraftButtonClick()
	{
		for (int i = 0; i < m_PanelConstructionSlots.Length; i++)
		{
			if (m_PanelConstructionSlots[i].CurrentState != EConstructionSlotState.Empty)
			{
				continue;
			}

			PanelItemContent panel = m_Carousel.GetCenterElement();
			DBlueprint blueprintData = ((Blueprint)panel.Item).GetData<DBlueprint>();

			CraftItem(panel, blueprintData);
			break;
		}

		m_BtnCraft.Button.interactable = m_BtnCraft.IsInteractable;
	}

	/// <summary>
	/// A non-permanent blueprint is consumed: ITEM_REMOVE removes one copy, and when its card
	/// showed an amount of 1, the card leaves the carousel before the view and focus refresh. The
	/// tab then records the new center index. Permanent blueprints skip all of this. In both cases
	/// a production action is broadcast and the tab's start sound plays.
	/// </summary>
	private void CraftItem(PanelItemContent aPanel, DBlueprint aBlueprintData)
	{
		if (!aBlueprintData.IsPermanent)
		{
			Manager.CDCore.BroadcastCommand(CDDispatchId.ITEM_REMOVE, new DispatchRemoveItemContent(((Blueprint)aPanel.Item), 1, EventReasons.ItemUpgrade, "Factory Screen", $"Item crafted, consumed blueprint"));
			if (aPanel.Data.Amount == 1)
			{
				m_Carousel.RemoveData(aPanel.Data);
			}

			m_Carousel.RefreshViewElements();
			m_Carousel.RefreshFocus();

			m_TabDatas[m_SelectedTabIndex].SelectedIndex = m_Carousel.GetCenterElementIndex();
		}

		FactoryProductionAction factoryProductionAction = new FactoryProductionAction(aBlueprintData.GetProduction());
		Manager.CDCore.BroadcastCommand(CDDispatchId.TIMED_ACTION_ADD, factoryProductionAction);

		Manager.CDCore.BroadcastCommand(CDDispatchId.PLAYSOUND, m_TabDatas[m_SelectedTabIndex].StartProductionSound);
	}

	/// <summary>
	/// Construction slots are built first, then six pooled resource panels in the resources
	/// container. The first-requirement tutorial element is attached under the first resource
	/// panel. The focus handler is attached here and removed in Close.
	/// </summary>
	private void CreateDisplay()
	{
		CreateConstructionSlots();

		m_PanelResourceContentList = new PanelResourceContent[6];
		for (int i = 0; i < m_PanelResourceContentList.Length; i++)
		{
			m_PanelResourceContentList[i] = (PanelResourceContent)Manager.Pool.GetFromPool(PoolObjectId.InventoryIcon, true);
			m_PanelResourceContentList[i].transform.SetParent(m_PnlResourcesContainer, false);
		}

		m_FirstRequirementTutorialElement = Instantiate(m_FirstRequirementTutorialElementPrefab);
		m_FirstRequirementTutorialElement.transform.SetParent(m_PanelResourceContentList[0].transform, false);

		m_Carousel.OnElementFocusChange += OnCarouselFocusChange;

		UpdateDisplay();
	}

	/// <summary>
	/// Creates one pooled panel per slot state in the profile and gives each its index and state;
	/// Empty slots are hidden. Existing factory production actions go in order to Available slots,
	/// one each. With states [Available, Upgrade, Available] and two actions, slots 0 and 2 get
	/// actions 0 and 1. Both slot tutorial elements attach to slot 0, so they are created only when
	/// at least one slot exists.
	/// </summary>
	private void CreateConstructionSlots()
	{
		int constructionSlotsAmount = Manager.Profile.ConstructionSlotsData.Count;
		m_PanelConstructionSlots = new PanelConstructionSlot[constructionSlotsAmount];
		List<EConstructionSlotState> constructionSlotsData = Manager.Profile.ConstructionSlotsData;
		List<BaseTimedAction> factoryActions = Manager.TimedAction.FindAll((aAction) => aAction is FactoryProductionAction);
		int indexToSetProduction = 0;
		for (int i = 0; i < constructionSlotsAmount; i++)
		{
			PanelConstructionSlot panelConstructionSlot = (PanelConstructionSlot)Manager.Pool.GetFromPool(PoolObjectId.PanelContructionSlot, true);
			panelConstructionSlot.transform.SetParent(m_ConstructionSlotContainer, false);
			m_PanelConstructionSlots[i] = panelConstructionSlot;
			m_PanelConstructionSlots[i].Init(i, constructionSlotsData[i]);
			if (constructionSlotsData[i] == EConstructionSlotState.Empty)
			{
				m_PanelConstructionSlots[i].gameObject.SetActive(false);
			}

			if (factoryActions.Count > 0 && constructionSlotsData[i] == EConstructionSlotState.Available && indexToSetProduction < factoryActions.Count)
			{
				m_PanelConstructionSlots[i].SetProduction(factoryActions[indexToSetProduction] as FactoryProductionAction);
				indexToSetProduction++;
			}
		}

		if (constructionSlotsAmount > 0)
		{
			m_FirstProductionSlotTutorialElement = Instantiate(m_FirstProductionSlotTutorialElementPrefab);
			m_FirstProductionSlotTutorialElement.transform.SetParent(m_PanelConstructionSlots[0].transform, false);
			m_FirstProductionSlotTutorialElement.Button = m_PanelConstructionSlots[0].SpeedUpButton;

			m_FirstProductionSlotTutorialElementReady = Instantiate(m_FirstProductionSlotTutorialElementReadyPrefab);
			m_FirstProductionSlotTutorialElementReady.transform.SetParent(m_PanelConstructionSlots[0].transform, false);
			m_FirstProductionSlotTutorialElementReady.EventTrigger = m_PanelConstructionSlots[0].ReadyEventTrigger;
		}
	}

	/// <summary>
	/// Keeps blueprints whose recipe output category overlaps aCategory and counts copies per
	/// blueprint id, so three copies of one blueprint become one card with Amount 3. Each card's
	/// item is fetched from inventory by that id.
	/// </summary>
	private void FillUpScrollList(EItemCategory aCategory, List<BaseItem> aBlueprintList)
	{
		m_Carousel.Clear();

		Dictionary<string, int> blueprintAmountDictionary = new Dictionary<string, int>();

		for (int i = 0; i < aBlueprintList.Count; i++)
		{
			DBlueprint blueprintData = aBlueprintList[i].GetData<DBlueprint>();
			if ((blueprintData.GetRecipe().Out.GetItem().Category & aCategory) == 0)
			{
				continue;
			}

			if (blueprintAmountDictionary.ContainsKey(blueprintData.Id))
			{
				blueprintAmountDictionary[blueprintData.Id]++;
			}
			else
			{
				blueprintAmountDictionary[blueprintData.Id] = 1;
			}
		}

		foreach (KeyValuePair<string, int> pair in blueprintAmountDictionary)
		{
			PanelItemData data = new PanelItemData();
			data.Item = Manager.Inventory.TryGetItem(pair.Key);
			data.State = PanelItemContent.EState.Normal;
			data.CardType = !data.Item.GetData<DBlueprint>().IsPermanent ? PanelItemContent.ECardType.Temporary : PanelItemContent.ECardType.Permanent;
			data.Amount = pair.Value;
			// Cards built while tab 0 is selected are marked consumable and all others as cards,
			// so m_SelectedTabIndex must already point at the new tab.
			data.ItemType = m_SelectedTabIndex == 0 ? PanelItemContent.EItemType.Consumable : PanelItemContent.EItemType.Cards;
			data.New = PanelItemContent.ENew.NotNew;

			data.DisplayFactoryButton = false;
			m_Carousel.AddData(data);
		}
	}

	/// <summary>
	/// Sets the animator's empty-list flag and clears the panels when there are no cards. Otherwise
	/// it shows the inventory count of the centered recipe's output, followed by the recipe's
	/// inputs.
	/// </summary>
	private void UpdateDisplay()
	{
		m_Animator.SetBool("IsListEmpty", m_Carousel.DataList.Count == 0);
		if (m_Carousel.DataList.Count == 0)
		{
			ClearPanel();
			return;
		}

		PanelItemContent item = m_Carousel.GetCenterElement();
		if (item == null || item.Data == null || item.Item == null)
		{
			return;
		}

		TRecipe recipe = ((Blueprint)item.Item).GetData<DBlueprint>().GetRecipe();
		m_TxtInventoryAmount.text = Manager.Inventory.GetItemQuantityById(recipe.Out.TemplateId.Id).ToString();

		int count = 0;

		// Soft-currency inputs are skipped without using a panel: i-- keeps the same panel for the
		// next input. With inputs [soft currency, wood x3, stone x2], panel 0 shows wood, panel 1
		// shows stone, and panels 2 to 5 are set Empty. Non-currency inputs beyond the sixth are
		// not shown.
		for (int i = 0; i < m_PanelResourceContentList.Length; i++)
		{
			if (count >= recipe.In.Count)
			{
				m_PanelResourceContentList[i].Setup(PanelResourceContent.EState.Empty);
			}
			else
			{
				if (TemplateConfig.GetItem(recipe.In[count].TemplateId.Id).Category != EItemCategory.SoftCurrency)
				{
					TemplateItemLot itemLot = recipe.In[count];
					m_PanelResourceContentList[i].Setup(TemplateConfig.GetItem(itemLot.TemplateId.Id), (int)itemLot.Quantity);
				}
				else
				{
					i--;
				}
				count++;
			}
		}

		// The craft button still receives the full input list, currency included.
		m_BtnCraft.Setup("Factory", "Crafting item in factory", recipe.In, OnCraftButtonClick, IsInteractable);
	}

	/// <summary>
	/// Records the centered card index on the selected tab and, for a tab with a sub panel, on its
	/// selected sub-category. The sub-category is a struct copy, so it is written back through the
	/// property, which also reapplies its icon.
	/// </summary>
	private void SetCarouselIndex()
	{
		if (m_TabDatas[m_SelectedTabIndex].SubCategoryPanel != null)
		{
			ToggleCategory selectedCategory = m_TabDatas[m_SelectedTabIndex].SelectedCategory;
			selectedCategory.SelectedIndex = m_Carousel.GetCenterElementIndex();
			m_TabDatas[m_SelectedTabIndex].SelectedCategory = selectedCategory;
		}

		m_TabDatas[m_SelectedTabIndex].SelectedIndex = m_Carousel.GetCenterElementIndex();
	}

	private void ClearPanel()
	{
		m_TxtInventoryAmount.text = string.Empty;

		if(m_PanelResourceContentList != null)
		{
			for (int i = 0; i < m_PanelResourceContentList.Length; i++)
			{
				m_PanelResourceContentList[i].Setup(PanelResourceContent.EState.Empty);
			}
		}

		// With no cards, the craft button is set up with no cost and no click handler.
		m_BtnCraft.Setup("Factory", "Crafting item in factory", 0, new TCharacteristic(), null, IsInteractable);
	}

	/// <summary>
	/// Rebuilds the carousel from every blueprint in inventory, sorts it by descending rarity and
	/// focuses the first card.
	/// </summary>
	private void ChangeCarouselCategory(EItemCategory aEItemCategory)
	{
		List<BaseItem> allBp = Manager.Inventory.TryGetItems(EItemCategory.Blueprint);
		FillUpScrollList(aEItemCategory, allBp);

		m_CarouselSorter.Sort(ESortType.RarityDescendant, false);

		m_Carousel.FocusOnElement(0);
		m_Carousel.Refresh();
	}

	/// <summary>
	/// Runs on every focus change. When the centered card is valid and differs from the last one,
	/// the previous card's item loses its new flag and is redrawn. The centered blueprint's
	/// production is then reported as FACTORY_PANEL_SELECTED.
	/// </summary>
	private void OnCarouselFocusChange(CarouselElement aElement)
	{
		UpdateDisplay();
		if(m_Carousel.ElementList.Count > 0)
		{
			PanelItemContent element = m_Carousel.GetCenterElement();
			if (element != null && element.Data != null && element.Item != null)
			{
				if (m_LastPanelFocused != null && m_LastPanelFocused.Data != null && m_LastPanelFocused.Item != null && element != m_LastPanelFocused)
				{
					m_LastPanelFocused.Item.GetData().IsNew = false;
					m_LastPanelFocused.Refresh();
				}

				m_LastPanelFocused = element;
				Manager.CDCore.BroadcastReport(CDDispatchId.FACTORY_PANEL_SELECTED, element.Item.GetData<DBlueprint>().GetProduction());
			}
		}
	}

	/// <summary>
	/// Only factory production actions are placed, each on the first slot in the Empty state; if no
	/// slot is Empty, the action gets no slot.
	/// </summary>
	private void OnTimedActionAdd(BaseTimedAction aTimedAction)
	{
		if (!(aTimedAction is FactoryProductionAction))
		{
			return;
		}

		for (int i = 0; i < m_PanelConstructionSlots.Length; i++)
		{
			if (m_PanelConstructionSlots[i].CurrentState == EConstructionSlotState.Empty)
			{
				m_PanelConstructionSlots[i].SetProduction(aTimedAction as FactoryProductionAction);
				break;
			}
		}
	}

	/// <summary>
	/// Marks the upgraded slot Available and, unless it is the last slot, shows the next slot in
	/// the Upgrade state. With four slots, upgrading slot 1 reveals slot 2, while upgrading slot 3
	/// reveals nothing.
	/// </summary>
	private void OnFactoryUpgrade(int aIndex)
	{
		m_PanelConstructionSlots[aIndex].SetState(EConstructionSlotState.Available);

		if (aIndex < Manager.Profile.ConstructionSlotsData.Count - 1)
		{
			m_PanelConstructionSlots[aIndex + 1].gameObject.SetActive(true);
			m_PanelConstructionSlots[aIndex + 1].SetState(EConstructionSlotState.Upgrade);
		}

		m_BtnCraft.Button.interactable = m_BtnCraft.IsInteractable;
	}

	#endregion

	#region Cheats

	/// <summary>
	/// Finishes every running factory production action immediately.
	/// </summary>
	[CheatAttribute("Time", "Complete Factory productions")]
	public static void Cheat_CompleteFactoryProductions()
	{
		List<BaseTimedAction> list = Manager.TimedAction.FindAll((aX) => aX is FactoryProductionAction);
		foreach (var item in list)
		{
			item.ExecuteNow();
		}
	}
	#endregion
}
