/*
 * One entry of the main menu. Setup localizes the label, stores either a target screen or a URL
 * string, registers for dispatch reports and follows language changes. A click runs the URL branch
 * when a URL is set: the strings "achievement" and "login" select the achievements UI or a sign-in
 * toggle instead of a web page. Without a URL, a click opens the configured screen. Either way the
 * menu's callback runs afterward. Achievement connect and sign-out reports relabel the login
 * button and enable the achievement button only while connected.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class MainMenuButton : MonoBehaviour, ICDReportListener
{
	private const string ACHIEVEMENT_BUTTON = "achievement";
	private const string GAMECENTER_LOGIN_BUTTON = "login";
	private const string GAMECENTER_LOGIN_BUTTON_SIGNIN_LOC_ID = "UI_BTN_SignIn";
	private const string GAMECENTER_LOGIN_BUTTON_SIGNOUT_LOC_ID = "UI_BTN_SignOut";

	[SerializeField]
	private TextMeshProUGUI m_ButtonText;
	[SerializeField]
	private Button m_Button;
	[SerializeField]
	private Image m_Icon;

	private EScreen m_Screen;
	private System.Action m_OnButtonClicked;
	private string m_LocId;
	/// <summary>
	/// Empty means there is no URL; the value is also the marker compared with the two button
	/// constants above.
	/// </summary>
	private string m_UrlToOpen = string.Empty;
	private bool m_IsEnabled = true;

	public string UrlToOpen => m_UrlToOpen;

	public Button Button => m_Button;

	public void Setup(MainMenuConfig aConfig, System.Action aOnButtonClick)
	{
		m_Screen = aConfig.ScreenToOpen;
		m_OnButtonClicked = aOnButtonClick;
		m_LocId = aConfig.ButtonTextLocId;
		m_ButtonText.text = allalor.common.patterns.Singleton<allalor.localization.driver.LocalizationDriver>.Instance.GetString(ELocSections.general.ToString(), m_LocId);

		// The URL is stored only when the config marks the entry as a link; otherwise it stays
		// empty and a click falls through to the screen.
		if (aConfig.IsOpenUrl)
		{
			m_UrlToOpen = aConfig.UrlToOpen;
		}

		// OnDestroy undoes this registration.
		Manager.CDCore.Register(this);

		bool isIconDisplayed = false;

		// The icon is shown only when DisplayIcon is set and the Android icon name is not empty;
		// otherwise the image object is hidden.
		if (aConfig.DisplayIcon && !string.IsNullOrEmpty(aConfig.IconAndroid))
		{
			m_Icon.sprite = AssetDictionaryUtil.GetSprite(aConfig.IconAndroid);
			isIconDisplayed = true;
		}

		m_Icon.gameObject.SetActive(isIconDisplayed);

		allalor.common.patterns.Singleton<allalor.localization.driver.LocalizationDriver>.Instance.OnCultureChanged += OnCultureChange;
	}

	private void OnEnable()
    {
		// Reapplies the stored flag each time the object is enabled, so a state set by Enable
		// carries over after deactivation.
		m_Button.interactable = m_IsEnabled;
	}

	public void Enable(bool aEnable)
    {
		m_IsEnabled = aEnable;
		m_Button.interactable = m_IsEnabled;		
	}
	
	public void OnButtonClicked()
	{
		// A non-empty URL takes precedence over the target screen.
		if (!string.IsNullOrEmpty(m_UrlToOpen))
		{
			if (IsAchievementButton)
			{
				Social.ShowAchievementsUI();
			}
			else if (IsGameCenterLoginButton)
			{
				// The same button connects or signs out, depending on the current connection.
				if (!Manager.Achievement.IsConnected)
				{
					Manager.CDCore.BroadcastCommand(CDDispatchId.ACHIEVEMENT_CONNECT);
				}
				else
				{
					Manager.CDCore.BroadcastCommand(CDDispatchId.ACHIEVEMENT_SIGN_OUT);
				}
			}
			else
			{
				Application.OpenURL(m_UrlToOpen);
			}
		}
		else if (m_Screen != EScreen.None)
		{
			Manager.CDCore.BroadcastCommand(CDDispatchId.SCREEN_OPEN, m_Screen);
		}

		// The callback runs after every branch, including when neither a URL nor a screen is set.
		m_OnButtonClicked?.Invoke();
	}

	private void OnDestroy()
	{
		// The null check avoids dereferencing a missing localization singleton during teardown.
		if (allalor.common.patterns.Singleton<allalor.localization.driver.LocalizationDriver>.Instance != null)
		{
			allalor.common.patterns.Singleton<allalor.localization.driver.LocalizationDriver>.Instance.OnCultureChanged -= OnCultureChange;
		}

		Manager.CDCore.Unregister(this);
	}

	private void OnCultureChange(allalor.localization.driver.LanguageAndCulture aPreviousLanguage, allalor.localization.driver.LanguageAndCulture aNewLanguage)
	{
		m_ButtonText.text = allalor.common.patterns.Singleton<allalor.localization.driver.LocalizationDriver>.Instance.GetString(ELocSections.general.ToString(), m_LocId);
	}

	public bool IsAchievementButton => m_UrlToOpen == ACHIEVEMENT_BUTTON;

	public bool IsGameCenterLoginButton => m_UrlToOpen == GAMECENTER_LOGIN_BUTTON;

	public void OnReport(CDDispatch aCDDispatch)
    {
		switch(aCDDispatch.m_DispatchID)
        {
			case CDDispatchId.ACHIEVEMENT_CONNECT:
				bool isConnected = (bool)aCDDispatch.m_Params[0];
				if(IsGameCenterLoginButton)
                {
					// A connected state shows the sign-out label; otherwise the sign-in label.
					m_ButtonText.text = allalor.common.patterns.Singleton<allalor.localization.driver.LocalizationDriver>.Instance.GetString(ELocSections.general, isConnected ? GAMECENTER_LOGIN_BUTTON_SIGNOUT_LOC_ID : GAMECENTER_LOGIN_BUTTON_SIGNIN_LOC_ID);
                }
				else if(IsAchievementButton)
                {
					Enable(isConnected);
                }
				break;

			case CDDispatchId.ACHIEVEMENT_SIGN_OUT:
				if (IsGameCenterLoginButton)
				{
					m_ButtonText.text = allalor.common.patterns.Singleton<allalor.localization.driver.LocalizationDriver>.Instance.GetString(ELocSections.general, GAMECENTER_LOGIN_BUTTON_SIGNIN_LOC_ID);
				}
				else if(IsAchievementButton)
                {
					Enable(false);
                }
				break;
		}
    }
}
