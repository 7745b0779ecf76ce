/// <summary>
/// What a grid node holds: nothing yet (None, no data), an empty tile, space waste, a habitat, or a
/// habitat under construction or waste being cleaned. Saved by name order in the node data.
/// </summary>
public enum ENode
{
	None,
	Empty,
	SpaceWaste,
	Habitat,
	Construction,
	Cleaning,
}
