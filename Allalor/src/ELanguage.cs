/// <summary>
/// The languages the game ships (Resources/Localization/&lt;short code&gt;). Saves before V8 hold
/// the name of one of these.
/// </summary>
public enum ELanguage
{
    English,
    French,
}
