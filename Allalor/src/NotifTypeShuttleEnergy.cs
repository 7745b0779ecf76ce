using UnityEngine;

/// <summary>
/// Notification part showing a shuttle's energy, as "energy/max" when configured.
/// </summary>
public class NotifTypeShuttleEnergy : INotifType
{
    private readonly Shuttle m_Shuttle;

    public NotifTypeShuttleEnergy(Shuttle aShuttle)
    {
        m_Shuttle = aShuttle;
    }

    public void Configure(NotificationToaster aToaster)
    {
        aToaster.AddInfo(Mathf.FloorToInt(m_Shuttle.Energy) + "/" + Mathf.FloorToInt(m_Shuttle.MaxEnergy));
    }
}
