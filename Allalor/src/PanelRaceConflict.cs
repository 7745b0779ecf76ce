using UnityEngine;

/// <summary>
/// Line of the race lore screen about a race this race conflicts with (its prefab and container
/// are set on RaceLoreScreen).
/// </summary>
public class PanelRaceConflict : MonoBehaviour
{
}
