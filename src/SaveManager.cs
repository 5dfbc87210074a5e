/*
 * Static wrappers over Unity's PlayerPrefs; because PlayerPrefs has no long type, SetLong stores a
 * long as decimal text and GetLong parses it back.
 */
using UnityEngine;

/// <summary>
/// Local key/value store over PlayerPrefs. A long is kept as its decimal text.
/// </summary>
public class SaveManager
{
	public static bool HasKey(string in_key)
	{
		return PlayerPrefs.HasKey(in_key);
	}

	public static int GetInt(string in_key, int in_default = 0)
	{
		return PlayerPrefs.GetInt(in_key, in_default);
	}

	public static void SetInt(string in_key, int in_value)
	{
		PlayerPrefs.SetInt(in_key, in_value);
	}

	public static long GetLong(string in_key, long in_default)
	{
		long value;
		// A missing key, or stored text that is not a whole long such as "12x", returns
		// in_default.
		return long.TryParse(PlayerPrefs.GetString(in_key, string.Empty), out value) ? value : in_default;
	}

	public static void SetLong(string in_key, long in_value)
	{
		PlayerPrefs.SetString(in_key, in_value.ToString());
	}

	public static void DeleteKey(string in_key)
	{
		PlayerPrefs.DeleteKey(in_key);
	}

	public static void DeleteAll()
	{
		PlayerPrefs.DeleteAll();
	}

	public static void Save()
	{
		// Writes pending changes to disk now, rather than waiting for Unity to save them on quit.
		PlayerPrefs.Save();
	}
}
