/// <summary>
/// Three values; a default-initialized field holds None, whose value is zero.
/// </summary>
public enum ConfigNodeType
{
	None,
	Normal,
	Waste
}
