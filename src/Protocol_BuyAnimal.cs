/// <summary>
/// Reply of buyanib.php: the animal bought (BlockType number) and its upgrade level.
/// </summary>
public class Protocol_BuyAnimal
{
	public int		ret;
	public int		ano;
	public int		upg;
}
