using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// if a tutorial is done linked to another tutorial (A before B), it's easy to get stuck when B is done but not A
/// This component allow to automatically start a tutorial when we get to a specific screen
/// </summary>
public class AutoStartTutorial : MonoBehaviour 
{
	[SerializeField] private string m_DependancyTutorialId; //Tutorial that is needed to play before
	[SerializeField] private string m_StartTutorialId; //Tutorial to start if the dependency tutorial is completed

    /// <summary>
    /// Skips when a tutorial is already playing, so arriving on this screen never starts a second
    /// tutorial over the running one.
    /// </summary>
    private void Start() 
    {
        if (!Manager.Tutorial.IsTutorialPlaying)
        {
            TryStartTutorial();
        }
    }

    public void TryStartTutorial()
    {
        TTutorial lStartTutorial = TemplateConfig.GetTutorial(m_StartTutorialId);
        if (Manager.Tutorial.IsTutorialCompleted(lStartTutorial))
        {
            //Already finished
            return;
        }

        TTutorial lDependancyTutorial = TemplateConfig.GetTutorial(m_DependancyTutorialId);
        // Only goes on when the returned tutorial's Id equals the configured dependency id; on any
        // mismatch nothing starts.
        if (lDependancyTutorial.Id == m_DependancyTutorialId)
        {
            //Deendancy tuto needed by this tuto is completed
            bool lIsDependancyCompleted = Manager.Tutorial.IsTutorialCompleted(lDependancyTutorial);
            if (lIsDependancyCompleted)
            {
                StartTutorial(lStartTutorial);
            }
        }
    }

    private void StartTutorial(TTutorial aTutorial)
    {
        Manager.CDCore.BroadcastCommand(CDDispatchId.TUTORIAL_START, aTutorial);
    }

}
