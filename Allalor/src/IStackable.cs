/// <summary>
/// An item held as one inventory entry carrying a quantity, capped at Max.
/// </summary>
public interface IStackable
{
	int Quantity { get; set; }

	int Max { get; }
}
