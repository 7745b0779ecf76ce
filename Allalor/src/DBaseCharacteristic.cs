/*
 * Holds one characteristic, which is a stat type, a value and a percent flag, plus an optional
 * bonus skill. It is built either from explicit arguments or from a TBaseCharacteristic template.
 * Readers get the value through GetValue, which clamps it between the global min and max caps for
 * its type. The formatted string and DCharacteristic's sums use that clamped value, while IsCapped
 * checks the raw stored value.
 */
using System;
using UnityEngine;
using Newtonsoft.Json;

public class DBaseCharacteristic : ICharacteristicDecorator
{
	[JsonProperty("BonusSkill")]
	public DSkill BonusSkill;
	
	
	public DBaseCharacteristic() {}
	
	
	public DBaseCharacteristic( ECharacteristic aType, bool aIsPercent, float aValue, DSkill aSkill = null )
	{
		Type = aType;
		Value = aValue;
		IsPercent = aIsPercent;
		BonusSkill = aSkill;
	}
	
	
	public DBaseCharacteristic( TBaseCharacteristic aTemplate )
	{
		Type = aTemplate.Type;
		Value = aTemplate.Value;
		IsPercent = aTemplate.IsPercent;
		
		//Bonus skill need special process
		if( Type == ECharacteristic.AugmentSkill || Type == ECharacteristic.GiveSkill )
		{
			// For skill-granting types the template value is truncated to int for the third
			// argument (2.7 becomes 2), and the rolled skill is marked as coming from equipment.
			BonusSkill = TSkillRollTable.GenerateOneRandomSkill( string.Empty, aTemplate.Rarity, (int)aTemplate.Value );
			BonusSkill.IsFromEquipment = true;
        }
	}
	
	
	[JsonProperty( "type" )]
	public ECharacteristic Type { get; private set; }
	
	[JsonProperty( "value" )]
	public float Value { get; private set; }
	
	[JsonProperty( "ispercent" )]
	public bool IsPercent { get; private set; }
	
	
	public virtual BaseCharacteristicDecorator CreateDecorator()
	{
		return new BaseCharacteristicDecorator( this );
	}
	
	public bool IsCapped
	{
		get
		{
			// Uses the unclamped value, so a stored value above the cap also counts as capped.
			return Value >= TemplateConfig.GlobalConfig().GetStatMaxCap( Type );
		}
	}
	
	public float GetValue()
	{
		return Mathf.Clamp( this.Value, TemplateConfig.GlobalConfig().GetStatMinCap( Type ), TemplateConfig.GlobalConfig().GetStatMaxCap( Type ) );
	}
	
	public string GetValueFormattedString()
	{
		if( IsPercent )
		{
			// P0 multiplies by 100 and rounds to whole percent, so 0.25 is shown as 25 percent.
			return string.Format(@"{0:P0}", GetValue());
		}
		return string.Format("+{0}", GetValue());
	}
}
