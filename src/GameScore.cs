/*
 * Holds one player's score entry and packs its extra fields into a string. The string is 'a', a
 * three-digit best animal, a three-digit kill count, and one clover character ('x' means no
 * clover; '0' is written otherwise), then a free comment.
 */
using System.Xml.Serialization;

public class GameScore
{
	public UserProfile _user;
	public int _grade;
	public double _score;
	public string _extraData;
	public string _comment;
	public BlockType _bestAnimal;
	public bool _reveiveClover = true;
	public int _enemyKillCount;
	public GameScore()
	{
	}

	public void SetExdataInfo(string in_data)
	{
		this._extraData = string.Empty;
		this._comment = string.Empty;
		this._bestAnimal = BlockType.eNone;
		this._reveiveClover = true;
		this._enemyKillCount = 0;
		// Fields are reset first, so input shorter than eight characters or not starting with 'a'
		// leaves the defaults and an empty _extraData.
		if (in_data.Length < 8 || in_data[0] != 'a')
		{
			return;
		}
		this._extraData = in_data;
		// For "a005012xhi" this gives best animal 5, kill count 12, clover false and comment "hi".
		// A field that fails to parse keeps its default.
		string value = in_data.Substring(1, 3);
		int bestAnimal = 0;
		if (int.TryParse(value, out bestAnimal))
		{
			this._bestAnimal = (BlockType)bestAnimal;
		}
		value = in_data.Substring(4, 3);
		int enemyKillCount = 0;
		if (int.TryParse(value, out enemyKillCount))
		{
			this._enemyKillCount = enemyKillCount;
		}
		value = in_data.Substring(7, 1);
		if (value == "x")
		{
			this._reveiveClover = false;
		}
		else
		{
			this._reveiveClover = true;
		}
		if (8 < in_data.Length)
		{
			this._comment = in_data.Substring(8);
		}
	}

	public string GetExdataInfo()
	{
		string text = "a";
		text += string.Format("{0:D3}", (int)this._bestAnimal);
		text += string.Format("{0:D3}", this._enemyKillCount);
		if (!this._reveiveClover)
		{
			text += 'x';
		}
		else
		{
			text += '0';
		}
		if (this._comment != null && 0 < this._comment.Length)
		{
			text += this._comment;
		}
		return text;
	}
}
