using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// The animal table file data0a: version ve and one A element per animal.
/// </summary>
[XmlRoot("Animal")]
public class XML_Animal
{
	[XmlAttribute("ve")]
	public float _ve;
	[XmlElement("A")]
	public XML_Animal_[] animal;
}
