/*
 * Lets the player set sound-effect and music volume in ten steps, pick a language by flag, and
 * toggle animated characters. Setup snapshots the current volumes and language, wires the buttons
 * and draws each row. Volume clicks broadcast the new level at once, but the language choice only
 * takes effect in OnApplyButtonClicked. OnBackButtonClick restores the snapshotted volumes before
 * closing. The animated-characters toggle writes straight to the profile and is not rolled back.
 * The hardware back button reaches OnBackButtonClick through OnCommand.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using allalor.localization.driver;

public class SettingScreen : BaseScreen
{
  [SerializeField]
  private TMPro.TextMeshProUGUI m_VersionText;
  [SerializeField]
  private TMPro.TextMeshProUGUI m_SpilUserIdText;

  [SerializeField]
  private Button m_SfxLessButton;
  [SerializeField]
  private Button m_SfxMoreButton;
  [SerializeField]
  private TMPro.TextMeshProUGUI m_SfxText;

  [SerializeField]
  private Button m_MusicLessButton;
  [SerializeField]
  private Button m_MusicMoreButton;
  [SerializeField]
  private TMPro.TextMeshProUGUI m_MusicText;

  [SerializeField]
  private Button m_AnimatedCharactersMoreButton;
  [SerializeField]
  private Button m_AnimatedCharactersLessButton;
  [SerializeField]
  private TMPro.TextMeshProUGUI m_AnimatedCharactersText;

  [SerializeField]
  private Button m_LanguageLessButton;
  [SerializeField]
  private Button m_LanguageMoreButton;
  [SerializeField]
  private RawImage m_FlagImage;

  [SerializeField]
  private Button m_RestoreButton;

  [SerializeField]
  private Button m_LogOutButton;

  /// <summary>
  /// Volumes are held as integer steps in this range; the level broadcast to audio is step / 10f,
  /// so step 7 becomes 0.7.
  /// </summary>
  private const int MAX_VOLUME = 10;
  private const int MIN_VOLUME = 0;

  /// <summary>
  /// Current holds the edited step; Old keeps the step read in Setup so OnBackButtonClick can
  /// restore it.
  /// </summary>
  private int m_CurrentSfxVolume;
  private int m_OldSfxVolume;
  private int m_CurrentMusicVolume;
  private int m_OldMusicVolume;
  
  private ELanguage m_OldLanguage;
  /// <summary>
  /// Languages offered, in cycling order; m_LanguageIndex points into this list, and only
  /// OnApplyButtonClicked commits its value.
  /// </summary>
  private List< ELanguage > m_LanguageAvailables;
  private int m_LanguageIndex;
  private const string FLAG_TEXTURE_ID_POSTFIX = "Flag_Texture";


  public override void Open()
  {
    base.Open();
    // The localized strings are format patterns: the app version and the user id fill their
    // placeholder.
    string versionTextLocalized               = LocalizationDriver.Instance.GetString( ELocSections.general, "UI_POPUP_Settings_AppVersion" );
    m_VersionText.text                        = string.Format( versionTextLocalized, Application.version );

    string spilUserIdTextLocalized            = LocalizationDriver.Instance.GetString( ELocSections.general, "UI_POPUP_Settings_ID" );
    m_SpilUserIdText.text                     = string.Format( spilUserIdTextLocalized, SpilGames.Unity.Spil.Instance.GetSpilUserId() );
  }

  public override void Setup( object aInfo )
  {
    base.Setup( aInfo );

    int volumeMax                             = SettingScreen.MAX_VOLUME;
    // Converts the audio manager's 0-1 fraction to a step, e.g. 0.73 * 10 = 7.3 rounds to 7.
    m_CurrentSfxVolume                        = m_OldSfxVolume = Mathf.RoundToInt( Manager.Audio.SfxVolumePercent * volumeMax );
    m_CurrentMusicVolume                      = m_OldMusicVolume = Mathf.RoundToInt( Manager.Audio.MusicVolumePercent * volumeMax );

    m_OldLanguage                             = LocalizationDriverExtension.Language;
    m_LanguageAvailables                      = Manager.LocalizationLoader.AvailablesLanguages;
    // The language cursor starts on the language active now, so Apply with no arrow clicks changes
    // nothing.
    m_LanguageIndex                           = m_LanguageAvailables.FindIndex( (x) => x == m_OldLanguage );

    SetupButton();
    RefreshSfx();
    RefreshMusic();
    RefreshLanguage();
    RefreshAnimatedCharacters();
    // The log out button gets its handler but stays non-interactable, and the restore button is
    // hidden.
    m_LogOutButton.onClick.AddListener( OnLogOutButtonClicked );
    m_LogOutButton.interactable               = false;

    m_RestoreButton.gameObject.SetActive(false);
  }

  private void SetupButton()
  {
    m_SfxLessButton.onClick.AddListener( OnSfxLessButtonClicked );
    m_SfxMoreButton.onClick.AddListener( OnSfxMoreButtonClicked );
    m_MusicLessButton.onClick.AddListener( OnMusicLessButtonClicked );
    m_MusicMoreButton.onClick.AddListener( OnMusicMoreButtonClicked );
    m_LanguageLessButton.onClick.AddListener( OnLessLanguageButtonClicked );
    m_LanguageMoreButton.onClick.AddListener( OnMoreLanguageButtonClicked );
    m_AnimatedCharactersLessButton.onClick.AddListener( OnLessAnimatedCharactersButtonClicked );
    m_AnimatedCharactersMoreButton.onClick.AddListener( OnMoreAnimatedCharactersButtonClicked );
  }

  
  private void RefreshSfx()
  {
    // Hiding the less button at the minimum and the more button at the maximum keeps the step
    // within 0..10, because the click handlers do no bounds check of their own.
    m_SfxLessButton.gameObject.SetActive( m_CurrentSfxVolume != SettingScreen.MIN_VOLUME );
    m_SfxMoreButton.gameObject.SetActive( m_CurrentSfxVolume != SettingScreen.MAX_VOLUME);
    m_SfxText.text                            = m_CurrentSfxVolume.ToString();
  }

  private void OnSfxLessButtonClicked()
  {
    m_CurrentSfxVolume--;
    // The new level is applied immediately, e.g. step 4 becomes 0.4; it is reverted only if the
    // player leaves with back.
    Manager.CDCore.BroadcastCommand( CDDispatchId.CHANGESFXVOLUME, m_CurrentSfxVolume / 10f );
    RefreshSfx();
  }

  private void OnSfxMoreButtonClicked()
  {
    m_CurrentSfxVolume++;    
    Manager.CDCore.BroadcastCommand( CDDispatchId.CHANGESFXVOLUME, m_CurrentSfxVolume / 10f );
    RefreshSfx();
  }

  private void RefreshMusic()
  {
    m_MusicLessButton.gameObject.SetActive( m_CurrentMusicVolume != SettingScreen.MIN_VOLUME );
    m_MusicMoreButton.gameObject.SetActive( m_CurrentMusicVolume != SettingScreen.MAX_VOLUME );
    m_MusicText.text                          = m_CurrentMusicVolume.ToString();
  }

  private void OnMusicLessButtonClicked()
  {
    m_CurrentMusicVolume--;
    Manager.CDCore.BroadcastCommand( CDDispatchId.CHANGEMUSICVOLUME, m_CurrentMusicVolume / 10f );

    RefreshMusic();
  }

  private void OnMusicMoreButtonClicked()
  {
    m_CurrentMusicVolume++;
    Manager.CDCore.BroadcastCommand( CDDispatchId.CHANGEMUSICVOLUME, m_CurrentMusicVolume / 10f );

    RefreshMusic();
  }

  public void BtnRateThisApp_OnClick()
  {
    AppStoreUtil.OpenAppStorePage();
  }

  private void RefreshLanguage()
  {
    // The flag texture key is the language short code followed by FLAG_TEXTURE_ID_POSTFIX; the
    // arrows hide at either end of the list so the index stays in range.
    m_FlagImage.texture                       = Manager.AssetDictionary.GetTextureByKey( m_LanguageAvailables[ m_LanguageIndex ].ToShortCode() + SettingScreen.FLAG_TEXTURE_ID_POSTFIX );
    m_LanguageLessButton.gameObject.SetActive( m_LanguageIndex != 0 );
    m_LanguageMoreButton.gameObject.SetActive( m_LanguageIndex != m_LanguageAvailables.Count - 1 );
  }

  private void OnLessLanguageButtonClicked()
  {
    // Only moves the cursor and redraws the flag; the actual language switch waits for Apply.
    m_LanguageIndex--;
    RefreshLanguage();
  }

  private void OnMoreLanguageButtonClicked()
  {
    m_LanguageIndex++;
    RefreshLanguage();
  }

  private void OnLessAnimatedCharactersButtonClicked()
  {
    // Written to the profile immediately; neither back nor apply touches it afterwards.
    Manager.Profile.UseCharactersAnimated = false;
    RefreshAnimatedCharacters();
  }


  private void OnMoreAnimatedCharactersButtonClicked()
  {
    Manager.Profile.UseCharactersAnimated = true;
    RefreshAnimatedCharacters();
  }

  private void RefreshAnimatedCharacters()
  {
    string localisedKey                       = Manager.Profile.UseCharactersAnimated ? "UI_BTN_Toggle_On" : "UI_BTN_Toggle_Off";
    m_AnimatedCharactersText.text             = LocalizationDriver.Instance.GetString( ELocSections.general, localisedKey );
    // Only the button that flips the current state is shown, so exactly one of the pair is
    // visible.
    m_AnimatedCharactersLessButton.gameObject.SetActive( Manager.Profile.UseCharactersAnimated );
    m_AnimatedCharactersMoreButton.gameObject.SetActive( !Manager.Profile.UseCharactersAnimated );
  }

  public void OnBackButtonClick()
  {
    // Reverts only the volumes that changed since Setup, by broadcasting the snapshotted step /
    // 10f; language edits are dropped because nothing commits them.
    if ( m_CurrentSfxVolume != m_OldSfxVolume )
    {
      Manager.CDCore.BroadcastCommand( CDDispatchId.CHANGESFXVOLUME, m_OldSfxVolume / 10f );
    }
    if ( m_CurrentMusicVolume != m_OldMusicVolume )
    {
      Manager.CDCore.BroadcastCommand( CDDispatchId.CHANGEMUSICVOLUME, m_OldMusicVolume / 10f );
    }

    Close();
  }

  public void OnApplyButtonClicked()
  {
    Close();
    // Commits the language only when it differs from the one at Setup: sets the stored language,
    // switches the localization driver, then broadcasts SAVE_GAME.
    if (m_LanguageAvailables[ m_LanguageIndex ] != m_OldLanguage )
    {
      LocalizationDriverExtension.Language  = m_LanguageAvailables[ m_LanguageIndex ];

      ELanguage newLanguage = m_LanguageAvailables[ m_LanguageIndex ];
      LocalizationDriver.Instance.ChangeLanguage( newLanguage );

      Manager.CDCore.BroadcastCommand( CDDispatchId.SAVE_GAME );
    }
  }

  [SerializeField]
  private string m_VideoId = "CUTSCENE_00";
  public void OnCutsceneButtonClicked()
  {
    Manager.CDCore.BroadcastCommand(CDDispatchId.PLAYVIDEO, m_VideoId);
  }

  public void OnLogOutButtonClicked()
  {
    PopupConfig popupConfig = new PopupConfig();
    popupConfig.ConfirmButtonLocKey = "OK";
    popupConfig.TitleLocKey = "LOG OUT";
    popupConfig.TextLocKey = "Not implemented yet!";

    Manager.CDCore.BroadcastCommand(CDDispatchId.SCREEN_OPEN, EScreen.PopupGeneric, popupConfig);
  }

  public override void OnCommand(CDDispatch aCDDispatch)
  {
    if (aCDDispatch.m_DispatchID == CDDispatchId.EXECUTE_BACK_BUTTON_CODE)
    {
      // Params[0] carries the back-button handle; only the SettingsScreen handle runs
      // OnBackButtonClick, and every command still reaches the base class.
      this.ManageSubMenuBackButtonAction((EBackButtonHandle)aCDDispatch.m_Params[0] /*aBackButtonId*/);
    }

    base.OnCommand(aCDDispatch);
  }

  private void ManageSubMenuBackButtonAction(EBackButtonHandle aBackButtonId)
  {
    if (aBackButtonId == EBackButtonHandle.SettingsScreen)
    {
      this.OnBackButtonClick();
    }
  }
}
