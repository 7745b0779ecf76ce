using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Convertor to reset the energy stats of all existing Shuttles
/// </summary>
public class SaveConverterV3 : ISaveConverter
{
	public void Convert(ref GameState a_GameStateToConvert) 
	{	
		// FindAll returns a separate list, so removing from m_TimedActionList inside the loop does
		// not break the enumeration.
		List<BaseTimedAction> _cooldownShuttleActions = a_GameStateToConvert.m_TimedActionList.FindAll(aX => aX is ShuttleCooldownAction);

		//Remove timeAction related to the cooldown
		foreach(BaseTimedAction _baseTimeActions in _cooldownShuttleActions)
		{
			ShuttleCooldownAction _cooldownAction = _baseTimeActions as ShuttleCooldownAction;

			if(_cooldownAction != null)
			{
				a_GameStateToConvert.m_TimedActionList.Remove(_baseTimeActions);
			}
		}


		//Apply modif on Shuttle's BaseStat and BonusStat
		foreach(BaseItem _baseItem in a_GameStateToConvert.m_ItemList)
		{		
			if(_baseItem is Shuttle)
			{
				Shuttle _shuttle = (Shuttle) _baseItem;

				//Change the Energy, Remove the old one, Add the new one.
				string _shuttleTemplateIdStr = _shuttle.GetData<DShuttle>().TemplateId.Id;
				TShuttle _shuttleTemplate = TemplateConfig.GetShuttle(_shuttleTemplateIdStr);

				// MaxEnergy is taken from the template's base Energy stat, and current energy is
				// refilled to match it.
				_shuttle.Data.MaxEnergy = (int)_shuttleTemplate.GetBaseStatValue(ECharacteristic.Energy).Total;
				_shuttle.Data.Energy = _shuttle.Data.MaxEnergy; //set the shuttle at maxEnergy
				// Removing the old stat before adding the new one leaves exactly one Energy base
				// stat, generated from the template.
				_shuttle.Data.BaseStatList.RemoveAll(aX => aX.Type == ECharacteristic.Energy);
				TBaseCharacteristic _newEnergyStat = _shuttleTemplate.BaseStatList.Find(aX => aX.Type == ECharacteristic.Energy);
				_shuttle.Data.BaseStatList.Add(_newEnergyStat.GenerateData());

				//Change the bonus stat
				//remove the two characteristics and add them from the template
				_shuttle.Data.BonusStatList.RemoveAll(aX => aX.Type == ECharacteristic.EnergyRegenerate || aX.Type == ECharacteristic.EnergySaving);
				for(int i = 0; i < _shuttleTemplate.BonusStatList.Count ; i++)
				{
					if(_shuttleTemplate.BonusStatList[i].Type == ECharacteristic.EnergyRegenerate)
					{
						DBaseCharacteristic _newRegenStat = _shuttleTemplate.BonusStatList[i].GenerateData();
						_shuttle.Data.BonusStatList.Add(_newRegenStat);
					}
					else if(_shuttleTemplate.BonusStatList[i].Type == ECharacteristic.EnergySaving)
					{
						DBaseCharacteristic _newEnergyStat2 = _shuttleTemplate.BonusStatList[i].GenerateData();
						_shuttle.Data.BonusStatList.Add(_newEnergyStat2);
					}
				}
				// A regen action is created only when none already references this shuttle, which
				// avoids duplicates.
				BaseTimedAction _regenAction = a_GameStateToConvert.m_TimedActionList.Find(aX => aX is RegenEnergyAction && ((RegenEnergyAction)(aX)).Shuttle == _shuttle);
				if(_regenAction == null)
				{
					_shuttle.CreateRegenEnergyAction();
				}
			}
			
			// Update AI Skill level. Remove potential level issues due to tutorial skip
			else if (_baseItem is Agent)
			{
				Agent _agent = (Agent)_baseItem;
				List<DSkill> _skillList = _agent.GetNotEquipmentSkills ();
				for(int i = 0 ; i < _skillList.Count ; ++i)
				{
					// Skill levels are capped at SkillMaxLevel and lower levels are kept. For
					// example, level 7 with a cap of 5 becomes 5.
					_skillList[i].Level = Mathf.Min(_skillList[i].Level, TemplateConfig.AgencyConfig.SkillMaxLevel);
				}
			}
		}
	}
}
