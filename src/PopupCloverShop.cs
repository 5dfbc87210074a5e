using UnityEngine;
using System.Collections;
using JsonFx.Json;

/// <summary>
/// Clover shop: the clovers held, the time to the next one, and an offer of clovers for gems (no
/// data file names its price: the prefab holds it). The gem shop closes this one as it opens.
/// </summary>
public class PopupCloverShop : PopupBase {

	public static PopupCloverShop instance = null;

	public UILabel _title;
	public UILabel _cloverCount;
	public UILabel _cloverTime;		// until the next clover, below 5 only
	public int _offerClover;		// the offer: clovers for gems
	public int _offerGem;
	public UILabel _offerCount;
	public UILabel _offerPrice;

	private PopupMessage _popup;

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
		_offerCount.text = _offerClover.ToString();
		_offerPrice.text = _offerGem.ToString();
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

	/// <summary>
	/// Too few gems open the gem-empty box; otherwise the question box, whose Yes calls StartBuy.
	/// </summary>
	private void BtnBuy1()
	{
		if(Global._gemCount < _offerGem)
		{
			TopUIManager.instance.OpenGemEmpty();
			return;
		}
		_popup = TopUIManager.instance.OpenPopupMessage("INFO", Global.instanse.GetString(EString.eMessageBox_BuyClover), BoxType.eAllText_OK, string.Empty);
		_popup._autoYesDestroy = false;
		_popup.receiveObj = gameObject;
		_popup.functionYes = "StartBuy";
	}

	/// <summary>
	/// ",&lt;gems&gt;,&lt;clovers&gt;,J0" on iPhone, J1 on other platforms.
	/// </summary>
	void StartBuy()
	{
		string post = "," + _offerGem + "," + _offerClover;
		if(Application.platform == RuntimePlatform.IPhonePlayer)
		{
			post += ",J0";
		}
		else
		{
			post += ",J1";
		}
		CommandManager.instanse.AddCommend("buyclover.php", post, CommandDelegate_Buy, true);
	}

	IEnumerator CommandDelegate_Buy(int in_result, string in_data)
	{
		_popup.ActionEnd();
		if(in_result == (int)Result.COMMAND_END)
		{
			Protocol_GetProperty data = JsonReader.Deserialize<Protocol_GetProperty>(in_data);
			Global._gemCount = data.jewel;
			Global.instanse.CloverSet(data.clover);
			TopUIManager.instance.OpenPopupMessage("INFO", Global.instanse.GetString(EString.eMessageBox_BuyEnd), BoxType.eAllText_OK, string.Empty);
		}
		yield return null;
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
