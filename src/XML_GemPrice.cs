using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// One G element of data0l: a gem pack (gem count, event bonus, price in yen and dollars,
/// store product number).
/// </summary>
public class XML_GemPrice
{
	[XmlAttribute("gemCount")]
	public int _gemCount;
	[XmlAttribute("bonus2")]
	public float _bonus2;
	[XmlAttribute("priceJ")]
	public float _priceJ;
	[XmlAttribute("priceE")]
	public float _priceE;
	[XmlAttribute("productID")]
	public int _productID;
}
