/// <summary>
/// Matches BlockAttribute1 value for value; converting between them needs a cast.
/// </summary>
public enum BlockAttribute2
{
    eNone, eRabbit
}
