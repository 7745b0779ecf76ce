using System.Collections.Generic;

/// <summary>
/// What a cluster needs for one of its race's productions: ProductionId is the index in
/// TRace.Productions, with the cluster size and ingredients it requires.
/// </summary>
public class ProductionRequirement
{
    public readonly int ProductionId;
    public readonly int RequiredClusterSize;
    public readonly List<RecipeRequirement> RecipeRequirements;

    public ProductionRequirement(int aProductionId, int aRequiredClusterSize, List<RecipeRequirement> aRecipeRequirements)
    {
        ProductionId = aProductionId;
        RequiredClusterSize = aRequiredClusterSize;
        RecipeRequirements = aRecipeRequirements;
    }

    /// <summary>
    /// True when every ingredient is met, and so with none.
    /// </summary>
    public bool IsAllRequirementFulfilled()
    {
        return RecipeRequirements.TrueForAll(aRequirement => aRequirement.IsFulfilled);
    }
}
