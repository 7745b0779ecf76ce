/// <summary>
/// One step of the save version chain (SaveManager.ManageSavegameVersions): brings a game state
/// of version N to version N + 1.
/// </summary>
public interface ISaveConverter
{
    void Convert(ref GameState aGameState);
}
