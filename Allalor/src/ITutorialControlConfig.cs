/// <summary>
/// Marks the configs of the tutorial controls (text, target, arrow, drag) that a UI help step
/// displays.
/// </summary>
public interface ITutorialControlConfig
{
}
