using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// A present attached to a notice: type 1 gems, 2 cherries, 3 clovers, 4-9 free items,
/// 100 free summon; count; time from which it can be taken for 24 hours.
/// </summary>
public class XML_NoticeItem
{
	[XmlAttribute("type")]
	public int type;
	[XmlAttribute("count")]
	public int count;
	[XmlAttribute("time")]
	public int time;
}
