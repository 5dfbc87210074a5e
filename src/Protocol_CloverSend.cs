/// <summary>
/// Reply of sendclover.php: sent is 0 when the clover went out, otherwise the time of the
/// earlier send; clovers and friend points now.
/// </summary>
public class Protocol_CloverSend
{
	public int		ret;
	public int		sent;
	public int		clover;
	public int		fp;
}
