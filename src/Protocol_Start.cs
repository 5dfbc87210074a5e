using System.Collections.Generic;

/// <summary>
/// Reply of startgame_.php: the game-start events of this round.
/// </summary>
public class Protocol_Start
{
	public int		ret;
	public List<Protocol_StartEvent>	type = new List<Protocol_StartEvent>();
}
