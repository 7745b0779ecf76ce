/*
 * Shows a localized tutorial message whose button style and screen position are chosen through
 * animator integer parameters. In auto-play, whether at display or when auto-play turns on while
 * the panel is enabled, it waits half a second and clicks the first child Button.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using allalor.common.patterns;
using allalor.localization.driver;

[RequireComponent(typeof(RectTransform))]
public class TutorialTextPanel : MonoBehaviour, ICDReportListener
{
    [SerializeField] private TextMeshProUGUI m_TextStep;
    [SerializeField] private Animator m_Animator;

    //Display custom text and a button, in function of a tutorial config
    public void Display(TutorialTextConfig aConfig)
    {
        //Get the text from the loc section
        m_TextStep.text = Singleton<LocalizationDriver>.Instance.GetString(ELocSections.content, aConfig.TextLoc);

        // Enum values are passed as their integer values, so the animator conditions depend on the
        // enum ordering.
        m_Animator.SetInteger("Button", (int)aConfig.TextButtonMode);
        m_Animator.SetInteger("Position", (int)aConfig.TextPosition);

        if (Manager.Tutorial.IsAutoPlaying)
        {
            StartCoroutine(AutoClick());
        }
    }

    private void OnEnable()
    {
        Manager.CDCore.Register(this);
    }

    private void OnDisable()
    {
        Manager.CDCore.Unregister(this);
    }

    System.Collections.IEnumerator AutoClick()
    {
        yield return new WaitForSeconds(0.5f);

        Button button = GetComponentInChildren<Button>();
        // GetComponentInChildren skips inactive objects, so a deactivated button is not clicked.
        if(button != null)
        {
            button.onClick.Invoke();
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
