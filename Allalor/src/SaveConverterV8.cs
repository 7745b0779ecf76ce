/*
 * Copies settings stored in the save into live modules, namely the language and the music and
 * effects volumes, and empties both scheduled local notification collections.
 */
using System;

/// <summary>
/// Upgrade save version from CheckPoint v0.12.x
/// </summary>
public class SaveConverterV8 : ISaveConverter
{
	/// <summary>
	/// Update GameState
	/// </summary>
	/// <param name="a_GameStateToConvert">Game State</param>
	public void Convert(ref GameState a_GameStateToConvert) 
	{
		if (!string.IsNullOrEmpty (a_GameStateToConvert.m_Language)) {
			// The parse ignores case, and a null or empty language leaves the current language
			// unchanged.
			LocalizationDriverExtension.Language = (ELanguage)Enum.Parse (typeof(ELanguage), a_GameStateToConvert.m_Language, true);
		}
		// The music volume from the save feeds the module's VolumeSound.
		Manager.ConfigModule.VolumeSound = a_GameStateToConvert.m_VolumeMusic;		
		Manager.ConfigModule.VolumeSfx = a_GameStateToConvert.m_VolumeSfx;
		
		// Each collection is cleared only if it exists; a null one is left null.
		if (a_GameStateToConvert.m_ObsoleteScheduldedLocalNotifs != null) {
			a_GameStateToConvert.m_ObsoleteScheduldedLocalNotifs.Clear ();
		}
		if (a_GameStateToConvert.m_ScheduldedLocalNotifs != null) {
			a_GameStateToConvert.m_ScheduldedLocalNotifs.Clear ();
		}
	}
	
}
