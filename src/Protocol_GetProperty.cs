/// <summary>
/// Reply of getproperty.php: paid (jewel, coin, clover) and free (fjewel, fcoin, fclover) balances.
/// The shops' trades (buycherry.php, buyclover.php) answer the balances after the trade in jewel,
/// coin and clover.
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
