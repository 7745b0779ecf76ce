/*
 * Choice data built from a TChoice template, with its power level modifier rolled once at
 * creation. Loot and consequences are held as lists, and the single-item accessors return the
 * first entry or null when the list is empty. Only the three JsonProperty fields are serialized
 * under opt-in, so the loot and consequence lists are not saved with the choice. The other
 * properties read straight through to the template.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

[JsonObject( MemberSerialization.OptIn )]
public class DChoice : DBase
{
	[JsonProperty( "powerLevel" )]
	public int PowerLevelModifier;

	[JsonProperty("danger")]
	public EDangerLevel DangerLevel;

	[JsonProperty("riskReward")]
	public RiskReward RiskReward;

	public List<DConsequence> ConsequenceList = new List<DConsequence>();
	private List<TemplateItemLot> m_LootList = new List<TemplateItemLot>();


    public DChoice() {}


	public DChoice( TChoice aTemplate ) : base( aTemplate )
	{
		PowerLevelModifier = aTemplate.PowerLevelModifier.GetRandomValue();
	}


	public TemplateItemLot Loot
	{
		get 
		{
			if( m_LootList.Count > 0 )
			{
				return m_LootList[0];
			}
			return null;
		}
	}

	public List<TemplateItemLot> LootList
	{
		get
		{
			return m_LootList;
		}
	}

	public DConsequence Consequence
	{
		get 
		{
			if( ConsequenceList.Count > 0 )
			{
				return ConsequenceList[0];
			}
			return null;
		}
	}


	public void SetLoot(params TemplateItemLot[] aItemLots)
	{
		// Replaces any earlier loot with new lots copied from each argument's id and quantity, so
		// calling with no arguments clears the loot.
		m_LootList = new List<TemplateItemLot>();
		foreach (TemplateItemLot t in aItemLots)
		{
			m_LootList.Add( new TemplateItemLot( t.TemplateId, t.Quantity ) );
		}
	}


	public bool IsAutoSuccess
    {
        get { return ((TChoice) Template).IsAutoSuccess; } 
    }

    public bool EndsMission
    {
        get { return ((TChoice) Template).EndsMission; } 
    }

	public string RequiredSkill
	{
		get
		{
			return ((TChoice) Template).RequiredSkill.Id;
		}

	}

	public string TextSuccess
	{
		get
		{
			return ((TChoice) Template).TextSuccess;
		}
	}

	public string TextFailure
	{
		get
		{
			return ((TChoice) Template).TextFailure;
		}
	}
}
