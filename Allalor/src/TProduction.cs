/*
 * Production template: a timed action extended with a production type and a recipe reference. The
 * two copying constructors take the timed action's base data and set the recipe from an id or from
 * a recipe's own id. GetRecipe looks the recipe up again on each call.
 */
using Newtonsoft.Json;
using System;

[Serializable]
[JsonObject(MemberSerialization.OptIn)]
public class TProduction : TTimedAction
{
	[JsonProperty("ProductionType")]
	public EProductionType ProductionType;

	[JsonProperty("RecipeTemplate")]
	public TemplateId RecipeTemplate = new TemplateId(ETemplateType.Recipe);

	public TProduction()
		: base()
	{ }

	public TProduction(TTimedAction aTTimedAction, TemplateId aRecipeId, EProductionType aType)
		: base(aTTimedAction)
	{
		RecipeTemplate = aRecipeId;
		ProductionType = aType;
	}

	public TProduction(TTimedAction aTTimedAction, TRecipe aRecipe, EProductionType aType)
		: base(aTTimedAction)
	{
		RecipeTemplate = aRecipe.TemplateId;
		ProductionType = aType;
	}

	public TRecipe GetRecipe()
	{
		return TemplateConfig.GetRecipe(RecipeTemplate.Id);
	}
}
