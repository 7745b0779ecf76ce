/// <summary>
/// Constante used for badge identifier
/// </summary>
public class BadgeElementIds
{
    #region Fields
    /// <summary>
    /// When a craft is complete in factory to display badge
    /// </summary>
    public static readonly string FACTORY_ITEM_CRAFT_COMPLETE = "FACTORY_ITEM_CRAFT_COMPLETE";
    /// <summary>
    /// When an objective task is available to display badge
    /// </summary>
    public static readonly string OBJECTIVE_TASK_COMPLETE = "OBJECTIVE_TASK_COMPLETE";
    /// <summary>
    /// When a grid production is ready to plant in grid to display badge
    /// </summary>
    public static readonly string GRID_PRODUCTION_READY_GATHER = "GRID_PRODUCTION_READY_GATHER";
    /// <summary>
    /// When a crew in spacemap is ready to be launched to display badge
    /// </summary>
    public static readonly string SPACEMAP_CREW_AVAILABLE = "SPACEMAP_CREW_AVAILABLE";
    /// <summary>
    /// When a new reputation (and no already reached this level) is reach to display badge
    /// </summary>
    public static readonly string REPUTATION_NEW_LEVEL = "REPUTATION_NEW_LEVEL";
    /// <summary>
    /// When new districts has been unlocked 
    /// </summary>
    public static readonly string DISTRICT_NEW = "DISTRICT_NEW";
    #endregion
}
