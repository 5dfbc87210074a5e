/// <summary>
/// Ten view identifiers valued 0 to 9; eRank is the default.
/// </summary>
public enum ViewType
{
    eRank, eOption, eInvite, eResult, eItemShop, eItemShopA, eItemShopB, eGift, eCherryShop, eCloverShop,
}
