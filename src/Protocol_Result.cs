/// <summary>
/// Reply of setresult_.php: level-up cherry reward and the result event type.
/// </summary>
public class Protocol_Result
{
	public int		ret;
	public int		rew;
	public int		type;
}
