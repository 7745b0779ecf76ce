/// <summary>
/// A runtime tutorial step, run by TutorialManager: Setup, then Execute once its StartDelay has
/// passed, listening between RegisterListeners and UnregisterListeners, then Exit.
/// </summary>
public interface ITutorialStep
{
    DTutorialStep BaseData { get; }

    void Setup();

    void Execute();

    void Exit(DTutorialStep aNextStep);

    void RegisterListeners();

    void UnregisterListeners();
}
