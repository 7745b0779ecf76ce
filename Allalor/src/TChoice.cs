/*
 * Template for a mission choice: an auto-success flag, a mission-ending flag, a required skill id,
 * a power level range, success and failure texts, and a forced loot and consequence. GenerateData
 * makes the runtime DChoice, which rolls the power level from this template and reads most other
 * values back through it.
 */
using System;
using Newtonsoft.Json;

[JsonObject( MemberSerialization.OptIn )]
public class TChoice : TBase
{
	[JsonProperty( "autoSuccess" )]
	public bool IsAutoSuccess;
	
	[JsonProperty( "endMission" )]
	public bool EndsMission;
	
	[JsonProperty( "skill" )]
	public TemplateId RequiredSkill = new TemplateId( ETemplateType.Skill, string.Empty );
	
	[JsonProperty( "powerLevel" )]
	public Rint PowerLevelModifier = new Rint( 0, 0 );

	[JsonProperty("TextSuccess")]
	public string TextSuccess = String.Empty;

	[JsonProperty("TextFailure")]
	public string TextFailure = String.Empty;

	[JsonProperty("ForcedLoot")]
	public TemplateItemLot ForcedLoot = new TemplateItemLot();

	[JsonProperty("ForcedConsequence")]
	public TemplateId ForcedConsequence = new TemplateId(ETemplateType.Consequence, string.Empty);
	
	
	public TChoice()
	{
	}
	
	
	public DChoice GenerateData()
	{
		return new DChoice( this );
	}
}
