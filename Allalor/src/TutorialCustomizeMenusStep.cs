/// <summary>
/// Applies the configured menu customization, then finishes: the quick access menu gets its
/// button configuration and the main menu button is shown or hidden. Each part applies only when
/// its custom flag is set.
/// </summary>
public class TutorialCustomizeMenusStep : TutorialStep<DTutorialCustomizeMenusStep>
{
    #region CONSTRUCTORS
    public TutorialCustomizeMenusStep(DTutorialCustomizeMenusStep aData) : base(aData)
    {
    }
    #endregion

    #region METHODS
    public override void Execute()
    {
        base.Execute();

        if (Data.CustomQuickAccesMenu)
        {
            Manager.CDCore.BroadcastCommand(CDDispatchId.QUICK_ACCESS_MENU_CUSTOM_DISPLAY, Data.QuickAccessMenuConfig);
        }

        if (Data.CustomMainMenu)
        {
            Manager.CDCore.BroadcastCommand(CDDispatchId.CHANGE_MAIN_MENU_BUTTON_ACTIVE, Data.MainMenuState);
        }

        NotifyCurrentStepFinished();
    }
    #endregion
}
