/// <summary>
/// Round states; eNone is last at 4, so the zero default is eStart.
/// </summary>
public enum GameState
{
	eStart, ePlay, eStop, eEnd, eNone,
}
