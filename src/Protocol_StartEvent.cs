/// <summary>
/// One game-start event: etype 1 cherry multiplier, 2 exp multiplier, 3 blueberry event;
/// evalue is the multiplier.
/// </summary>
public class Protocol_StartEvent
{
	public int		etype;
	public float	evalue;
}
