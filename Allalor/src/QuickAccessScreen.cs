/*
 * Drives the main quick-access menu bar: menu toggles that broadcast screen changes, a three-way
 * navigation bar for the grid, district and alpha views, the factory and black-market buttons, and
 * a container of tags for live events and starter kits. OnCommand handles SCREEN_OPEN by hiding or
 * showing parts of the bar for each screen. For some screens it first pushes the current
 * visibility onto three stacks, which OnScreenClose pops to restore it. OnReport syncs toggles and
 * visibility after screens open or change. AutoNavigationEnabled is cleared while toggles are set
 * from code so their callbacks do not navigate, and navigation clicks lock the menu buttons until
 * a timer ends or a target screen reports opening.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class QuickAccessScreen : BaseScreen
{
	/// <summary>
	/// Grid, District and Alpha (0 to 2) are used directly as indices into
	/// m_AlphaNavigationToggles. None is -1, so no toggle matches it.
	/// </summary>
	public enum AlphaNavigationBarState
	{
		None = -1,
		Grid,
		District,
		Alpha
	}

	/// <summary>
	/// GetEventButtonConfig picks the first entry whose type matches the live event.
	/// </summary>
	[System.Serializable]
	public class LiveEventButtonConfig
	{
		public ELiveEventType LiveEventType;
		public BaseButtonEvent ButtonPrefab;
	}

	[SerializeField]
	private Animator m_Animator;

	[SerializeField]
	private Button m_FactoryButton;

	[SerializeField]
	private Button m_BlackMarketButton;

	[SerializeField]
	private AllalorToggleGroup m_ToggleGroup;

	[SerializeField]
	private List<BroadcastScreenChange> m_AllMenuButtons;

	[SerializeField]
	private Animator m_AlphaNavigationAnimator;

	[SerializeField]
	private List<AllalorToggle> m_AlphaNavigationToggles;

	[SerializeField]
	private RectTransform m_SpecialTagsContainers;

	[SerializeField]
	private GameObject m_StarterKitTagPrefab;

	[SerializeField]
	private List<LiveEventButtonConfig> m_LiveEventButtonConfigs;

	[SerializeField]
	private ButtonStarterKit m_ButtonStarterKitPrefab;

	private const string OPEN_ANIM = "IsOpen";

	/// <summary>
	/// Starting at None means the first navigation click to any view passes the "different state"
	/// check.
	/// </summary>
	private AlphaNavigationBarState m_AlphaNavigationBarState = AlphaNavigationBarState.None;

	/// <summary>
	/// When false, both toggle handlers ignore value changes; code that sets toggles clears it
	/// briefly and restores it.
	/// </summary>
	private bool m_AutoNavigationEnabled = true;

	/// <summary>
	/// The three restore stacks are pushed in OnScreenOpen and popped in OnScreenClose.
	/// DistrictScreen pushes onto only the first two, while the other listed screens push onto all
	/// three.
	/// </summary>
	private Stack<bool> m_PreviouslyOpened = new Stack<bool>();

	private Stack<bool> m_AlphaMenuPreviouslyOpened = new Stack<bool>();

	private Stack<bool> m_SpecialTagsPreviouslyOpened = new Stack<bool>();

	/// <summary>
	/// Non-null while a timed block is running; UnblockInputOnScreenOpened leaves buttons locked in
	/// that case and lets the coroutine re-enable them.
	/// </summary>
	private Coroutine m_BlockInputCoroutine;

	private BaseButtonEvent m_LiveEventTagInstance;

	private ButtonStarterKit m_ButtonStarterKitInstance;

	public bool AutoNavigationEnabled
	{
		get
		{
			return m_AutoNavigationEnabled;
		}
		set
		{
			m_AutoNavigationEnabled = value;
		}
	}

	public override void Setup(object aInfo)
	{
		base.Setup(aInfo);
		// Order: show the bar, clear every menu toggle, spawn tags for any event or kit already
		// active, then apply feature-unlock interactability.
		SetOpened(true);
		Reset();
		SetupSpecialTags();
		RefreshMenuButtons();
	}

	private void SetupSpecialTags()
	{
		// Covers a live event or starter kit that is already running at setup, in addition to the
		// start reports handled in OnReport.
		if (Manager.LiveEvent.EventAvailable)
		{
			OnLiveEventStart(Manager.LiveEvent.CurrentLiveEvent);
		}
		BaseTimedAction baseTimedAction = Manager.TimedAction.Find((BaseTimedAction aX) => aX is StarterKitAction);
		if (baseTimedAction != null)
		{
			OnStarterKitStart(baseTimedAction as StarterKitAction);
		}
	}

	private void OnEnable()
	{
		// Re-applies the animator's own IsOpen value. The navigation bar starts hidden, and tags
		// show only if the space map, alpha or grid screen is open.
		SetOpened(m_Animator.GetBool(OPEN_ANIM));
		DisplayAlphaNavigationBar(false);
		bool showSpecialTags = Manager.Screen.IsScreenOpen(EScreen.SpaceMapScreen) || Manager.Screen.IsScreenOpen(EScreen.AlphaView) || Manager.Screen.IsScreenOpen(EScreen.GridScreen);
		DisplaySpecialTags(showSpecialTags);
	}

	private void Reset()
	{
		// Switch-off is allowed briefly so every toggle can be turned off; with it disallowed the
		// group would keep one on.
		m_ToggleGroup.AllowSwitchOff = true;
		for (int i = 0; i < m_AllMenuButtons.Count; i++)
		{
			m_AllMenuButtons[i].Button.isOn = false;
		}
		m_ToggleGroup.AllowSwitchOff = false;
	}

	public void BtnToggle_OnValueChange(AllalorToggle aToggle)
	{
		// Reacts only to a toggle turning on, and only while auto navigation is on, so silent
		// toggling from code does not re-broadcast.
		if (!aToggle.isOn || !AutoNavigationEnabled)
		{
			return;
		}
		// Buttons stay locked until UnblockInputOnScreenOpened sees one of its listed screens
		// report as opened.
		SetMenuButtonsInteractible(false);
		BroadcastScreenChange component = aToggle.GetComponent<BroadcastScreenChange>();
		component.Broadcast();
		switch (component.ScreenType)
		{
		case EScreen.GridScreen:
			SetAlphaNavigationBarState(AlphaNavigationBarState.Grid);
			break;
		case EScreen.DistrictScreen:
			SetAlphaNavigationBarState(AlphaNavigationBarState.District);
			break;
		case EScreen.AlphaView:
			SetAlphaNavigationBarState(AlphaNavigationBarState.Alpha);
			break;
		}
	}

	private void TempBlockInput(int aState = -1, float aTimer = 0.5f, bool aReduceTimer = false)
	{
		if (!base.isActiveAndEnabled)
		{
			return;
		}
		float num = 0f;
		// With aReduceTimer, aTimer is used as given; otherwise it is clamped to at least 0. For
		// example, aTimer -1 gives 0 and 1.25 gives 1.25.
		num = ((!aReduceTimer) ? ((!(aTimer > num)) ? num : aTimer) : aTimer);
		// A negative aState, the default, leaves the navigation state unchanged.
		if (aState >= 0)
		{
			m_AlphaNavigationBarState = (AlphaNavigationBarState)aState;
		}
		// Restarting the block replaces any running one, so only the latest timer re-enables the
		// buttons.
		if (m_BlockInputCoroutine != null)
		{
			StopCoroutine(m_BlockInputCoroutine);
		}
		m_BlockInputCoroutine = StartCoroutine(TempDeactivateNavigationButtons(num));
	}

	private IEnumerator TempDeactivateNavigationButtons(float aTimeBlocked)
	{
		SetMenuButtonsInteractible(false);
		yield return new WaitForSeconds(aTimeBlocked);
		SetMenuButtonsInteractible(true);
		// Clearing the handle lets UnblockInputOnScreenOpened re-enable buttons directly again.
		m_BlockInputCoroutine = null;
	}

	public void OnBtnAlphaNavigationClick(int aState)
	{
		// Navigates only when the clicked toggle is interactable and now on, auto navigation is
		// on, and the view differs from the current state, so re-clicking the active view does
		// nothing.
		if (m_AlphaNavigationToggles[aState].interactable && AutoNavigationEnabled && m_AlphaNavigationToggles[aState].isOn && (int)m_AlphaNavigationBarState != aState)
		{
			// Alpha view: close the grid, then swap the district screen for the alpha view if it
			// is open, or else open the alpha view directly.
			if (aState == 2)
			{
				if (Manager.Screen.IsScreenOpen(EScreen.GridScreen))
				{
					Manager.CDCore.BroadcastCommand(CDDispatchId.SCREEN_CLOSE, EScreen.GridScreen);
				}
				if (Manager.Screen.IsScreenOpen(EScreen.DistrictScreen))
				{
					Manager.CDCore.BroadcastCommand(CDDispatchId.SCREEN_CHANGE_SPECIFIC, EScreen.DistrictScreen, EScreen.AlphaView);
				}
				else
				{
					Manager.CDCore.BroadcastCommand(CDDispatchId.SCREEN_OPEN, EScreen.AlphaView);
				}
				SetAlphaNavigationBarState(AlphaNavigationBarState.Alpha);
				// Locks the menu buttons for 1.25 s while the screens change.
				TempBlockInput(-1, 1.25f);
			}
			else if (aState == 1)
			{
				// District view: close the alpha view, open the district screen, and open the grid
				// too if it is not already open.
				if (Manager.Screen.IsScreenOpen(EScreen.AlphaView))
				{
					Manager.CDCore.BroadcastCommand(CDDispatchId.SCREEN_CLOSE, EScreen.AlphaView);
				}
				Manager.CDCore.BroadcastCommand(CDDispatchId.SCREEN_OPEN, EScreen.DistrictScreen);
				if (!Manager.Screen.IsScreenOpen(EScreen.GridScreen))
				{
					Manager.CDCore.BroadcastCommand(CDDispatchId.SCREEN_OPEN, EScreen.GridScreen);
				}
				SetAlphaNavigationBarState(AlphaNavigationBarState.District);
				TempBlockInput(-1, 1.25f);
			}
			else if (aState == 0)
			{
				// Grid view: close the district and alpha screens if open, then open the grid if
				// it is not open.
				if (Manager.Screen.IsScreenOpen(EScreen.DistrictScreen))
				{
					Manager.CDCore.BroadcastCommand(CDDispatchId.SCREEN_CLOSE, EScreen.DistrictScreen);
				}
				if (Manager.Screen.IsScreenOpen(EScreen.AlphaView))
				{
					Manager.CDCore.BroadcastCommand(CDDispatchId.SCREEN_CLOSE, EScreen.AlphaView);
				}
				if (!Manager.Screen.IsScreenOpen(EScreen.GridScreen))
				{
					Manager.CDCore.BroadcastCommand(CDDispatchId.SCREEN_OPEN, EScreen.GridScreen);
				}
				SetAlphaNavigationBarState(AlphaNavigationBarState.Grid);
				TempBlockInput(-1, 1.25f);
			}
		}
	}

	private void OnDestroy()
	{
		if (m_BlockInputCoroutine != null)
		{
			StopCoroutine(m_BlockInputCoroutine);
			m_BlockInputCoroutine = null;
		}
	}

	private void RefreshQuickAccessMenu(EScreen aEScreen)
	{
		// While a tutorial plays, the nav bar and tags are hidden and the toggle sync is skipped.
		if (Manager.Tutorial.IsTutorialPlaying)
		{
			DisplayAlphaNavigationBar(false);
			DisplaySpecialTags(false);
			return;
		}
		for (int i = 0; i < m_AllMenuButtons.Count; i++)
		{
			if (m_AllMenuButtons[i].ScreenType == aEScreen)
			{
				SilentToggleOn(m_AllMenuButtons[i].Button);
			}
			// Both the alpha view and the grid screen also mark the grid menu toggle as on.
			if (aEScreen == EScreen.AlphaView || aEScreen == EScreen.GridScreen)
			{
				if (m_AllMenuButtons[i].ScreenType == EScreen.GridScreen && !m_AllMenuButtons[i].Button.isOn)
				{
					SilentToggleOn(m_AllMenuButtons[i].Button);
				}
			}
		}
	}

	private void DisplayAlphaNavigationBar(bool aDisplay = true)
	{
		// Skips an uninitialized animator and writes IsOpen only when the value actually changes.
		if (m_AlphaNavigationAnimator.isInitialized && m_AlphaNavigationAnimator.GetBool(OPEN_ANIM) != aDisplay)
		{
			m_AlphaNavigationAnimator.SetBool(OPEN_ANIM, aDisplay);
		}
	}

	public void SetAlphaNavigationBarState(AlphaNavigationBarState aState)
	{
		// Saved and restored so that setting the toggles here does not trigger navigation in
		// OnBtnAlphaNavigationClick.
		bool autoNavigationEnabled = AutoNavigationEnabled;
		AutoNavigationEnabled = false;
		m_AlphaNavigationBarState = aState;
		for (int i = 0; i < m_AlphaNavigationToggles.Count; i++)
		{
			// Exactly the toggle at index (int)aState turns on; None turns them all off.
			m_AlphaNavigationToggles[i].isOn = i == (int)aState;
		}
		AutoNavigationEnabled = autoNavigationEnabled;
	}

	public void SetOpened(bool aOpened)
	{
		m_Animator.SetBool(OPEN_ANIM, aOpened);
	}

	private void SilentToggleOn(AllalorToggle aToggle)
	{
		bool autoNavigationEnabled = AutoNavigationEnabled;
		AutoNavigationEnabled = false;
		aToggle.isOn = true;
		AutoNavigationEnabled = autoNavigationEnabled;
	}

	public void BtnFactory_OnClick()
	{
		// A 0.2 s global cooldown plus the already-open check keeps rapid taps from sending
		// duplicate open commands.
		if (!GlobalCooldown.IsOnCooldown(0.2f) && !Manager.Screen.IsScreenOpen(EScreen.FactoryScreen))
		{
			Manager.CDCore.BroadcastCommand(CDDispatchId.SCREEN_OPEN, EScreen.FactoryScreen);
		}
	}

	public void BtnBlackMarket_OnClick()
	{
		if (!GlobalCooldown.IsOnCooldown(0.2f) && !Manager.Screen.IsScreenOpen(EScreen.BlackMarketScreen))
		{
			Manager.CDCore.BroadcastCommand(CDDispatchId.SCREEN_OPEN, EScreen.BlackMarketScreen);
		}
	}

	private void DisplaySpecialTags(bool aActive)
	{
		m_SpecialTagsContainers.gameObject.SetActive(aActive);
	}

	public override void OnCommand(CDDispatch aCDDispatch)
	{
		switch (aCDDispatch.m_DispatchID)
		{
		case CDDispatchId.QUICK_ACCESS_MENU_CUSTOM_DISPLAY:
			RefreshMenuButtons();
			break;
		case CDDispatchId.SCREEN_OPEN:
		{
			// Command params carry the EScreen value itself, while the reports in OnReport carry
			// the BaseScreen instance.
			EScreen screenType = (EScreen)aCDDispatch.m_Params[0];
			OnScreenOpen(screenType);
			break;
		}
		default:
			base.OnCommand(aCDDispatch);
			break;
		}
	}

	public override void OnReport(CDDispatch aCDDispatch)
	{
		switch (aCDDispatch.m_DispatchID)
		{
		case CDDispatchId.SCREEN_OPEN:
		{
			EScreen screenType = ((BaseScreen)aCDDispatch.m_Params[0]).ScreenType;
			UnblockInputOnScreenOpened(screenType);
			// Only screens on GameScreen layer or lower, excluding None, change the bar's
			// visibility; screens on higher layers leave it as is.
			if (ScreenManager.GetScreenData(screenType).Layer <= ELayer.GameScreen && ScreenManager.GetScreenData(screenType).Layer != ELayer.None)
			{
				DisplayAlphaNavigationBar(screenType == EScreen.AlphaView || screenType == EScreen.DistrictScreen || screenType == EScreen.GridScreen);
				// Tags stay visible on the space map as well as the three navigation views; the
				// navigation bar shows only on those three.
				DisplaySpecialTags(screenType == EScreen.AlphaView || screenType == EScreen.DistrictScreen || screenType == EScreen.GridScreen || screenType == EScreen.SpaceMapScreen);
			}
			RefreshQuickAccessMenu(screenType);
			break;
		}
		case CDDispatchId.SCREEN_CHANGE_CURRENT:
		{
			EScreen screenType2 = ((BaseScreen)aCDDispatch.m_Params[0]).ScreenType;
			if (ScreenManager.GetScreenData(screenType2).Layer <= ELayer.GameScreen && ScreenManager.GetScreenData(screenType2).Layer != ELayer.None)
			{
				DisplayAlphaNavigationBar(screenType2 == EScreen.AlphaView || screenType2 == EScreen.DistrictScreen || screenType2 == EScreen.GridScreen);
				DisplaySpecialTags(screenType2 == EScreen.AlphaView || screenType2 == EScreen.DistrictScreen || screenType2 == EScreen.GridScreen || screenType2 == EScreen.SpaceMapScreen);
			}
			RefreshQuickAccessMenu(screenType2);
			break;
		}
		case CDDispatchId.SCREEN_CLOSE:
			OnScreenClose(((BaseScreen)aCDDispatch.m_Params[0]).ScreenType);
			break;
		case CDDispatchId.GAME_FEATURE_UNLOCKED:
			RefreshMenuButtons();
			break;
		case CDDispatchId.LIVE_EVENT_START:
			OnLiveEventStart((BaseLiveEvent)aCDDispatch.m_Params[0]);
			break;
		case CDDispatchId.LIVE_EVENT_END:
			OnLiveEventEnd();
			break;
		case CDDispatchId.STARTER_KIT_START:
			OnStarterKitStart((StarterKitAction)aCDDispatch.m_Params[0]);
			break;
		case CDDispatchId.STARTER_KIT_END:
			OnStarterKitEnd();
			break;
		default:
			base.OnCommand(aCDDispatch);
			break;
		}
	}

	private void OnLiveEventStart(BaseLiveEvent aLiveEvent)
	{
		// Only one live-event tag exists at a time; another start while one is present is ignored.
		if (!(m_LiveEventTagInstance != null))
		{
			LiveEventButtonConfig eventButtonConfig = GetEventButtonConfig(aLiveEvent);
			if (eventButtonConfig != null)
			{
				// If no config matches the event type, no tag is created.
				m_LiveEventTagInstance = Object.Instantiate(eventButtonConfig.ButtonPrefab);
				// Passing false keeps the prefab's local layout values instead of its world
				// position.
				m_LiveEventTagInstance.transform.SetParent(m_SpecialTagsContainers.transform, false);
				m_LiveEventTagInstance.LiveEventData = aLiveEvent;
			}
		}
	}

	private LiveEventButtonConfig GetEventButtonConfig(BaseLiveEvent aLiveEvent)
	{
		for (int i = 0; i < m_LiveEventButtonConfigs.Count; i++)
		{
			LiveEventButtonConfig liveEventButtonConfig = m_LiveEventButtonConfigs[i];
			if (liveEventButtonConfig.LiveEventType == aLiveEvent.Type)
			{
				return liveEventButtonConfig;
			}
		}
		return null;
	}

	private void OnLiveEventEnd()
	{
		if (m_LiveEventTagInstance != null)
		{
			// The field is not cleared, but Unity's == treats a destroyed object as null, so a
			// later start creates a new tag.
			Object.Destroy(m_LiveEventTagInstance.gameObject);
		}
	}

	private void OnStarterKitStart(StarterKitAction aAction)
	{
		if (!(m_ButtonStarterKitInstance != null))
		{
			m_ButtonStarterKitInstance = Object.Instantiate(m_ButtonStarterKitPrefab);
			m_ButtonStarterKitInstance.transform.SetParent(m_SpecialTagsContainers.transform, false);
			m_ButtonStarterKitInstance.Setup(aAction);
		}
	}

	private void OnStarterKitEnd()
	{
		if (m_ButtonStarterKitInstance != null)
		{
			Object.Destroy(m_ButtonStarterKitInstance.gameObject);
		}
	}

	private void RefreshMenuButtons(bool aNavigationEnabled = true)
	{
		FeaturesUnlockManager featuresUnlock = Manager.FeaturesUnlock;
		if (aNavigationEnabled)
		{
			// GetMenuButtonByScreenType returns null when no button matches, so each of these five
			// screen types needs a menu button.
			GetMenuButtonByScreenType(EScreen.SpaceMapScreen).Button.interactable = featuresUnlock.IsFeatureUnlocked(EGameFeature.SpaceMap);
			GetMenuButtonByScreenType(EScreen.GridScreen).Button.interactable = featuresUnlock.IsFeatureUnlocked(EGameFeature.Grid);
			GetMenuButtonByScreenType(EScreen.ObjectiveScreen).Button.interactable = featuresUnlock.IsFeatureUnlocked(EGameFeature.CommandCenter);
			GetMenuButtonByScreenType(EScreen.AgencyScreen).Button.interactable = featuresUnlock.IsFeatureUnlocked(EGameFeature.Agency);
			GetMenuButtonByScreenType(EScreen.HangarScreen).Button.interactable = featuresUnlock.IsFeatureUnlocked(EGameFeature.Hangar);
			m_FactoryButton.interactable = featuresUnlock.IsFeatureUnlocked(EGameFeature.Factory);
			m_BlackMarketButton.interactable = featuresUnlock.IsFeatureUnlocked(EGameFeature.Shop);
			return;
		}
		for (int i = 0; i < m_AllMenuButtons.Count; i++)
		{
			m_AllMenuButtons[i].Button.interactable = false;
		}
		m_FactoryButton.interactable = false;
		m_BlackMarketButton.interactable = false;
	}

	private BroadcastScreenChange GetMenuButtonByScreenType(EScreen aScreenType)
	{
		for (int i = 0; i < m_AllMenuButtons.Count; i++)
		{
			if (m_AllMenuButtons[i].ScreenType == aScreenType)
			{
				return m_AllMenuButtons[i];
			}
		}
		return null;
	}

	private void SetMenuButtonsInteractible(bool interactable)
	{
		// The interactable state is broadcast to other main-menu buttons as well as applied
		// locally.
		Manager.CDCore.BroadcastCommand(CDDispatchId.CHANGE_MAIN_MENU_BUTTON_INTERACTABLE, interactable);
		RefreshMenuButtons(interactable);
	}

	private void UnblockInputOnScreenOpened(EScreen aEScreen)
	{
		// Only these screens unlock the buttons when they report as opened, and only if no timed
		// block is running.
		switch (aEScreen)
		{
		case EScreen.FactoryScreen:
		case EScreen.AgencyScreen:
		case EScreen.HangarScreen:
		case EScreen.SpaceMapScreen:
		case EScreen.BlackMarketScreen:
		case EScreen.ObjectiveScreen:
		case EScreen.SettingsScreen:
		case EScreen.HabitatRaceScreen:
		case EScreen.GridScreen:
		case EScreen.AlphaView:
			if (m_BlockInputCoroutine == null)
			{
				SetMenuButtonsInteractible(true);
			}
			break;
		}
	}

	private void OnScreenOpen(EScreen aEScreen)
	{
		switch (aEScreen)
		{
		// Editing screens hide the whole bar without saving state, so closing them restores
		// nothing.
		case EScreen.SelectAgentHire:
		case EScreen.AgentSkills:
		case EScreen.ShuttleInspector:
		case EScreen.ShuttleBuilder:
		case EScreen.AgentEquip:
		case EScreen.Shuttle3DScreen:
		case EScreen.ShuttleEquipScreen:
			SetOpened(false);
			DisplayAlphaNavigationBar(false);
			DisplaySpecialTags(false);
			break;
		case EScreen.DistrictScreen:
			// The district screen saves the bar and nav state but not the tags, and hides only the
			// bar.
			m_PreviouslyOpened.Push(m_Animator.GetBool(OPEN_ANIM));
			m_AlphaMenuPreviouslyOpened.Push(m_AlphaNavigationAnimator.GetBool(OPEN_ANIM));
			SetOpened(false);
			break;
		case EScreen.LootBoxScreen:
		case EScreen.BuyMissingResourcePopup:
		case EScreen.FactoryScreen:
		case EScreen.BlackMarketScreen:
		case EScreen.HabitatRaceScreen:
		case EScreen.AssignCrew:
		case EScreen.RaceLoreScreen:
		case EScreen.PopupTransactionConfirmation:
		case EScreen.BackgroundScreen:
			// These screens save all three visibilities before hiding everything.
			m_PreviouslyOpened.Push(m_Animator.GetBool(OPEN_ANIM));
			m_AlphaMenuPreviouslyOpened.Push(m_AlphaNavigationAnimator.GetBool(OPEN_ANIM));
			m_SpecialTagsPreviouslyOpened.Push(m_SpecialTagsContainers.gameObject.activeSelf);
			SetOpened(false);
			DisplayAlphaNavigationBar(false);
			DisplaySpecialTags(false);
			break;
		case EScreen.GridScreen:
		case EScreen.AlphaView:
		case EScreen.BuyPopup:
			// Grid, alpha and buy popup reopen the bar only when neither the district nor the
			// habitat race screen is open.
			if (!Manager.Screen.IsScreenOpen(EScreen.DistrictScreen) && !Manager.Screen.IsScreenOpen(EScreen.HabitatRaceScreen))
			{
				SetOpened(true);
			}
			break;
		case EScreen.AgencyScreen:
			SetOpened(true);
			DisplayAlphaNavigationBar(false);
			DisplaySpecialTags(false);
			break;
		case EScreen.HangarScreen:
		case EScreen.ObjectiveScreen:
			SetOpened(true);
			DisplayAlphaNavigationBar(false);
			DisplaySpecialTags(false);
			break;
		case EScreen.SpaceMapScreen:
			SetOpened(true);
			DisplayAlphaNavigationBar(false);
			DisplaySpecialTags(true);
			break;
		}
		// Every opened screen then syncs the menu toggles, including screens not listed above.
		RefreshQuickAccessMenu(aEScreen);
	}

	private void OnScreenClose(EScreen aEScreen)
	{
		switch (aEScreen)
		{
		case EScreen.LootBoxScreen:
		case EScreen.BuyMissingResourcePopup:
		case EScreen.FactoryScreen:
		case EScreen.HabitatRaceScreen:
		case EScreen.DistrictScreen:
		case EScreen.BlackMarketScreen:
		case EScreen.AssignCrew:
		case EScreen.RaceLoreScreen:
		case EScreen.PopupTransactionConfirmation:
		case EScreen.BackgroundScreen:
			// Each stack is popped only if non-empty, so values come back in reverse push order as
			// nested screens close.
			if (m_PreviouslyOpened.Count > 0)
			{
				SetOpened(m_PreviouslyOpened.Pop());
			}
			if (m_AlphaMenuPreviouslyOpened.Count > 0)
			{
				DisplayAlphaNavigationBar(m_AlphaMenuPreviouslyOpened.Pop());
			}
			if (m_SpecialTagsPreviouslyOpened.Count > 0)
			{
				DisplaySpecialTags(m_SpecialTagsPreviouslyOpened.Pop());
			}
			break;
		}
		// After any close, the nav bar is hidden if the grid menu toggle is off.
		for (int i = 0; i < m_AllMenuButtons.Count; i++)
		{
			if (m_AllMenuButtons[i].ScreenType == EScreen.GridScreen)
			{
				if (!m_AllMenuButtons[i].Button.isOn)
				{
					DisplayAlphaNavigationBar(false);
				}
				break;
			}
		}
	}
}
