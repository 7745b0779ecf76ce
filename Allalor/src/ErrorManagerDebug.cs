/*
 * Button handlers that send test messages at several log levels, append or save the error
 * manager's full report, and raise a save-reload error, for exercising error handling from a UI.
 */
using UnityEngine;
using UnityEngine.UI;

public class ErrorManagerDebug : MonoBehaviour
{
    [SerializeField] 
    private Text m_OutputText;
   
    public void OnLogButtonClicked()
    {
        Debug.Log("Je suis un log", allalor.common.log.LogLevel.Debug);
    }
    
    public void OnLogWarningButtonClicked()
    {
        Debug.LogWarning("Je suis un log Warning", allalor.common.log.LogLevel.Assert);
    }
    
    public void OnLogErrorButtonClicked()
    {
        Debug.LogError("Je suis un log Error", allalor.common.log.LogLevel.Error);
    }
    
    public void OnLogFatalButtonClciked()
    {
        Debug.LogError("Je suis un log Fatal", allalor.common.log.LogLevel.Fatal);
    }

    public void OnFullReportClicked()
    {
        // Appends rather than replaces, so repeated clicks stack reports, each on a new line.
        m_OutputText.text = $"{m_OutputText.text}\n{Manager.Error.GetFullReportLog()}";
    }

    public void SaveFullReportOnDevice()
    {
        Manager.Error.SaveFullReportOnDevice();
    }

    public void OnReloadSave()
    {
        Manager.Error.LaunchReloadSaveError("Reload Save you fool", allalor.common.log.LogLevel.Error);
    }
}
