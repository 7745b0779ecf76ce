/*
 * Strips every timed action whose exact type is GridRaceTensionAction, iterating backwards so
 * removals keep the remaining indices valid.
 */
using System.Collections.Generic;

/// <summary>
/// Convertor removing <code>GridRaceTensionAction</code> timed actions
/// </summary>
public class SaveConverterV2 : ISaveConverter
{
	public void Convert(ref GameState a_GameStateToConvert) 
	{
		List<BaseTimedAction> _actionList = a_GameStateToConvert.m_TimedActionList;
		for(int i = _actionList.Count -1; i >= 0 ; --i)
		{
			if(_actionList[i].GetType() == typeof(GridRaceTensionAction))
			{
				a_GameStateToConvert.m_TimedActionList.RemoveAt(i);
			}
		}
	}

}
