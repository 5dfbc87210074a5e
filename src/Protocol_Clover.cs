/// <summary>
/// Reply of the gift commands (getsendclover, getclover, sendrequestback): clovers and friend points now.
/// </summary>
public class Protocol_Clover
{
	public int		ret;
	public int		clover;
	public int		fp;
}
