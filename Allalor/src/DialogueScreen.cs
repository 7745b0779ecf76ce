using allalor.localization.driver;
using TMPro;
using UnityEngine;

/// <summary>
/// Setup takes a TDialogueConfig and shows its DialogueParts one after another, the next on a tap
/// or on the next button. After the last part the screen closes and reports DIALOGUE_END with the
/// dialogue's id.
/// </summary>
public class DialogueScreen : BaseScreen
{
    [SerializeField]
    private TextMeshProUGUI m_TitleText;

    [SerializeField]
    private TextMeshProUGUI m_DialogueText;

    private TDialogueConfig m_Config;
    private int m_PartIndex;
    private int m_LastFrame;

    public override void Setup(object aInfo)
    {
        base.Setup(aInfo);
        m_Config = (TDialogueConfig)aInfo;
        m_PartIndex = -1;
        m_LastFrame = -1;
        BtnNext_OnClick();
    }

    public void BtnNext_OnClick()
    {
        // A tap on the button is also reported as INPUT_TAP, and the tap that opened this screen
        // may be reported after Setup: one part a frame.
        if (m_LastFrame == Time.frameCount)
        {
            return;
        }
        m_LastFrame = Time.frameCount;

        if (++m_PartIndex < m_Config.DialogueParts.Count)
        {
            DialoguePart lPart = m_Config.DialogueParts[m_PartIndex];
            m_TitleText.text = LocalizationDriver.Instance.GetString(ELocSections.content, lPart.TitleLocId);
            m_DialogueText.text = string.Join("\n", lPart.TextLocIds.ConvertAll(aId => LocalizationDriver.Instance.GetString(ELocSections.content, aId)));
            return;
        }

        Manager.CDCore.BroadcastCommand(CDDispatchId.SCREEN_CLOSE, EScreen.DialogueScreen);
        Manager.CDCore.BroadcastReport(CDDispatchId.DIALOGUE_END, m_Config.TemplateId.Id);
    }

    public override void OnReport(CDDispatch aCDDispatch)
    {
        if (aCDDispatch.m_DispatchID == CDDispatchId.INPUT_TAP)
        {
            BtnNext_OnClick();
        }

        base.OnReport(aCDDispatch);
    }
}
