/*
 * Upgrades a loaded GameState in place. It clamps the non-equipment skill levels of every Agent to
 * the configured maximum, removes Scan stats from any item whose data is a DCharacteristic, adds a
 * battery spawn action for each unlocked zone, drops every ExplorationAction and
 * MerchantDiscountAction from the timed actions, and queues a starter kit offer when one is
 * configured.
 */
using UnityEngine;
using System.Collections.Generic;

public class SaveConverterV9 : ISaveConverter
{
    public void Convert(ref GameState a_GameStateToConvert)
    {
        for (int i = 0; i < a_GameStateToConvert.m_ItemList.Count; i++) {
            if (a_GameStateToConvert.m_ItemList[i] is Agent) {
                Agent agent = a_GameStateToConvert.m_ItemList[i] as Agent;

                List<DSkill> skillList = agent.GetNotEquipmentSkills();

                foreach(DSkill skill in skillList)
                {
                    // The level is clamped into 0 to SkillMaxLevel; with a maximum of 10, a level
                    // of 12 becomes 10 and a level of -1 becomes 0.
                    skill.Level = Mathf.Clamp(skill.Level, 0, TemplateConfig.AgencyConfig.SkillMaxLevel);
                }
            }

            if(a_GameStateToConvert.m_ItemList[i].GetData() is DCharacteristic)
            {
                DCharacteristic characteristics = a_GameStateToConvert.m_ItemList[i].GetData() as DCharacteristic;

                // Scan entries are removed from both the bonus and the base stat lists.
                characteristics.BonusStatList.RemoveAll(x => x.Type == ECharacteristic.Scan);
                characteristics.BaseStatList.RemoveAll(x => x.Type == ECharacteristic.Scan);
            }
        }

        foreach(DZone zone in a_GameStateToConvert.m_Zones.Values)
        {
            if (!zone.IsLocked)
            {
                a_GameStateToConvert.m_TimedActionList.Add(BatterySpawnAction.CreateSpawnActionForZone(zone));
            }
        }

        a_GameStateToConvert.m_TimedActionList.RemoveAll(x => x is ExplorationAction);


        // The matching actions are gathered into a separate list first, so the loop below can
        // remove them from m_TimedActionList without changing the list it is iterating.
        List<BaseTimedAction> merchantDiscountActionList = a_GameStateToConvert.m_TimedActionList.FindAll(delegate(BaseTimedAction aX)
                                                                                                     {
            return aX is MerchantDiscountAction;
        });

        foreach (BaseTimedAction action in merchantDiscountActionList)
        {
            MerchantDiscountAction merchantAction = action as MerchantDiscountAction;
            if (merchantAction != null)
            {
                a_GameStateToConvert.m_TimedActionList.Remove(action);
            }
        }

        if(TemplateConfig.GlobalConfig().StartingKit.Id != string.Empty)
        {
            TTransactionStarterKit starterKitTransaction = TemplateConfig.GetTransaction(TemplateConfig.GlobalConfig().StartingKit.Id) as TTransactionStarterKit;
            StarterKitAction starterKitAction = new StarterKitAction(new TTimedAction(starterKitTransaction.OfferDuration, false, true), starterKitTransaction);

            a_GameStateToConvert.m_TimedActionList.Add(starterKitAction);
        }
    }
}
