/*
 * Menu entry that shows whether a game feature is unlocked, with the lock animation, the toggle's
 * enabled state and the tutorial button all following one flag. It stays registered from Awake to
 * OnDestroy, so lock and unlock reports for its own feature are applied even while it is inactive,
 * and OnEnable reads the state again. A flying text tells the player the year in which the feature
 * unlocks.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using allalor.common.patterns;
using allalor.localization.driver;

public class UnlockableMenuItem : MonoBehaviour, ICDReportListener
{
    [SerializeField] private Animator m_LockAnimator;
    [SerializeField] private AllalorToggle m_AllalorToggle;
    [SerializeField] private EGameFeature m_GameFeature;
    [SerializeField] private StartTutorialButton m_TutorialButton;

    [Header("Flying text")]
    [SerializeField] private Animator m_FlyingTextAnimator;
    [SerializeField] private TextMeshProUGUI m_FlyingText;
    [SerializeField] private Button m_FlyingTextButton;
    
    void Awake()
    {
        m_FlyingTextButton.onClick.AddListener(OnFlyingTextButtonClicked);

        RegisterEvents();

        string fullStringFormat = Singleton<LocalizationDriver>.Instance.GetString(ELocSections.general, "UI_BTN_FeatureUnlock_Desc");

        string feature = string.Empty;

        // The localized format gets the feature's screen name as {0} and the unlock year as {1}.
        // Features other than Agency and Hangar get an empty name.
        switch (m_GameFeature)
        {
            case EGameFeature.Agency: feature = Singleton<LocalizationDriver>.Instance.GetString(ELocSections.general, "UI_GENERIC_ScreenName_Agency"); break;
            case EGameFeature.Hangar: feature = Singleton<LocalizationDriver>.Instance.GetString(ELocSections.general, "UI_GENERIC_ScreenName_Hangar"); break;
        }

        int year = Manager.FeaturesUnlock.GetFeatureUnlockYear(m_GameFeature);

        m_FlyingText.text = string.Format(fullStringFormat, feature, year.ToString());
    }

    private void RegisterEvents()
    {
        Manager.CDCore.Register(this);
    }

    private void UnregisterEvents()
    {
        Manager.CDCore.Unregister(this);
    }

    void OnEnable()
    {
        SetUnlocked(IsUnlocked());
    }

    private void OnFlyingTextButtonClicked()
    {
        m_FlyingTextAnimator.SetTrigger("In");
    }

    private bool IsUnlocked()
    {
        return Manager.FeaturesUnlock.IsFeatureUnlocked(m_GameFeature);
    }

    private void SetUnlocked(bool aIsUnlocked)
    {
        m_LockAnimator.SetBool("IsUnlocked", aIsUnlocked);
        m_AllalorToggle.enabled = aIsUnlocked;
        m_TutorialButton.gameObject.SetActive(aIsUnlocked);
    }

    public virtual void OnReport(CDDispatch aCDDispatch)
    {
        switch (aCDDispatch.m_DispatchID)
        {
            case CDDispatchId.GAME_FEATURE_UNLOCKED:
                {
                    // Reports for other features are ignored. The feature id is read from the
                    // first parameter.
                    if ((EGameFeature)aCDDispatch.m_Params[0] == m_GameFeature)
                    {
                        SetUnlocked(true);
                    }
                }
                break;
            case CDDispatchId.GAME_FEATURE_LOCKED:
                {
                    if ((EGameFeature)aCDDispatch.m_Params[0] == m_GameFeature)
                    {
                        SetUnlocked(false);
                    }
                }
                break;
        }
    }

    void OnDestroy()
    {
        UnregisterEvents();
    }
}
