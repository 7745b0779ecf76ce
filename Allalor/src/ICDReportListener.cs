/// <summary>
/// Receives the reports broadcast through CDCore (Manager.CDCore.Register to start).
/// </summary>
public interface ICDReportListener
{
    void OnReport(CDDispatch aCDDispatch);
}
