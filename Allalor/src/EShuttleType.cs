/// <summary>
/// Hull class of a shuttle (TShuttle.ShuttleType); None has no label.
/// </summary>
public enum EShuttleType
{
    None,
    Interceptor,
    Corvette,
    Juggernaut
}
