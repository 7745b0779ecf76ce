using UnityEngine;

/// <summary>
/// Makes its object answer the device back button: once started it registers with the back button
/// manager under its Priority, and when it is the one chosen it sends
/// EXECUTE_BACK_BUTTON_CODE [Id] for the screens to act on.
/// </summary>
public class BackButtonHandle : MonoBehaviour
{
    public enum EBackButtonPriority
    {
        Low,
        Medium,
        High
    }

    [SerializeField]
    private EBackButtonHandle m_Id;

    [SerializeField]
    private EBackButtonPriority m_Priority = EBackButtonPriority.Medium;

    private bool m_IsRegistered;

    public EBackButtonHandle Id
    {
        get { return m_Id; }
        set { m_Id = value; }
    }

    /// <summary>
    /// Set before the handle starts: the manager files it under this priority.
    /// </summary>
    public EBackButtonPriority Priority
    {
        get { return m_Priority; }
        set { m_Priority = value; }
    }

    private void Start()
    {
        Manager.BackButtonManager.RegisterBackButton(this);
        m_IsRegistered = true;
    }

    private void OnDestroy()
    {
        if (m_IsRegistered && Manager.BackButtonManager != null)
        {
            Manager.BackButtonManager.UnregisterBackButton(this);
        }
    }

    /// <summary>
    /// False, leaving the press to the next handle, while the object is hidden.
    /// </summary>
    public bool ExecuteBackButton()
    {
        if (!isActiveAndEnabled)
        {
            return false;
        }

        Manager.CDCore.BroadcastCommand(CDDispatchId.EXECUTE_BACK_BUTTON_CODE, m_Id);
        return true;
    }
}
