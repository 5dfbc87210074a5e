/// <summary>
/// Six neighbour directions of a block; the trailing eNum equals 6, their count.
/// </summary>
public enum CloseBlock
{
    eUp, eDown, eRightUp, eRightDown, eLeftUp, eLeftDown, eNum,
}
