/// <summary>
/// UI layers of the ScreenManager, from the lowest up: screens of a higher layer draw over the
/// lower ones. None sorts below GameScreen (QuickAccessScreen tests Layer &lt;= GameScreen).
/// </summary>
public enum ELayer
{
    None,
    GameScreen,
    Hud,
    Overlay,
    ExitPopup,
}
