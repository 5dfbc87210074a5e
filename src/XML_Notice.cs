using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// A notice file (named by its id in data0v): shown between startTime and endTime (unix seconds)
/// to players of a language whose count (co_en, co_ja) is 1 or more. titleImage "00" means none;
/// an empty image shows the title and text instead; url and its hit box are optional.
/// </summary>
[XmlRoot("Notice")]
public class XML_Notice
{
	[XmlAttribute("id")]
	public string id;
	[XmlAttribute("startTime")]
	public int startTime;
	[XmlAttribute("endTime")]
	public int endTime;
	// 1 unless the file says otherwise: the built-in opening notice (DataManager) sets neither
	[XmlAttribute("co_en")]
	public int co_en = 1;
	[XmlAttribute("co_ja")]
	public int co_ja = 1;
	[XmlAttribute("titleImage")]
	public string titleImage;
	[XmlAttribute("image")]
	public string image;
	[XmlAttribute("title")]
	public string title;
	[XmlAttribute("titleJ")]
	public string titleJ;
	[XmlAttribute("text")]
	public string text;
	[XmlAttribute("textJ")]
	public string textJ;
	[XmlAttribute("url")]
	public string url;
	[XmlAttribute("urlJ")]
	public string urlJ;
	[XmlAttribute("url_x")]
	public float url_x;
	[XmlAttribute("url_y")]
	public float url_y;
	[XmlAttribute("url_width")]
	public float url_width;
	[XmlAttribute("url_height")]
	public float url_height;
	[XmlElement("I")]
	public List<XML_NoticeItem> item;
}
