/// <summary>
/// Same names as EDangerLevel, but the values run from zero to four rather than being powers of
/// two.
/// </summary>
public enum EChoiceState
{
	Cakewalk,
	Safe,
	Risky,
	Dangerous,
	Impossible
}
