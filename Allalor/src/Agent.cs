/*
 * Defines an agent: an equippable item that keeps its own skills plus the skills its equipment
 * gives or augments. Rolling sets the rarity, then a weighted power stat, then skills from the
 * tier's roll table, then counts the agent equipment slots. Equip and Unequip keep the two
 * equipment skill lists in step with the equipped items and broadcast AGENT_SKILL_UPDATE on each
 * change. Each agent is registered as a command listener when it is built. OnCommand filters on
 * the agent in the first parameter so that only the targeted agent changes its skills.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Allalor.Igloo;
using Newtonsoft.Json;
using UnityEngine;
using Random = UnityEngine.Random;

#region Agent

[JsonObject(MemberSerialization.OptIn)]
[Beebyte.Obfuscator.Skip]
public class Agent : CharacteristicContainerEquipable, ICDCommandListener
{
	/// <summary>
	/// Not a JsonProperty on an opt-in class, so it is never saved; UpdateNumberOfEquipement
	/// recounts it after rolling and after a load.
	/// </summary>
	private int m_AgentEquipmentSlotCount;

	/// <summary>
	/// Holds one entry per skill id, filled when equipment with an AugmentSkill bonus is equipped;
	/// levels here add to the agent's own skill level.
	/// </summary>
	[JsonProperty("SkillAugmentedFromEquipment")]
	public List<DSkill> SkillAugmentedFromEquipment = new List<DSkill>();
	/// <summary>
	/// Holds one entry per skill id, filled when equipment with a GiveSkill bonus is equipped.
	/// </summary>
	[JsonProperty("SkillGivenFromEquipment")]
	public List<DSkill> SkillGivenFromEquipment = new List<DSkill>();

	#region Construction

	public Agent()
	{
		// Every agent receives every dispatched command, so each OnCommand case checks that the
		// agent in m_Params[0] is this one.
		Manager.CDCore.Register(this);
	}

	public Agent( DItem aBaseItemData )
		: base( aBaseItemData )
	{
		Manager.CDCore.Register(this);
	}

	#endregion

	#region Properties

	public string AgentName
	{
		get
		{
			return GetData<DAgent>().Name;
		}
		set
		{
			GetData<DAgent>().Name = value;
		}
	}

	public string RaceId
	{
		get
		{
			return GetData<DAgent>().RaceId;
		}
	}

	public int SkillFromEquip => 1;

	public int MaxCrewSize
	{
		get
		{
			// The cast truncates toward zero, so a CrewSize total of 4.9 gives 4.
			return (int)GetTotalStat( ECharacteristic.CrewSize ).Total;
		}
	}

	public int NumberOfSkill
	{
		get
		{
			return GetData<DAgent>().Skills.Count;
		}
	}

	public int AgentEquipmentSlotCount => m_AgentEquipmentSlotCount;

	public TrainingAction TrainingAction
	{
		get
		{
			// Returns the timed action of type TrainingAction whose AgentId is this agent's
			// UniqueId.
			return (TrainingAction)Manager.TimedAction.Find( aX =>
			{
				return aX is TrainingAction && ((TrainingAction)aX).AgentId == UniqueId;
			});
		}
	}

	#endregion

	#region Public methods

	/// <summary>
	/// Picks a race, then one of that race's agent templates with equal odds, creates the item
	/// through the inventory, sets the rarity and rolls all stats.
	/// </summary>
	public static Agent CreateRandomAgent( ERarity aRarity )
	{
		Race race = Manager.Race.RollNewAgentRace();
		List<TemplateId> templateIds = TemplateConfig.GetRace( race.Data.Id ).AgentTemplates;

		// The integer overload excludes the upper bound, so the index falls between 0 and Count -
		// 1.
		int randomIndex = UnityEngine.Random.Range( 0, templateIds.Count );
		TAgentRandom templateAgentRandom = TemplateConfig.GetAgentRandom( templateIds[randomIndex].Id );

		Agent agent = Manager.Inventory.Create( templateAgentRandom ) as Agent;

		agent.GetData().Rarity = aRarity;
		agent.RollStats();

		return agent;
	}

	public void RollAgentTier( ERollRarityMethod aMethod )
	{
		// Sets a rarity rolled by the given method, then rerolls power, skills and slot count for
		// that rarity.
		DAgent data = (DAgent)m_ItemData;

		data.Rarity = TAgentTier.RollAgentRarity( aMethod );

		RollStats();
	}

	public void RollAgentTier( ERarity aRarity )
	{
		DAgent data = (DAgent)m_ItemData;

		data.Rarity = aRarity;

		RollStats();
	}

	public void RollStats()
	{
		// The order matters: the tier table for the current rarity supplies both the power weights
		// and the skill roll table.
		DAgent agentData = (DAgent)m_ItemData;
		TAgentTier agentTierTable = TemplateConfig.GetAgentTier( agentData.Rarity );

		RollPowerLevel( agentData, agentTierTable );

		TSkillRollTable.RollSkills( this,
				RaceId,
				TemplateConfig.GetSkillRollTable( agentTierTable.SkillRollTable.Id ) );


		UpdateNumberOfEquipement();
	}

	/// <summary>
	/// Weighted pick over the tier's power ranges. With weights 2, 3 and 5 the sum is 10; a pivot
	/// of 4.2 passes the running total 2, stops at 5 and so picks the second range. The result is
	/// then a random integer from that range. An empty list leaves the power at 0.
	/// </summary>
	public void RollPowerLevel( DAgent aDAgent, TAgentTier aAgentTierTable, bool rerollPowerLevel = false )
	{
		TBaseCharacteristic templatePower = new TBaseCharacteristic { Type = ECharacteristic.Power, Value = 0f };

		float lowerBound = 0f;
		float upperBound = aAgentTierTable.WeightedPowersList.Sum( item => item.Weight );

		float pivot = Random.Range( lowerBound, upperBound );


		for( int i = 0; i < aAgentTierTable.WeightedPowersList.Count; i++ )
		{
			WeightedPowerRange weightedPower = aAgentTierTable.WeightedPowersList[i];

			lowerBound += weightedPower.Weight;

			if( pivot <= lowerBound )
			{
				templatePower.Value = weightedPower.Value.GetRandomInt();
				break;
			}
		}
		templatePower.IsPercent = false;

		// A first roll appends a Power entry. A reroll replaces only the first Power entry found,
		// and adds nothing if there is none.
		if( rerollPowerLevel == false )
		{
			aDAgent.BaseStatList.Add( new DBaseCharacteristic( templatePower ) );
		}
		else
		{
			for( int i = 0, c = aDAgent.BaseStatList.Count; i < c; i++ )
			{
				if( aDAgent.BaseStatList[i].Type == ECharacteristic.Power )
				{
					aDAgent.BaseStatList[i] = new DBaseCharacteristic( templatePower );
					break;
				}
			}
		}
	}

	public override BaseItem Create( DItem aBaseItemData )
	{
		return new Agent( aBaseItemData );
	}

	public override void Equip( BaseContainerEquipable aEquipable, int aIndex )
	{
		// Skills are registered before base.Equip places the item.
		EquipSkillsInEquipment( aEquipable );
		base.Equip( aEquipable, aIndex );
	}

	public override void Unequip( int aSlots )
	{
		// Equipment skills are removed while the item is still in the slot, before base.Unequip
		// clears it.
		if( EquippedItemArray != null && m_EquippedItemArray[aSlots].Item != null )
		{
			UnequipSkillsInEquipment( m_EquippedItemArray[aSlots].Item );
		}
		base.Unequip( aSlots );
	}

	/// <summary>
	/// Skips items without characteristics. A skill id that is already listed is not added again,
	/// but the update is still broadcast.
	/// </summary>
	public void EquipSkillsInEquipment( BaseContainerEquipable aItem )
	{
		var container = aItem as CharacteristicContainerEquipable;

		if( container == null )
		{
			return;
		}

		foreach( DBaseCharacteristic data in container.GetData<DCharacteristic>().BonusSkillList )
		{
			if( data.Type == ECharacteristic.GiveSkill )
			{
				if( SkillGivenFromEquipment.Find( x => x.Id == data.BonusSkill.Id ) == null )
				{
					SkillGivenFromEquipment.Add( data.BonusSkill );
				}

				Manager.CDCore.BroadcastReport( CDDispatchId.AGENT_SKILL_UPDATE, this, data.BonusSkill );
			}
			else if( data.Type == ECharacteristic.AugmentSkill )
			{
				if( SkillAugmentedFromEquipment.Find( x => x.Id == data.BonusSkill.Id ) == null )
				{
					SkillAugmentedFromEquipment.Add( data.BonusSkill );
				}

				Manager.CDCore.BroadcastReport( CDDispatchId.AGENT_SKILL_UPDATE, this, data.BonusSkill );
			}
		}
	}

	/// <summary>
	/// An entry is removed only when both the id and the level match the item's bonus. If another
	/// equipped item gives the same kind of bonus for that id, its bonus takes the freed place, so
	/// the skill stays while any source remains.
	/// </summary>
	public void UnequipSkillsInEquipment( BaseContainerEquipable aItem )
	{
		var container = aItem as CharacteristicContainerEquipable;

		if( container == null )
		{
			return;
		}

		foreach( DBaseCharacteristic data in container.GetData<DCharacteristic>().BonusSkillList )
		{
			DSkill skill;

			if( data.Type == ECharacteristic.GiveSkill )
			{
				skill = SkillGivenFromEquipment.Find( x => x.Id == data.BonusSkill.Id && x.Level == data.BonusSkill.Level );

				if( skill != null )
				{
					SkillGivenFromEquipment.Remove( skill );

					// Another equipped item may still give the same skill.
					DSkill remaining = FindSkillInOtherEquipment( aItem, data.Type, skill.Id );
					if( remaining != null )
					{
						SkillGivenFromEquipment.Add( remaining );
					}

					Manager.CDCore.BroadcastReport( CDDispatchId.AGENT_SKILL_UPDATE, this, skill );
				}
			}
			else if( data.Type == ECharacteristic.AugmentSkill )
			{
				skill = SkillAugmentedFromEquipment.Find( x => x.Id == data.BonusSkill.Id && x.Level == data.BonusSkill.Level );

				if( skill != null )
				{
					SkillAugmentedFromEquipment.Remove( skill );

					DSkill remaining = FindSkillInOtherEquipment( aItem, data.Type, skill.Id );
					if( remaining != null )
					{
						SkillAugmentedFromEquipment.Add( remaining );
					}

					Manager.CDCore.BroadcastReport( CDDispatchId.AGENT_SKILL_UPDATE, this, skill );
				}
			}
		}
	}

	/// <summary>
	/// Scans the slots in order, skipping aExcluded and slots that hold no characteristic item.
	/// Returns the first bonus whose type and skill id match, or null.
	/// </summary>
	private DSkill FindSkillInOtherEquipment( BaseContainerEquipable aExcluded, ECharacteristic aType, string aSkillId )
	{
		if( EquippedItemArray == null )
		{
			return null;
		}

		for( int i = 0; i < EquippedItemArray.Length; i++ )
		{
			var other = EquippedItemArray[i].Item as CharacteristicContainerEquipable;

			if( other == null || other == aExcluded )
			{
				continue;
			}

			foreach( DBaseCharacteristic data in other.GetData<DCharacteristic>().BonusSkillList )
			{
				if( data.Type == aType && data.BonusSkill.Id == aSkillId )
				{
					return data.BonusSkill;
				}
			}
		}

		return null;
	}

	public void AddSkill( DSkill aSkill )
	{
		GetData<DAgent>()
				.Skills
				.Add( aSkill );

		Manager.CDCore.BroadcastReport( CDDispatchId.AGENT_SKILL_UPDATE, this, aSkill );
	}

	/// <summary>
	/// Returns the stored list itself, so changes to it change the agent's data.
	/// </summary>
	public List<DSkill> GetNotEquipmentSkills()
	{
		return GetData<DAgent>().Skills;
	}

	public List<DSkill> GetEquipmentSkills()
	{
		return SkillGivenFromEquipment;
	}

	public DSkill GetEquipmentSkill( string aSkillId )
	{
		return SkillGivenFromEquipment.Find( x => x.Id == aSkillId );
	}

	/// <summary>
	/// With aIncludeEquipment only the given list is checked; augmented skills never count as
	/// owned.
	/// </summary>
	public bool HasSkill( string aSkillId, bool aIncludeEquipment = false )
	{
		if( aIncludeEquipment && SkillGivenFromEquipment.Find( x => x.Id == aSkillId ) != null )
		{
			return true;
		}

		List<DSkill> skills = GetData<DAgent>().Skills;
		return skills.Find( x => x.Id == aSkillId ) != null;
	}

	/// <summary>
	/// With aIncludeBonus, an owned skill comes back as a copy whose level adds only the augment
	/// bonuses (own level 3 plus augment 1 gives 4). An unowned skill falls back to the stored
	/// equipment-given entry. Without the flag, the stored skill itself is returned, so changing
	/// its Level changes the agent.
	/// </summary>
	public DSkill GetSkill( string aSkillId, bool aIncludeBonus = false )
	{
		List<DSkill> skills = GetData<DAgent>().Skills;

		DSkill result = skills.Find( x => x.Id == aSkillId );

		if( aIncludeBonus )
		{
			if( result != null )
			{
				result = new DSkill( result );
				result.Level += GetSkillBonusFromEquipment( aSkillId, true );
			}
			else
			{
				result = GetEquipmentSkill( aSkillId );
			}
		}

		return result;
	}

	/// <summary>
	/// Sums the levels of matching entries: given level 2 and augment level 1 give 3, or 1 with
	/// aOnlyAugment.
	/// </summary>
	public int GetSkillBonusFromEquipment( string aSkillId, bool aOnlyAugment = false )
	{
		int result = 0;

		if( !aOnlyAugment )
		{
			foreach( DSkill skill in SkillGivenFromEquipment )
			{
				if( skill.Id == aSkillId )
				{
					result += skill.Level;
				}
			}
		}

		foreach( DSkill skill in SkillAugmentedFromEquipment )
		{
			if( skill.Id == aSkillId )
			{
				result += skill.Level;
			}
		}

		return result;
	}

	/// <summary>
	/// Runs only while the count is still zero. A slot counts when its AllowedCategory has the
	/// AgentEquipment flag. An agent without such slots stays at 0 and is recounted on every call.
	/// </summary>
	public void UpdateNumberOfEquipement()
	{
		if( m_AgentEquipmentSlotCount != 0 )
		{
			return;
		}

		for( int i = 0; i < EquippedItemArray.Length; i++ )
		{
			if( (EquippedItemArray[i].AllowedCategory & EItemCategory.AgentEquipment) != 0 )
			{
				++m_AgentEquipmentSlotCount;
			}
		}
	}

	//Only looks the Agent's own skill, doesn't look in equipments
	public int GetSkillSlotsIndex( string aSkillId )
	{
		List<DSkill> skills = GetData<DAgent>().Skills;

		for( int i = 0; i < skills.Count; i++ )
		{
			if( skills[i].Id == aSkillId )
			{
				return i;
			}
		}

		return -1;
	}

	//Only looks the Agent's own skill, doesn't look in equipments
	public void RemoveSkill( string aSkillId )
	{
		List<DSkill> skills = GetData<DAgent>().Skills;

		for( int i = 0; i < skills.Count; i++ )
		{
			if( skills[i].Id == aSkillId )
			{
				skills.RemoveAt( i );
				break;
			}
		}
	}
	#endregion

	public override void OnSaveLoaded()
	{
		base.OnSaveLoaded();

		UpdateNumberOfEquipement();
	}
	
	/// <summary>
	/// For AGENT_INCREASE_SKILL, m_Params[1] is the skill id; GetSkill without bonus returns the
	/// stored skill, so the increment persists.
	/// </summary>
	public void OnCommand(CDDispatch aCDDispatch)
	{
		switch( aCDDispatch.m_DispatchID )
		{
		case CDDispatchId.AGENT_INCREASE_SKILL:

			Agent agent = (Agent)aCDDispatch.m_Params[0];

			if( agent == this )
			{
				DSkill skill = agent.GetSkill( (string)aCDDispatch.m_Params[1] );
				skill.Level += 1;

				Manager.CDCore.BroadcastReport( aCDDispatch.m_DispatchID, this, skill.Id );
				Manager.CDCore.BroadcastReport( CDDispatchId.AGENT_SKILL_UPDATE, this, skill );
			}

			break;
		case CDDispatchId.AGENT_REMOVE_SKILL:

			// Removes the first own skill with the id, then echoes the report with the same
			// parameters.
			if( (Agent)aCDDispatch.m_Params[0] == this )
			{
				this.RemoveSkill( aCDDispatch.m_Params[1] as string );

				Manager.CDCore.BroadcastReport( CDDispatchId.AGENT_REMOVE_SKILL, aCDDispatch.m_Params[0], aCDDispatch.m_Params[1] );
			}

			break;
		case CDDispatchId.AGENT_ROLL_SKILL:

			if( (Agent)aCDDispatch.m_Params[0] == this )
			{
				// Rolls one skill from the current rarity's table using the string in m_Params[1],
				// and always starts it at level 1. AddSkill broadcasts the skill update; the roll
				// report and a save command follow.
				DSkill rolledSkill = TSkillRollTable.RollOneSkill(
						this,
						RaceId,
						TemplateConfig
								.GetAgentTier((m_ItemData as DAgent).Rarity)
								.GetSkillRollTable(),
						(string)aCDDispatch.m_Params[1] );

				rolledSkill.Level = 1;

				this.AddSkill( rolledSkill );

				Manager.CDCore.BroadcastReport( aCDDispatch.m_DispatchID, (Agent)aCDDispatch.m_Params[0], rolledSkill.Id, (string)aCDDispatch.m_Params[1] );
				Manager.CDCore.BroadcastCommand( CDDispatchId.SAVE_GAME );
			}

			break;
		}
	}
}

#endregion
