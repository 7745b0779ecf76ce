/*
 * Stackable blueprint template that sets its category and runtime class, creates DBlueprint data,
 * and finds its production and recipe by id through TemplateConfig.
 */
using System;
using Newtonsoft.Json;
using TypeReferences;

[Serializable]
[JsonObject( MemberSerialization.OptIn )]
public class TBlueprint : TStackable
{
	[JsonProperty( "isPermanent" )]
	public bool IsPermanent;
	
	[JsonProperty( "production" )]
	public TemplateId Production = new TemplateId();
	
	
	public TBlueprint() : base()
	{
		Category = EItemCategory.Blueprint;
		ClassTypeReference = (ClassTypeReference) typeof(Blueprint);
	}
	
	
	public override DItem GenerateData()
	{
		return new DBlueprint( this );
	}
	
	
	public TProduction GetProduction()
	{
		return TemplateConfig.GetProduction( Production.Id );
	}
	
	
	public TRecipe GetRecipe()
	{
		// The recipe id comes from the resolved production, so the production lookup must succeed
		// first.
		return TemplateConfig.GetRecipe( this.GetProduction().RecipeTemplate.Id );
	}
}
