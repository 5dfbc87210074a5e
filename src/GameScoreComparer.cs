/*
 * Sorts GameScore values by _score, highest first.
 */
using UnityEngine;
using System.Collections;

public class GameScoreComparer : System.Collections.Generic.IComparer<GameScore>
{
	public GameScoreComparer()
	{		
	}
	
	public int Compare(GameScore a, GameScore b)
	{
		// Signs are reversed for descending order, so _score 90 sorts before 40.
		if (a._score < b._score) return 1;
		if (a._score > b._score) return -1;
		
		return 0;		
	}
}
