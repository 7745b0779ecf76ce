/// <summary>
/// Sub screens reported through SUB_SCREEN_OPEN, which TutorialWaitSubScreenStep waits for.
/// </summary>
public enum ESubScreen
{
    None
}
