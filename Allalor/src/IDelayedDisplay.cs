/// <summary>
/// A tutorial control shown only after DisplayDelay seconds.
/// </summary>
public interface IDelayedDisplay
{
    float DisplayDelay { get; }
}
