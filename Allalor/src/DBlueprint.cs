/*
 * Stackable blueprint data whose permanence, production and recipe are all read through its
 * TBlueprint template rather than stored on the instance.
 */
using System;
using Newtonsoft.Json;

[Serializable]
[JsonObject( MemberSerialization.OptIn )]
[Beebyte.Obfuscator.Skip]
public class DBlueprint : DStackable
{
	public DBlueprint()
	{
	}
	
	
	public DBlueprint( TBlueprint aTemplate )
		: base( aTemplate )
	{
	}
	
	
	public bool IsPermanent
	{
		get
		{
			return ((TBlueprint) this.Template).IsPermanent;
		}
	}
	
	
	private TemplateId Production
	{
		get
		{
			return ((TBlueprint) this.Template).Production;
		}
	}
	
	
	public TProduction GetProduction()
	{
		return ((TBlueprint) this.Template).GetProduction();
	}
	
	
	public TRecipe GetRecipe()
	{
		return ((TBlueprint) this.Template).GetRecipe();
	}
}
