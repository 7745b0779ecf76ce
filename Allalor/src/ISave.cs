/// <summary>
/// A module that keeps part of the game state. Registered with Manager.Save.Register, it gets the
/// loaded state once the save is read and fills its fields of the state written on each save.
/// </summary>
public interface ISave
{
    void OnGameStateLoaded(ref GameState aGameState);

    void OnGameStateSaved(ref GameState aGameState);
}
