/// <summary>
/// Notification part showing a race's reputation level.
/// </summary>
public class NotifTypeReputation : INotifType
{
    private readonly Race m_Race;

    public NotifTypeReputation(Race aRace)
    {
        m_Race = aRace;
    }

    public void Configure(NotificationToaster aToaster)
    {
        aToaster.AddInfo(m_Race.Data.Level.ToString());
    }
}
