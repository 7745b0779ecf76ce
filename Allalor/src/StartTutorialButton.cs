/*
 * Shows a badge and arms a button that starts a tutorial once its prerequisite tutorial is
 * completed and the tutorial itself is not. The check runs in Start and again on each
 * TUTORIAL_FINISHED report, because the prerequisite can finish while this object lives. A click
 * then broadcasts TUTORIAL_START and disarms the button.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class StartTutorialButton : MonoBehaviour, ICDReportListener
{
    [SerializeField] private string m_DependancyTutorialId;
    [SerializeField] private string m_StartTutorialId;

    [SerializeField] private GameObject m_TutorialBadgePrefab;
    [SerializeField] private Transform m_BadgeContainer;

    //Button in second pass for the tutorial
    [SerializeField] private Button m_StartButton;

    //Instance of the triangle that display on top a of the feature in the shop
    private GameObject m_BadgeInstance;

    private void Awake()
    {
        // Only raycasting is switched off. The button stays visible but ignores clicks until a
        // badge is spawned.
        SetButtonEnable(false);
    }

    private void Start()
    {
        TrySpawnBadge();
        RegisterListener();
    }

    private void RegisterListener()
    {
        Manager.CDCore.Register(this);
    }

    private void UnregisterListener()
    {
        Manager.CDCore.Unregister(this);
    }

    public void OnReport(CDDispatch aCDDispatch)
    {
        switch (aCDDispatch.m_DispatchID)
        {
            case CDDispatchId.TUTORIAL_FINISHED:
                {
                    TrySpawnBadge();
                }
                break;
        }
    }

    public void TrySpawnBadge()
    {
        TTutorial lTutorial = TemplateConfig.GetTutorial(m_StartTutorialId);
        // An existing badge means the click listener is already attached, so returning here keeps
        // it from being added twice.
        if (m_BadgeInstance != null || Manager.Tutorial.IsTutorialCompleted(lTutorial))
        {
            return;
        }

        TTutorial lDependancyTutorial = TemplateConfig.GetTutorial(m_DependancyTutorialId);
        // Goes on only when the template returned for the dependency id carries that same id.
        if (lDependancyTutorial.Id == m_DependancyTutorialId)
        {
            bool lIsDependancyCompleted = Manager.Tutorial.IsTutorialCompleted(lDependancyTutorial);
            if (lIsDependancyCompleted)
            {
                //Turn on triangle indicator
                SetButtonEnable(true);

                // Setup the button to start the tutoriall
                m_StartButton.onClick.AddListener(StartTutorial);

                // Signaling the player that he has something to do.
                m_BadgeInstance = Instantiate(m_TutorialBadgePrefab, m_BadgeContainer, false);
            }
        }
    }

    private void StartTutorial()
    {
        TTutorial lTutorial = TemplateConfig.GetTutorial(m_StartTutorialId);
        Manager.CDCore.BroadcastCommand(CDDispatchId.TUTORIAL_START, lTutorial);

        SetButtonEnable(false);
        m_StartButton.onClick.RemoveListener(StartTutorial);
        // Destroy takes effect at frame end. After that the badge field compares equal to null, so
        // a later TUTORIAL_FINISHED can arm the button again if this tutorial is still not
        // completed.
        Destroy(m_BadgeInstance);
    }

    private void SetButtonEnable(bool aEnabled)
    {
        m_StartButton.targetGraphic.raycastTarget = aEnabled;
    }

    private void OnDestroy()
    {
        UnregisterListener();
    }
}
