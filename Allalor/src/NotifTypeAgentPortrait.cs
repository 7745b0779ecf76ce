/// <summary>
/// Notification part showing an agent's portrait.
/// </summary>
public class NotifTypeAgentPortrait : INotifType
{
    private readonly Agent m_Agent;

    public NotifTypeAgentPortrait(Agent aAgent)
    {
        m_Agent = aAgent;
    }

    public void Configure(NotificationToaster aToaster)
    {
        aToaster.AddIcon(AssetDictionaryUtil.GetCardSprite(m_Agent.GetData().AssetDictKey));
    }
}
