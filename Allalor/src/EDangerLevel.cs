/// <summary>
/// Values are powers of two from one to thirty-two, so an unset field holds zero, which matches no
/// named member.
/// </summary>
public enum EDangerLevel
{
	Cakewalk = 1,
	Safe = 2,
	Risky = 4,
	Dangerous = 8,
	Impossible = 16,
	None = 32
}
