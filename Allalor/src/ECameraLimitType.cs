/// <summary>
/// Two values; Tutorial is zero, so an unset field holds Tutorial.
/// </summary>
public enum ECameraLimitType
{
	Tutorial,
	Default
}
