using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// One A element of data0a, for the _animalLevelData entry at the same position.
/// </summary>
public class XML_Animal_
{
	[XmlAttribute("class")]
	public int _class;	// 1..4
	[XmlAttribute("power")]
	public int _power;
	[XmlAttribute("property")]
	public int _property;	// AnimalProperty
	[XmlAttribute("propertyPower")]
	public float _propertyPower;
	[XmlAttribute("order")]
	public int _order;	// higher first in lists
	[XmlAttribute("offsetX")]
	public int _offsetX;
	[XmlAttribute("open")]
	public int _open;	// 0 or 1
	[XmlAttribute("cost")]
	public int _cost;	// gems, 0 not for sale
}
