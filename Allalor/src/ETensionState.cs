/// <summary>
/// State of the tension between two races living side by side, from TensionLimit's thresholds.
/// </summary>
public enum ETensionState
{
    Normal,
    Warning,
    Danger
}
