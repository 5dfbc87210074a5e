/// <summary>
/// View that opens first: eRanking is 0, the default, and eShop is 1.
/// </summary>
public enum FirstViewType
{
    eRanking, eShop,
}
