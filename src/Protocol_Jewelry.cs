/// <summary>
/// Reply of getjewel.php: the gem count after a purchase.
/// </summary>
public class Protocol_Jewelry
{
	public int		ret;
	public int		jewel;
}
