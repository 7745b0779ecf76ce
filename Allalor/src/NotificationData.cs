using System.Collections.Generic;

/// <summary>
/// One in-game notification to show: its template (title and description keys, duration,
/// priority, look, the screen a tap leads to) and the parts (INotifType) its toaster is filled
/// with.
/// </summary>
public class NotificationData
{
    private readonly TNotification m_Template;
    private readonly List<INotifType> m_NotifTypes = new List<INotifType>();

    public NotificationData(TNotification aTemplate)
    {
        m_Template = aTemplate ?? new TNotification();
    }

    public TNotification Template
    {
        get { return m_Template; }
    }

    public string TitleLocId
    {
        get { return m_Template.Name; }
    }

    public string DescLocId
    {
        get { return m_Template.Description; }
    }

    public float Duration
    {
        get { return m_Template.Duration; }
    }

    public ENotificationPriority Priority
    {
        get { return m_Template.NotificationPriority; }
    }

    public EScreen DestinationScreen
    {
        get { return m_Template.DestinationScreen; }
    }

    /// <summary>
    /// The setup info the destination screen is opened with (an object array, or a single value).
    /// </summary>
    public object DestinationScreenParams { get; set; }

    /// <summary>
    /// Whether a tap on the toaster opens the destination screen.
    /// </summary>
    public bool RedirectUserOnClick { get; set; }

    public List<INotifType> NotifTypes
    {
        get { return m_NotifTypes; }
    }

    public void AddNotifType(INotifType aNotifType)
    {
        m_NotifTypes.Add(aNotifType);
    }
}
