/// <summary>
/// Item factory contract. InventoryManager builds one instance of every type with a public
/// parameterless constructor that implements this interface and keeps its Create as the factory for
/// that type, so every concrete item class overrides Create to build its own type.
/// </summary>
public interface IItem
{
	BaseItem Create(DItem aItemData);
}
