/// <summary>
/// Eleven values numbered zero to ten; Neutral is ten, after EnergyType6 through EnergyType9.
/// </summary>
public enum EEnergyTypeUI
{
	Knowledge,
	Organic,
	Psychic,
	Radioactive,
	Technology,
	Water,
	EnergyType6,
	EnergyType7,
	EnergyType8,
	EnergyType9,
	Neutral
}
