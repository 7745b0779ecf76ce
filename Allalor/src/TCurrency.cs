/*
 * Stackable currency template holding a confirmation trigger value and a conversion rate. It uses
 * BaseStackableItem as its runtime class and generates DCurrency data.
 */
using Newtonsoft.Json;
using TypeReferences;

[JsonObject( MemberSerialization.OptIn )]
[Beebyte.Obfuscator.Skip]
public class TCurrency : TStackable
{
	[JsonProperty( "ConfirmationTrigerValue" )]
	public int ConfirmationTrigerValue;
	
	[JsonProperty( "ConvertionRate" )]
	public float ConvertionRate;
	
	
	public TCurrency() : base()
	{
		ClassTypeReference = typeof(BaseStackableItem);
	}
	
	
	public override DItem GenerateData()
	{
        return new DCurrency( this );
	}
}
