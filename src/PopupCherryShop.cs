using UnityEngine;
using System.Collections;
using JsonFx.Json;

/// <summary>
/// Cherry shop: trades gems for cherries at the rates of Global._GemToCherryDataNew (from data0l),
/// one buy button a rate. The gem shop closes this one as it opens.
/// </summary>
public class PopupCherryShop : PopupBase {

	public static PopupCherryShop instance = null;

	public UILabel _title;
	public JewelryItem[] items;		// a rate each: cherries, gems, bonus
	public UISprite[] _events;		// shown when data0l raised the rate's cherries

	private PopupMessage _popup;
	private int _select = 0;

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

		for(int i = 0; i < items.Length; i++)
		{
			GemToCherryNew rate = Global.instanse._GemToCherryDataNew[i];
			items[i]._cherryCount.text = string.Format("{0:N0}", rate._cherryCount);
			items[i]._priceCount.text = rate._gemCount.ToString();
			// data0l gives the bonus as a fraction: 0.05 is 5%
			if(Global.systemLanguage == SystemLanguage.Japanese)
				items[i]._bonusCount.text = "ボーナス + " + Mathf.RoundToInt(rate._bonus * 100) + "%";
			else
				items[i]._bonusCount.text = "BONUS + " + Mathf.RoundToInt(rate._bonus * 100) + "%";
			if(!rate._event)	Destroy(_events[i].gameObject);
		}
		PopupBaseStart();
	}

	void ActionLoad()
	{
	}

	private void BtnBuy1()
	{
		BtnBuy(0);
	}
	private void BtnBuy2()
	{
		BtnBuy(1);
	}
	private void BtnBuy3()
	{
		BtnBuy(2);
	}
	private void BtnBuy4()
	{
		BtnBuy(3);
	}
	private void BtnBuy5()
	{
		BtnBuy(4);
	}

	/// <summary>
	/// Too few gems open the gem-empty box; otherwise the question box, whose Yes calls StartBuy.
	/// </summary>
	private void BtnBuy(int in_index)
	{
		if(Global._gemCount < Global.instanse._GemToCherryDataNew[in_index]._gemCount)
		{
			TopUIManager.instance.OpenGemEmpty();
			return;
		}
		_select = in_index;
		_popup = TopUIManager.instance.OpenPopupMessage("INFO", Global.instanse.GetString(EString.eMessageBox_BuyCherry), BoxType.eAllText_OK, string.Empty);
		_popup._autoYesDestroy = false;
		_popup.receiveObj = gameObject;
		_popup.functionYes = "StartBuy";
	}

	/// <summary>
	/// ",&lt;gems&gt;,&lt;cherries&gt;,J0" on iPhone, J1 on other platforms.
	/// </summary>
	void StartBuy()
	{
		GemToCherryNew rate = Global.instanse._GemToCherryDataNew[_select];
		string post = "," + rate._gemCount + "," + rate._cherryCount;
		if(Application.platform == RuntimePlatform.IPhonePlayer)
		{
			post += ",J0";
		}
		else
		{
			post += ",J1";
		}
		CommandManager.instanse.AddCommend("buycherry.php", post, CommandDelegate_Buy, true);
	}

	IEnumerator CommandDelegate_Buy(int in_result, string in_data)
	{
		_popup.ActionEnd();
		if(in_result == (int)Result.COMMAND_END)
		{
			Protocol_GetProperty data = JsonReader.Deserialize<Protocol_GetProperty>(in_data);
			Global._gemCount = data.jewel;
			Global._allCherryCount = data.coin;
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
