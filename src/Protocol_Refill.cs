/// <summary>
/// Reply of refill.php: the clover count now.
/// </summary>
public class Protocol_Refill
{
	public int		ret;
	public int		clover;
}
