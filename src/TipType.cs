/// <summary>
/// Distinct from TipLoadType despite the shared names, so converting needs casts.
/// </summary>
public enum TipType
{
    BlockUpgrade, AnimalBlock, ItemShopOpen,
}
