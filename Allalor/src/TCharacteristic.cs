using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using TypeReferences;

[Serializable]
[JsonObject( MemberSerialization.OptIn )]
public class TCharacteristic : TContainer
{
	[JsonProperty( "baseStatList" )]
	public List<TBaseCharacteristic> BaseStatList = new List<TBaseCharacteristic>();
	
	[JsonProperty( "bonusStatList" )]
	public List<TBaseCharacteristic> BonusStatList = new List<TBaseCharacteristic>();

    [JsonProperty( "bonusSkillList" )]
	public List<TBaseCharacteristic> BonusSkillList = new List<TBaseCharacteristic>();

    public TCharacteristic() : base()
	{
		// Replaces the container default set by the base constructor; the data's own class type
		// is read after this.
		ClassTypeReference = typeof(CharacteristicContainerEquipable);
	}
	
	
	public override DItem GenerateData()
	{
		return new DCharacteristic( this );
	}


    /// <summary>
    /// Flat and percent parts are added separately, base plus bonus.
    /// </summary>
    public StatValue GetStatTotalValue(ECharacteristic aType)
    {
        StatValue lValue = GetBaseStatValue(aType) + GetBonusStatValue(aType);
        return lValue;
    }
	
	
	/// <summary>
	/// Returns total value of aType by adding up all matched stat in base
	/// </summary>
	public StatValue GetBaseStatValue( ECharacteristic aType )
	{
		StatValue rValue = new StatValue();

		for( int i = 0; i < BaseStatList.Count; i++ )
		{
			if( BaseStatList[i].Type == aType )
			{
				// Flat and percent entries go into separate fields. Example: +5 flat and 0.1
				// percent give m_Value 5 and m_Percent 0.1.
				if (!BaseStatList[i].IsPercent)
				{
					// Base stats add the raw Value, while bonus stats below add GetValue().
					rValue.m_Value += BaseStatList[i].Value;
				}
				else
				{
					rValue.m_Percent += BaseStatList[i].Value;
				}
			}
		}
		
		return rValue;
	}


	/// <summary>
	/// Returns total value of aType by adding up all matched stat in bonus
	/// </summary>
	public StatValue GetBonusStatValue( ECharacteristic aType )
	{
		StatValue rValue = new StatValue();

		for( int i = 0; i < BonusStatList.Count; i++ )
		{
			if( BonusStatList[i].Type == aType )
			{
				if (!BonusStatList[i].IsPercent)
				{
					rValue.m_Value += BonusStatList[i].GetValue();
				}
				else
				{
					rValue.m_Percent += BonusStatList[i].GetValue();
				}
			}
		}
		
		return rValue;
	}
	
	
	/// <summary>
	/// Flat and percent entries are summed into one float. Returns 0 when nothing matches.
	/// </summary>
	public float GetBonusSkillValue( ECharacteristic aType )
	{
		float rValue = 0;

		for( int i = 0; i < BonusSkillList.Count; i++ )
		{
			if( BonusSkillList[i].Type == aType )
			{
				rValue += BonusSkillList[i].GetValue();
			}
		}
		
		return rValue;
	}
}
