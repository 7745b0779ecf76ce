using System;

/// <summary>
/// Convertor resetting save if it's too old (still use entertainment notifications)
/// </summary>
public class SaveConverterV5 : ISaveConverter
{
	public void Convert(ref GameState a_GameStateToConvert) 
	{
		// The sequence is restarted before the check, because the check reads
		// m_CompletedTutorials.
		Manager.Tutorial.RestartCurrentTutorialSequence(ref a_GameStateToConvert);
		// With no completed tutorials, the save is deleted and replaced. Only the Game Center
		// signed flag carries over.
		if (a_GameStateToConvert.m_CompletedTutorials.Count == 0)
		{
			bool _gcSigned = a_GameStateToConvert.m_GameCenterSigned;
			Manager.Save.DeleteSave();
			a_GameStateToConvert = new GameState(true);
			a_GameStateToConvert.m_FirstTimePlayed = true;
			a_GameStateToConvert.m_GameCenterDismissed = true;
			a_GameStateToConvert.m_GameCenterSigned = _gcSigned;
		}
	}
}
