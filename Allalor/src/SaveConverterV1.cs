/*
 * Converts each saved race entry found in the item list into race data stored in the game state's
 * race dictionary, then drops the old entry from the item list.
 */
using System.Collections.Generic;

/// <summary>
/// Convertor changing RaceInfoSave to Race data in Game State
/// </summary>
public class SaveConverterV1 : ISaveConverter
{
	public void Convert(ref GameState a_GameStateToConvert) 
	{
		List<BaseItem> _itemList = a_GameStateToConvert.m_ItemList;
		// Walks backwards so RemoveAt(i) doesn't shift the entries still to visit.
		for (int i = _itemList.Count-1; i >= 0; --i)
		{
			// Exact type match, so subclasses of RaceInfoSave stay in the list.
			if (_itemList[i].GetType() == typeof(RaceInfoSave))
			{
				RaceInfoSave _raceSave = _itemList[i] as RaceInfoSave;
				// The float reputation is cast to int, which truncates it, and the node use count
				// restarts at zero.
				DRace _raceData = new DRace
				{
					Reputation = (int)_raceSave.m_Reputation,
					YearOfDiscovery = _raceSave.m_YearOfDiscory,
					Level = _raceSave.m_RaceLevel,
					NodeUseCount = 0,
					NextReward = _raceSave.m_NextReward,
					QtyNextReward = _raceSave.m_QtyNextReward,
					TemplateId = _raceSave.Data.TemplateId,
					Name = _raceSave.Data.Name,
					IsDiscovered = true
				};
				a_GameStateToConvert.m_RaceDict.Add(_raceData.Id, new Race(_raceData));
				a_GameStateToConvert.m_ItemList.RemoveAt(i);
			}
		}
	}

}
