using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// One N element of data0v: the id of a notice file.
/// </summary>
public class XML_Notice_
{
	[XmlAttribute("id")]
	public string id;
}
