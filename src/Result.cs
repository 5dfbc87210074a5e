/// <summary>
/// Result codes of CommandManager callbacks; COMMAND_END is a command the server finished (1).
/// </summary>
public enum Result
{
	COMMAND_END = 1,
}
