/// <summary>
/// Item kinds, from eFriendPoint = 0 to eSuperBomb = 4; the numeric values depend on this order.
/// </summary>
public enum ItemType
{
    eFriendPoint, eRainbow, eTime, eSkipBlock, eSuperBomb,
    eChargeFP = eFriendPoint,   // ShopItem's name for the friend-point item
}
