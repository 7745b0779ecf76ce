/*
 * Container data that rolls three lists from a TCharacteristic template: base stats, bonus stats
 * and bonus skills. Each entry is made by the matching template entry's GenerateData. Each lookup
 * method sums the clamped values of every entry of one type in one list, and flat and percent
 * entries are added together. TCharacteristic's own lookups keep flat and percent apart.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

[Serializable]
[JsonObject( MemberSerialization.OptIn )]
[Beebyte.Obfuscator.Skip]
public class DCharacteristic : DContainer
{
	[JsonProperty( "baseStatList" )]
	public List<DBaseCharacteristic> BaseStatList;

	[JsonProperty( "bonusStatList" )]
	public List<DBaseCharacteristic> BonusStatList;

    [JsonProperty( "bonusSkillList" )]
    public List<DBaseCharacteristic> BonusSkillList;

    public DCharacteristic() 
	{
	}
	
	
	public DCharacteristic( TCharacteristic aTemplate ) : base( aTemplate )
	{
		BaseStatList = new List<DBaseCharacteristic>();
		for( int i = 0; i < aTemplate.BaseStatList.Count; i++ )
		{
			BaseStatList.Add( aTemplate.BaseStatList[i].GenerateData() );
		}
		
		BonusStatList = new List<DBaseCharacteristic>();
		for( int i = 0; i < aTemplate.BonusStatList.Count; i++ )
        {
			BonusStatList.Add( aTemplate.BonusStatList[i].GenerateData() );
		}

        BonusSkillList = new List<DBaseCharacteristic>();
        for (int i = 0; i < aTemplate.BonusSkillList.Count; i++)
        {
            BonusSkillList.Add(aTemplate.BonusSkillList[i].GenerateData());
        }
    }
	
	
	public float GetBaseStatValue( ECharacteristic aType )
	{
		// Each entry is clamped before summing, so two entries each at a cap of 10 give 20. When
		// no entry matches, the result is 0.
		return BaseStatList.Where(t => t.Type == aType).Sum(t => t.GetValue());
	}


    public float GetBonusStatValue( ECharacteristic aType )
    {
        return BonusStatList.Where(t => t.Type == aType).Sum(t => t.GetValue());
    }


    public float GetBonusSkillValue( ECharacteristic aType )
    {
        return BonusSkillList.Where(t => t.Type == aType).Sum(t => t.GetValue());
    }
}
