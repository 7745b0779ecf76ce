/// <summary>
/// Seven values numbered zero to six; an unset field holds DontChange.
/// </summary>
public enum EInventoryBarState
{
	DontChange,
	OpenedNormal,
	OpenedLarge,
	Closed,
	Hidden,
	CurrencyOnly,
	Previous
}
