using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// One C element of data0l: gems traded for cherries, with a bonus.
/// </summary>
public class XML_GemToCherry
{
	[XmlAttribute("gemCount")]
	public int _gemCount;
	[XmlAttribute("cherryCount")]
	public int _cherryCount;
	[XmlAttribute("bonus")]
	public float _bonus;
}
