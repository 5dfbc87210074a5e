/// <summary>
/// eIdle is 0, so a freshly created value starts idle.
/// </summary>
public enum BlockState
{
    eIdle, eSelected, ePang, eDeltaPang, eBomb, eBombSuper, eRainbow,
    eNone = eIdle,      // GameManager's name for eIdle
}
