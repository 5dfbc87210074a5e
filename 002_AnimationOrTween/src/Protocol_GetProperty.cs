/// <summary>
/// Reply of getproperty.php: paid (jewel, coin, clover) and free (fjewel, fcoin, fclover) balances.
/// </summary>
public class Protocol_GetProperty
{
	public int		ret;
	public int		jewel;
	public int		coin;
	public int		clover;
	public int		fjewel;
	public int		fcoin;
	public int		fclover;
}
