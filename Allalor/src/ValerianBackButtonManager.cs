/*
 * Extends the back-button manager with a quit-game confirmation, registers itself as
 * Manager.BackButtonManager, and reports registration and readiness through Manager.CDCore.
 */
using System.Collections;
using System.Collections.Generic;
using allalor.common.patterns;
using allalor.localization.driver;
using UnityEngine;

public class ValerianBackButtonManager : BackButtonManager
{
    private const string QUIT_CONFIRMATION_TITLE = "UI_POPUP_LeaveGame_Title";
    private const string QUIT_CONFIRMATION_DESC = "UI_POPUP_LeaveGame_Desc";
    private const string QUIT_CONFIRMATION_BTN_DISCARD = "UI_BTN_Stay";
    private const string QUIT_CONFIRMATION_BTN_CANCEL = "UI_BTN_Quit";

    public override void Register()
    {
        base.Register();

        // base.Register adds nothing, so this assignment is what makes the instance available
        // through Manager.
        Manager.BackButtonManager = this;
        Manager.CDCore.BroadcastReport(CDDispatchId.MANAGER_REGISTER_ENDED, new object[] { this.gameObject.name });
    }

    public override IEnumerator Init()
    {
        yield return base.Init();
        Manager.CDCore.BroadcastReport(CDDispatchId.MANAGER_READY_TO_RUN, new object[] { "ValerianBackButtonManager" });
    }

    public void ShowQuitGameConfirmation()
    {
        LocalizationDriver driver = Singleton<LocalizationDriver>.Instance;
        PopupConfig config = new PopupConfig();
        // Confirm carries the Quit text and cancel carries the Stay text, so an Okay response
        // means quit.
        config.ConfirmButtonLocKey = driver.GetString(ELocSections.general, QUIT_CONFIRMATION_BTN_CANCEL);
        config.CancelButtonLocKey = driver.GetString(ELocSections.general, QUIT_CONFIRMATION_BTN_DISCARD);
        config.TitleLocKey = driver.GetString(ELocSections.general, QUIT_CONFIRMATION_TITLE);
        config.TextLocKey = driver.GetString(ELocSections.general, QUIT_CONFIRMATION_DESC);
        config.OnClose += OnQuitConfirmationClose;

        // Opens the PopupExit screen by command. BasePopup routes a back press on that screen to
        // cancel.
        Manager.CDCore.BroadcastCommand(CDDispatchId.SCREEN_OPEN, new object[] { EScreen.PopupExit, config });
    }


    private void OnQuitConfirmationClose(EScreenResponse aResponse)
    {
        // Any other response, such as Close from the cancel button or a back press, leaves the
        // game running.
        if (aResponse == EScreenResponse.Okay)
        {
            QuitGame();
        }   
    }

    private void QuitGame()
    {
        Application.Quit();
    }
}
