/// <summary>
/// A tutorial control attached to the tutorial element registered under ElementId.
/// </summary>
public interface IElementIdHolder
{
    string ElementId { get; }
}
