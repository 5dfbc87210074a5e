using UnityEngine;

/// <summary>
/// Cherry shop: the gem to cherry rates of Global._GemToCherryDataNew (from data0l). The code has
/// no server command that trades gems for cherries, so the shop shows the rates and leads to the
/// gem shop, which closes this one as it opens.
/// </summary>
public class PopupCherryShop : PopupBase {

	public static PopupCherryShop instance = null;

	public UILabel _title;
	public UISysFontLabel _textList;	// one line a rate: gems, cherries, bonus

	void Awake()
	{
		instance = this;
		base.Awake();
	}

	void OnDestroy()
	{
		instance = null;
	}

	void Start()
	{
		if(Global.systemLanguage == SystemLanguage.Japanese)
		{
			_title.font = Global.instanse._titleFont_j;
		}

		string list = string.Empty;
		if(Global.instanse._GemToCherryDataNew != null)
		{
			foreach(GemToCherryNew rate in Global.instanse._GemToCherryDataNew)
			{
				if(rate._gemCount <= 0)
					continue;
				if(list.Length > 0)
					list += "\n";
				list += rate._gemCount + " -> " + string.Format("{0:N0}", rate._cherryCount);
				if(rate._bonus > 0)
					list += "  +" + rate._bonus + "%";
			}
		}
		_textList.Text = list;
		PopupBaseStart();
	}

	void ActionLoad()
	{
	}

	void BtnJewelry()
	{
		TopUIManager.instance.OpenJewelryShopWindow();
	}

	public void BtnClose()
	{
		PopupBaseDestroy();
	}
}
