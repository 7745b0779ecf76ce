/// <summary>
/// Five values numbered zero to four; an unset field holds Available.
/// </summary>
public enum EConstructionSlotState
{
	Available,
	Crafting,
	Ready,
	Upgrade,
	Empty
}
