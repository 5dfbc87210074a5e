/// <summary>
/// A player (me or a LINE friend): HSP member number (-1 for a friend without a game account),
/// LINE MID, display name, photo URL, and this week's and all-time ranking scores (null until loaded).
/// </summary>
public class UserProfile
{
	public long		_memberNo;
	public string		_mid;
	public string		_displayName;
	public string		_photoURL;
	public GameScore	_score;			// this week
	public GameScore	_totalScore;	// all time
}
