using UnityEngine.UI;

/// <summary>
/// Toggle group whose switch-off permission screens change for a moment (QuickAccessScreen turns
/// every toggle off that way).
/// </summary>
public class AllalorToggleGroup : ToggleGroup
{
    public bool AllowSwitchOff
    {
        get { return allowSwitchOff; }
        set { allowSwitchOff = value; }
    }
}
