/// <summary>
/// One ingredient of a cluster production (an energy or a race) and whether the cluster meets it.
/// </summary>
public class RecipeRequirement
{
    public readonly TItem Template;
    public readonly bool IsFulfilled;

    public RecipeRequirement(TItem aTemplate, bool aIsFulfilled)
    {
        Template = aTemplate;
        IsFulfilled = aIsFulfilled;
    }
}
