/*
 * Sorts AnimalInfo values by _order, highest first.
 */
using UnityEngine;
using System.Collections;

public class AnimalInfoComparer : System.Collections.Generic.IComparer<AnimalInfo>
{
	public AnimalInfoComparer()
	{		
	}
	
	public int Compare(AnimalInfo a, AnimalInfo b)
	{
		// Signs are reversed for descending order, so _order 5 sorts before 2.
		if (a._order < b._order) return 1;
		if (a._order > b._order) return -1;
		
		return 0;		
	}
}
