/*
 * Template pairing a currency id with a MathIntervalFunction, both stored under keys starting with
 * MathIntervalFunction.
 */
using Newtonsoft.Json;


[JsonObject( MemberSerialization.OptIn )]
public class TBracketCostTable : TBase
{
	[JsonProperty( "MathIntervalFunctionCurrency" )]
	public TemplateId Currency = new TemplateId();
	
	[JsonProperty( "MathIntervalFunction" )]
	public MathIntervalFunction MathIntervalFunction = default(MathIntervalFunction);
	
	
	public TBracketCostTable()
	{
		
	}
}
