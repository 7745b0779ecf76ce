/// <summary>
/// How an agent's rarity is rolled (TAgentTier.RollAgentRarity). A hire starts Normal and turns
/// to Reroll after the first roll; the black market keeps its own weights.
/// </summary>
public enum ERollRarityMethod
{
    Normal,
    Reroll,
    BlackMarket
}
