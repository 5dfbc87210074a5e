using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// One E element of data0e, for the _bossData entry at the same position.
/// </summary>
public class XML_Enemy_
{
	[XmlAttribute("score")]
	public int _score;
	[XmlAttribute("startEnergy")]
	public int _startEnergy;
	[XmlAttribute("cherry")]
	public int _cherry;
	[XmlAttribute("attackStone")]
	public int _attackStone;
	[XmlAttribute("attackIce")]
	public int _attackIce;
	[XmlAttribute("attackByDamageRatio")]
	public float _attackByDamageRatio;
}
