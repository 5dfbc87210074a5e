/// <summary>
/// Four loading tip kinds valued 0 to 3; BlockUpgrade is the default.
/// </summary>
public enum TipLoadType
{
	BlockUpgrade, AnimalBlock, Mission, Blueberry,
}
