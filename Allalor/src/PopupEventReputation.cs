/*
 * Shows a reputation live event popup with a live countdown. Setup takes the event from aInfo and
 * Update rewrites the "ends in" text every frame. The popup closes from its close button, a
 * back-button dispatch carrying its handle, or a LIVE_EVENT_END report.
 */
using allalor.common.patterns;
using allalor.localization.driver;
using System;
using UnityEngine;
using UnityEngine.UI;

public class PopupEventReputation : BaseScreen
{
    [SerializeField] private TMPro.TextMeshProUGUI m_EventTimerTxt;
    [SerializeField] private Button m_CloseButton;

    private BaseLiveEvent m_LiveEventData = null;

    public override void Setup(object aInfo)
    {
        base.Setup(aInfo);

        // aInfo must be a BaseLiveEvent or the cast throws. Before Setup the field is null and
        // Update skips the timer.
        m_LiveEventData = (BaseLiveEvent)aInfo;

        m_CloseButton.onClick.AddListener(OnCloseButtonClicked);
    }

    public void Update()
    {
        if (m_LiveEventData != null)
        {
            TimeSpan timer = m_LiveEventData.EndDate - DateTime.Now;
            string time = FormatUtil.DisplayTimeFormat(timer);
            m_EventTimerTxt.text = string.Format(LocalizationDriverExtension.GetString(Singleton<LocalizationDriver>.Instance, ELocSections.general, "UI_POPUP_EventRep_EndsIn"), time);
        }
    }

    public override void OnCommand(CDDispatch aCDDispatch)
    {
        switch (aCDDispatch.m_DispatchID)
        {
            case CDDispatchId.EXECUTE_BACK_BUTTON_CODE:
                {
                    ManageSubMenuBackButtonAction((EBackButtonHandle)aCDDispatch.m_Params[0]);
                    break;
                }
            default:
                base.OnCommand(aCDDispatch);
                break;
        }
    }

    public override void OnReport(CDDispatch aCDDispatch)
    {
        switch (aCDDispatch.m_DispatchID)
        {
            case CDDispatchId.LIVE_EVENT_END:
                {
                    Close();
                    break;
                }
            default:
                base.OnReport(aCDDispatch);
                break;
        }
    }

    /// <summary>
    /// Back presses carrying another screen's handle are ignored.
    /// </summary>
    private void ManageSubMenuBackButtonAction(EBackButtonHandle aBackButtonId)
    {
        if (aBackButtonId == EBackButtonHandle.PopupEventReputation)
        {
            Close();
        }
    }

    private void OnCloseButtonClicked()
    {
        Close();
    }
}
