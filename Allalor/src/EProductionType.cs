/// <summary>
/// Where a production runs: the factory, the hangar (shuttle builds) or a grid cluster.
/// </summary>
public enum EProductionType
{
    Factory,
    Hangar,
    Grid
}
