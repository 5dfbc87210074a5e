using UnityEngine;

/// <summary>
/// Clover shop: the clovers held and the time to the next one. The code has no server command
/// that trades gems for clovers, so the shop leads to the gem shop, which closes this one as it
/// opens.
/// </summary>
public class PopupCloverShop : PopupBase {

	public static PopupCloverShop instance = null;

	public UILabel _title;
	public UILabel _cloverCount;
	public UILabel _cloverTime;		// until the next clover, below 5 only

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
		Reflesh();
		PopupBaseStart();
	}

	void Update()
	{
		Reflesh();
	}

	void Reflesh()
	{
		_cloverCount.text = Global._cloverCount.ToString();
		_cloverTime.text = Global._cloverCount < 5 ? Global.instanse.GetCloverTimeText() : string.Empty;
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
