using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// One B element of data0l: the attack block at level n (row n-1): its power and the
/// cherries to upgrade it to level n+1.
/// </summary>
public class XML_BlockCostPower_
{
	[XmlAttribute("cost")]
	public int _cost;
	[XmlAttribute("power")]
	public float _power;
}
