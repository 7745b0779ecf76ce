/// <summary>
/// Rarity of items, agents and skills, from the lowest to the highest: the code compares rarities
/// with &lt; and &gt;, so the declaration order is the rank.
/// </summary>
public enum ERarity
{
    Basic,
    Common,
    Rare,
    Epic,
    Legendary,
    Mythical
}
