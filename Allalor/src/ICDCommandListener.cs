/// <summary>
/// Receives the commands broadcast through CDCore (Manager.CDCore.Register to start).
/// </summary>
public interface ICDCommandListener
{
    void OnCommand(CDDispatch aCDDispatch);
}
