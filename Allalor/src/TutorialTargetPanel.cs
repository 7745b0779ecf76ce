/*
 * Target marker that reports TUTORIAL_TARGET_CLICKED when tapped and, if configured, passes the
 * click on to the matching tutorial element. In auto-play it clicks itself after half a second.
 */
using UnityEngine;

public class TutorialTargetPanel : MonoBehaviour, ICDReportListener
{
    TutorialTargetConfig m_Config;

    public void Display(TutorialTargetConfig aConfig)
    {
        m_Config = aConfig;

        if (Manager.Tutorial.IsAutoPlaying)
        {
            StartCoroutine(AutoClick());
        }
    }

    private void OnEnable()
    {
        // Registered only while enabled, so hidden pooled instances do not react to auto-play
        // reports.
        Manager.CDCore.Register(this);
    }

    private void OnDisable()
    {
        Manager.CDCore.Unregister(this);
    }

    System.Collections.IEnumerator AutoClick()
    {
        yield return new WaitForSeconds(0.5f);

        OnTargetClicked();
    }

    public void OnTargetClicked()
    {
        Manager.CDCore.BroadcastReport(CDDispatchId.TUTORIAL_TARGET_CLICKED);

        // Without ClickOnElement only the report is sent. A missing element is logged after the
        // report has already gone out.
        if (m_Config.ClickOnElement)
        {
            //search target
            var lTutorialElement = Manager.Tutorial.GetTutorialElement(m_Config.ElementId);
            if (lTutorialElement == null)
            {
                Debug.LogWarning("Tutorial click: Target element " + m_Config.ElementId + "' not found");
                return;
            }

            lTutorialElement.Click();
        }
    }

    public void OnReport(CDDispatch aCDDispatch)
    {
        switch (aCDDispatch.m_DispatchID)
        {
            case CDDispatchId.TUTORIAL_AUTO_PLAY_ON:
                {
                    StartCoroutine(AutoClick());
                }
                break;
        }
    }
}
