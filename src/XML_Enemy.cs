using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// The boss table file data0e: version ve and one E element per boss.
/// </summary>
[XmlRoot("Enemy")]
public class XML_Enemy
{
	[XmlAttribute("ve")]
	public float _ve;
	[XmlElement("E")]
	public XML_Enemy_[] enemy;
}
