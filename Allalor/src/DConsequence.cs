/*
 * Consequence data that copies its type from a TConsequence template and reads the multiplier,
 * power and scripted flag through to it.
 */
using System;
using Newtonsoft.Json;


[Serializable]
[JsonObject(MemberSerialization.OptIn)]
public class DConsequence : DBase
{
	[JsonProperty( "consequenceType" )]
	public EConsequenceType ConsequenceType;
	
	public DConsequence() 
	{
	}
	
	
	public DConsequence( TConsequence aTemplate ) : base( aTemplate )
	{
		ConsequenceType = aTemplate.ConsequenceType;
	}
	
	
	public float ConsequenceMultiplier
    {
	   get { return ((TConsequence) Template).ConsequenceMultiplier; }
    }

	public int ConsequencePower
	{
		get { return ((TConsequence) Template).ConsequencePower; } 
	}

	public bool IsScripted
	{
		get { return ((TConsequence) Template).IsScripted; }
	}

	/// <summary>
	/// This property has no JsonProperty, so under opt-in serialization it is not saved.
	/// </summary>
	public int ConsequenceResult
    {
	    get;
	   set;
    }

}
