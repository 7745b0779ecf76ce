using allalor.localization.driver;

/// <summary>
/// Notification part writing a text into the title (Type) or the description (Content): the
/// localized format aLocId, filled with the localized aArgKey.
/// </summary>
public class NotifTypeText : INotifType
{
    public enum EPanelSection
    {
        Type,
        Content
    }

    private readonly EPanelSection m_Section;
    private readonly ELocSections m_LocSection;
    private readonly string m_LocId;
    private readonly ELocSections m_ArgSection;
    private readonly string m_ArgKey;

    public NotifTypeText(EPanelSection aSection, ELocSections aLocSection, string aLocId, ELocSections aArgSection, string aArgKey)
    {
        m_Section = aSection;
        m_LocSection = aLocSection;
        m_LocId = aLocId;
        m_ArgSection = aArgSection;
        m_ArgKey = aArgKey;
    }

    public string GetText()
    {
        LocalizationDriver localization = LocalizationDriver.Instance;
        return string.Format(localization.GetString(m_LocSection, m_LocId), localization.GetString(m_ArgSection, m_ArgKey));
    }

    public void Configure(NotificationToaster aToaster)
    {
        aToaster.SetText(m_Section, GetText());
    }
}
