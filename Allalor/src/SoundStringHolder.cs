/// <summary>
/// Names of the audio items the game plays through PLAYSOUND; AudioController looks them up in the
/// loaded sound banks.
/// </summary>
public static class SoundStringHolder
{
    /// <summary>
    /// Each value is the exact item name sent with PLAYSOUND, so the string, not the constant's
    /// name, has to match the bank entry. Every value here spells out its own constant name.
    /// </summary>
    public const string BUTTON_NEUTRAL = "BUTTON_NEUTRAL";
    public const string COMMAND_CENTER_TIMELINE_COMPLETED = "COMMAND_CENTER_TIMELINE_COMPLETED";
    public const string GRID_CONFLICT_POP = "GRID_CONFLICT_POP";
    public const string GRID_CONSTRUCTION_END = "GRID_CONSTRUCTION_END";
    public const string GRID_CONSTRUCTION_START = "GRID_CONSTRUCTION_START";
    public const string GRID_DISTRICT_SWITCH = "GRID_DISTRICT_SWITCH";
    public const string GRID_EMPTY_CLICK_CLOSE_RACE_MENU = "GRID_EMPTY_CLICK_CLOSE_RACE_MENU";
    public const string GRID_HABITAT_DROP = "GRID_HABITAT_DROP";
    public const string GRID_HABITAT_LIFTHUP = "GRID_HABITAT_LIFTHUP";
    public const string GRID_NODE_TAP = "GRID_NODE_TAP";
    public const string GRID_RACE_DESTROY = "GRID_RACE_DESTROY";
    public const string GRID_RACE_TENSION_ENTER_DANGER = "GRID_RACE_TENSION_ENTER_DANGER";
    public const string GRID_RESOURCE_GATHER = "GRID_RESOURCE_GATHER";
    public const string GRID_UNLOCK = "GRID_UNLOCK";
    public const string GRID_WASTE_CLEAN_FINISH = "GRID_WASTE_CLEAN_FINISH";
    public const string GRID_WASTE_CLEAN_START = "GRID_WASTE_CLEAN_START";
    public const string HANGAR_SHUTTLE_CONSTRUCTION_END = "HANGAR_SHUTTLE_CONSTRUCTION_END";
    public const string HANGAR_SHUTTLE_CONSTRUCTION_START = "HANGAR_SHUTTLE_CONSTRUCTION_START";
    public const string LOOT_BOX_CLICK = "LOOT_BOX_CLICK";
    public const string LOOT_BOX_IDLE = "LOOT_BOX_IDLE";
    public const string LOTTERY_END_TICK = "LOTTERY_END_TICK";
    public const string LOTTERY_MIDDLE_TICK = "LOTTERY_MIDDLE_TICK";
    public const string LOTTERY_START_TICK = "LOTTERY_START_TICK";
    public const string MISSION_START = "MISSION_START";
    public const string SCREEN_POPUP_INTRO = "SCREEN_POPUP_INTRO";
    public const string SCREEN_POPUP_OUTRO = "SCREEN_POPUP_OUTRO";
    /// <summary>
    /// The space map plays SPACEMAP_ENTER when it opens, SPACEMAP_MISSION_APPEARS when a mission is
    /// added and SPACEMAP_SUBZONE_SELECTED on a subzone tap. The camera plays SPACEMAP_ZOOM_SHUTTLE
    /// on a focus that still has distance to travel.
    /// </summary>
    public const string SPACEMAP_ENTER = "SPACEMAP_ENTER";
    public const string SPACEMAP_MISSION_APPEARS = "SPACEMAP_MISSION_APPEARS";
    public const string SPACEMAP_NEW_RACE_DISCOVERED = "SPACEMAP_NEW_RACE_DISCOVERED";
    public const string SPACEMAP_PROBE_DEACTIVATED = "SPACEMAP_PROBE_DEACTIVATED";
    public const string SPACEMAP_PROBE_LAUNCH = "SPACEMAP_PROBE_LAUNCH";
    public const string SPACEMAP_SCAN = "SPACEMAP_SCAN";
    public const string SPACEMAP_SHUTTLE_ARRIVED = "SPACEMAP_SHUTTLE_ARRIVED";
    public const string SPACEMAP_SHUTTLE_DESCRIPTION = "SPACEMAP_SHUTTLE_DESCRIPTION";
    public const string SPACEMAP_SHUTTLE_LAUNCH = "SPACEMAP_SHUTTLE_LAUNCH";
    public const string SPACEMAP_SUBZONE_SELECTED = "SPACEMAP_SUBZONE_SELECTED";
    public const string SPACEMAP_ZOOM_SHUTTLE = "SPACEMAP_ZOOM_SHUTTLE";
    public const string STINGER_ALPHA_EVOLUCTION = "STINGER_ALPHA_EVOLUCTION";
    public const string WOW_MOMENT_CLAIM_REWARD = "WOW_MOMENT_CLAIM_REWARD";
    public const string WOW_MOMENT_NEW_ITEM = "WOW_MOMENT_NEW_ITEM";
}
