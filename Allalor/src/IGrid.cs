/// <summary>
/// A district grid as seen by clusters and tutorial steps: its index and its nodes.
/// </summary>
public interface IGrid
{
	int GridIndex { get; }

	Node GetNode(int aX, int aY);
}
