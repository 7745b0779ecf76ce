/// <summary>
/// The localization sections the game loads; a member's name is the section's file name.
/// </summary>
public enum ELocSections
{
    general,
    content,
    PreDownload,
}
