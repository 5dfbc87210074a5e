/*
 * Serializes the Version element, which holds four float version attributes and a list of N notice
 * elements.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

[XmlRoot("Version")]
public class XML_Version
{
	[XmlAttribute("vA")]
	public float verAnimal;
	[XmlAttribute("vE")]
	public float verEnemy;
	[XmlAttribute("vL")]
	public float verlevel;
	[XmlAttribute("vG")]
	public float verGame;
	[XmlElement("N")]
	public List<XML_Notice_> notice;
}
