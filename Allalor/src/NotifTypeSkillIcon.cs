/// <summary>
/// Notification part showing a skill's icon; a missing skill adds nothing.
/// </summary>
public class NotifTypeSkillIcon : INotifType
{
    private readonly DSkill m_Skill;

    public NotifTypeSkillIcon(DSkill aSkill)
    {
        m_Skill = aSkill;
    }

    public void Configure(NotificationToaster aToaster)
    {
        if (m_Skill != null)
        {
            aToaster.AddIcon(AssetDictionaryUtil.GetSprite(m_Skill.AssetDictKey));
        }
    }
}
