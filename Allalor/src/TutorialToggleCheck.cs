/*
 * Shows or hides its game object once, at Start, based on tutorial progress. It is always shown
 * when tutorials are disabled and hidden when no tutorial asset is set. Otherwise it is shown only
 * after that tutorial is completed.
 */
using UnityEngine;

public class TutorialToggleCheck : MonoBehaviour
{
    [SerializeField]
    TextAsset m_TutorialId;

    bool m_CanBeShown;

    void Start()
    {
        CheckTutorialCompletion();

        SetVisual();
    }

    void CheckTutorialCompletion()
    {
        if (!Manager.Tutorial.IsTutorialEnabled)
        {
            m_CanBeShown = true;
            return;
        }

        if (m_TutorialId == null)
        {
            m_CanBeShown = false;
            return;
        }

        // The TextAsset's name serves as the tutorial template id.
        TTutorial templateTutorial = TemplateConfig.GetTutorial(m_TutorialId.name);

        m_CanBeShown = Manager.Tutorial.IsTutorialCompleted(templateTutorial);


    }

    void SetVisual()
    {
        gameObject.SetActive(m_CanBeShown);
    }
}
