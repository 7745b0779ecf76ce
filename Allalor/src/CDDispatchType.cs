/// <summary>
/// Two values, COMMAND as zero and REPORT as one; a default instance holds COMMAND.
/// </summary>
public enum CDDispatchType
{
	COMMAND,
	REPORT
}
