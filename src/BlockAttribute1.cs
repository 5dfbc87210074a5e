/// <summary>
/// Same values as BlockAttribute2, but a distinct type needing explicit casts.
/// </summary>
public enum BlockAttribute1
{
    eNone, eRabbit
}
