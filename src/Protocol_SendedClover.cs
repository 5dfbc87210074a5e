/// <summary>
/// Reply of listcloverx.php: the clovers this player sent; each element gives the friend (fsno)
/// and the send time (ts), the fields Protocol_CloverList_ already has.
/// </summary>
public class Protocol_SendedClover
{
	public int		ret;
	public Protocol_CloverList_[]	data;
}
