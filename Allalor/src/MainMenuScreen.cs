/*
 * Hosts the main menu. Setup builds one MainMenuButton per config entry, with optional separators,
 * and hides the toggle button m_Button until the MainMenu feature is unlocked. The submenu opens
 * and closes through the animator's "isVisible" bool and registers a back-button handler only
 * while open; any menu button click closes it. Screen open and close dispatches show or hide
 * m_Button by screen group. For the factory, black market, habitat race and crew screens, the
 * button's visibility is recorded once on first open and restored only when those stacked screens
 * have closed.
 */
using Allalor.Igloo.ExtensionMethods;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MainMenuScreen : BaseScreen
{
	[SerializeField]
	private Animator m_SubMenuPanelAnimator;
	[SerializeField]
	private MainMenuButton m_MainMenuButonPrefab;
	[SerializeField]
	private GameObject m_MainMenuSeparatorPrefab;
	[SerializeField]
	private Transform m_MenuMainButtonContainer;
	/// <summary>
	/// This is the toggle that opens the submenu; it is hidden or shown as other screens open and
	/// close.
	/// </summary>
	[SerializeField]
	private GameObject m_Button;
	private const string OPEN_ANIM_ANIMATOR = "isVisible";

	private List<MainMenuButton> m_AllButtons = new List<MainMenuButton>();
	/// <summary>
	/// Null when nothing is recorded; set by the first stacked screen to open and cleared when the
	/// saved visibility is restored.
	/// </summary>
	private bool? m_IsVisibleOnOpen;

    public override void Setup(object aInfo)
    {
		base.Setup(aInfo);

		SetupMainMenu(TemplateConfig.GlobalConfig().MainMenuConfig);

		if (!Manager.FeaturesUnlock.IsFeatureUnlocked(EGameFeature.MainMenu))
		{
			m_Button.SetActive(false);
		}
	}

	public void SetupMainMenu(List<MainMenuConfig> aConfig)
    {
		m_AllButtons.Clear();
		for (int i = 0; i < aConfig.Count; i++)
		{
			// The separator is placed before its button, in config order.
			if(aConfig[i].IsSeparatorBefore)
            {
				Instantiate(m_MainMenuSeparatorPrefab, m_MenuMainButtonContainer, false);
            }

			var button = Instantiate(m_MainMenuButonPrefab, m_MenuMainButtonContainer, false);
			// Each button's click also closes the submenu through OnButtonClicked.
			button.Setup(aConfig[i], OnButtonClicked);
			m_AllButtons.Add(button);
		}		
	}

	public void BtnToggle_OnValueChange(AllalorToggle aToggle)
	{
        if (aToggle.isOn)
        {
			aToggle.GetComponent<BroadcastScreenChange>().Broadcast();
        }
	}

	public void BtnSubMenu_OnClick()
	{
		// Reads the animator's current bool so the same button toggles the menu open and closed.
		ShowMainMenu(!m_SubMenuPanelAnimator.GetBool(OPEN_ANIM_ANIMATOR));
	}

	void ShowMainMenu(bool aIsVisible, bool aPlaySound = true)
	{
		if (aPlaySound)
		{
			Manager.CDCore.BroadcastCommand(CDDispatchId.PLAYSOUND, aIsVisible ? SoundStringHolder.SCREEN_POPUP_INTRO : SoundStringHolder.SCREEN_POPUP_OUTRO);
		}

		m_SubMenuPanelAnimator.SetBool(OPEN_ANIM_ANIMATOR, aIsVisible);

		ManageSubMenuBackButtonScript(aIsVisible);
	}

	void ManageSubMenuBackButtonScript(bool aIsVisible)
	{
		if (aIsVisible)
		{
			// The handler exists only while the menu is open; a back press then arrives as
			// EXECUTE_BACK_BUTTON_CODE and toggles the menu through ManageSubMenuBackButtonAction.
			Manager.BackButtonManager.AddSubMenuBackButton(gameObject, EBackButtonHandle.MainMenuScreen, BackButtonHandle.EBackButtonPriority.Medium);
		}
		else
		{
			Manager.BackButtonManager.RemoveSubMenuBackButton(EBackButtonHandle.MainMenuScreen, BackButtonHandle.EBackButtonPriority.Medium);
		}
	}

	void ManageSubMenuBackButtonAction(EBackButtonHandle aBackButtonId)
	{
		if (EBackButtonHandle.MainMenuScreen == aBackButtonId)
		{
			BtnSubMenu_OnClick();
		}
	}

	private void OnButtonClicked()
    {
		ShowMainMenu(false);
    }

	public override void OnCommand(CDDispatch aCDDispatch)
	{
		// Only ids not handled here reach the base class, so screen-open and back-button commands
		// stop here.
		switch (aCDDispatch.m_DispatchID)
		{
            case CDDispatchId.CHANGE_MAIN_MENU_BUTTON_INTERACTABLE:
                bool isInteractable = (bool)aCDDispatch.m_Params[0];
                m_Button.GetComponent<Button>().interactable = isInteractable;
                break;

            case CDDispatchId.CHANGE_MAIN_MENU_BUTTON_ACTIVE :
				bool isActive = (bool)aCDDispatch.m_Params[0];
				m_Button.SetActive(isActive);
				break;

            case CDDispatchId.EXECUTE_BACK_BUTTON_CODE:
				ManageSubMenuBackButtonAction((EBackButtonHandle)aCDDispatch.m_Params[0]);
				break;				

			case CDDispatchId.SCREEN_OPEN:
				OnScreenOpen((EScreen)aCDDispatch.m_Params[0]);
				break;

			default:
				base.OnCommand(aCDDispatch);
				break;
		}
	}

    public override void OnReport(CDDispatch aCDDispatch)
    {
        switch (aCDDispatch.m_DispatchID)
        {
			case CDDispatchId.GAME_FEATURE_UNLOCKED:
				EGameFeature feature = (EGameFeature)aCDDispatch.m_Params[0];
				if (feature == EGameFeature.MainMenu)
				{
					m_Button.SetActive(true);
				}
				break;

			case CDDispatchId.SCREEN_CLOSE:
				// In this report the parameter is the closing BaseScreen, not an EScreen value as
				// in the open command.
				OnScreenClosed((aCDDispatch.m_Params[0] as BaseScreen).ScreenType);
				break;

			case CDDispatchId.APPLICATION_ON_PAUSE:
				// False means the app resumed; if the save says the player signed in and the
				// connection is down, a reconnect is requested.
				if (!(bool)aCDDispatch.m_Params[0])
				{
					if (Manager.Save.GameCenterSigned)
					{
						if (!Manager.Achievement.IsConnected)
						{
							Manager.CDCore.BroadcastCommand(CDDispatchId.ACHIEVEMENT_CONNECT);
						}
					}
				}
				break;

			default:
				base.OnReport(aCDDispatch);
				break;
		}
    }

    void OnScreenOpen(EScreen aEScreen)
	{
		Debug.Log("OnScreenOpen: " + aEScreen);

		// Until the feature is unlocked, screen changes never show or hide the button.
		if (!Manager.FeaturesUnlock.IsFeatureUnlocked(EGameFeature.MainMenu))
		{
			return;
		}

		switch(aEScreen)
        {
			case EScreen.LootBoxScreen:
			case EScreen.SelectAgentHire:
			case EScreen.AgentSkills:
			case EScreen.RaceLoreScreen:
			case EScreen.ShuttleInspector:
			case EScreen.ShuttleBuilder:
			case EScreen.AgentEquip:
			case EScreen.Shuttle3DScreen:
			case EScreen.ShuttleEquipScreen:
				m_Button.SetActive(false);
				break;

			case EScreen.AgencyScreen:
			case EScreen.HangarScreen:
			case EScreen.SpaceMapScreen:
			case EScreen.ObjectiveScreen:
			case EScreen.DistrictScreen:
			case EScreen.GridScreen:
            case EScreen.AlphaView:
                m_Button.SetActive(true);
				break;

			case EScreen.FactoryScreen:
			case EScreen.BlackMarketScreen:
			case EScreen.HabitatRaceScreen:
			case EScreen.AssignCrew:
				// Only the first stacked screen records. A black market opened while the factory
				// or habitat race screen is open does not record, so the button's hidden state
				// under those screens is not taken as the value to restore.
				if (!m_IsVisibleOnOpen.HasValue)
				{
					if (aEScreen != EScreen.BlackMarketScreen || (!Manager.Screen.IsScreenOpen(EScreen.FactoryScreen) && !Manager.Screen.IsScreenOpen(EScreen.HabitatRaceScreen)))
					{
						m_IsVisibleOnOpen = m_Button.activeInHierarchy;
					}
				}
				m_Button.SetActive(false);
				break;
		}
	}

	void OnScreenClosed(EScreen aEScreen)
    {
		Debug.Log("OnScreenClosed: " + aEScreen);

		if (!Manager.FeaturesUnlock.IsFeatureUnlocked(EGameFeature.MainMenu))
		{
			return;
		}

		switch (aEScreen)
        {
			case EScreen.LootBoxScreen:
				if (!Manager.Screen.IsScreenOpen(EScreen.BlackMarketScreen)) //with reload effect : FactoryScreen -> LootBoxScreen -> BlackMarketScreen, the BlackMarketScreen will close after the loot box screen but before FactoryScreen
				{
					m_Button.SetActive(true);
				}
				break;

			case EScreen.FactoryScreen:
			case EScreen.BlackMarketScreen:
			case EScreen.HabitatRaceScreen:
			case EScreen.AssignCrew:
				// Example: the factory opens with the button visible, which records true. A black
				// market closing while the factory is open leaves the button hidden. Closing the
				// factory then restores true and clears the record.
				if (m_IsVisibleOnOpen.HasValue && !Manager.Screen.IsScreenOpen(EScreen.FactoryScreen) && !Manager.Screen.IsScreenOpen(EScreen.HabitatRaceScreen))
				{
					// if BlackMarketScreen is closing after FactoryScreen or HabitatRaceScreen (see loot box comments above), dont show the button
					if (Manager.Screen.IsScreenOpen(EScreen.BlackMarketScreen) && (aEScreen == EScreen.FactoryScreen || aEScreen == EScreen.HabitatRaceScreen || aEScreen == EScreen.BlackMarketScreen))
                    {
						// The record is kept so a later close can still restore it.
						m_Button.SetActive(false);
					}
					else
					{
						m_Button.SetActive(m_IsVisibleOnOpen.Value);
						m_IsVisibleOnOpen = null;
					}
				}
                else
                {
					m_Button.SetActive(false);
				}
				break;
		}
	}
}
