/*
 * Drops items whose template id no longer exists in the config, then restarts the current tutorial
 * sequence. If no tutorial is completed afterwards, it deletes the save and swaps in a fresh game
 * state that keeps only the GameCenter signed flag.
 */
using System;

/// <summary>
/// Convertor removing items without template and resetting save if it's too old
/// </summary>
public class SaveConverterV6 : ISaveConverter
{
	public void Convert(ref GameState a_GameStateToConvert) 
	{
		for (int i = a_GameStateToConvert.m_ItemList.Count - 1; i >= 0; i--)
		{
			if (!TemplateConfig.ItemExist(a_GameStateToConvert.m_ItemList[i].GetData().TemplateId.Id))
			{
				a_GameStateToConvert.m_ItemList.RemoveAt(i);
			}
		}
		
		Manager.Tutorial.RestartCurrentTutorialSequence(ref a_GameStateToConvert);
		if (a_GameStateToConvert.m_CompletedTutorials.Count == 0)
		{
			bool _gcSigned = a_GameStateToConvert.m_GameCenterSigned;
			Manager.Save.DeleteSave();
			// Assigning through ref replaces the caller's game state object.
			a_GameStateToConvert = new GameState(true);
			a_GameStateToConvert.m_FirstTimePlayed = true;
			a_GameStateToConvert.m_GameCenterDismissed = true;
			a_GameStateToConvert.m_GameCenterSigned = _gcSigned;
		}
	}
	
}
