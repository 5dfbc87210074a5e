/*
 * Runs the gem shop, which offers five packs whose counts, prices and bonuses come from
 * Global.instanse._GemPriceNew. Awake rebuilds each product ID from a platform prefix and a
 * four-digit number. Start closes the clover and cherry shops, waits 0.3 seconds off-screen, then
 * fills the labels. A buy button starts CoPurchase, which waits for login before calling the
 * payment API. On success, OnPurchase queues a server command, and CommandDelegate_Buy stores the
 * gem total that the server returns.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// One row of labels per pack. Its position in the items array must match the same index in
/// _GemPriceNew.
/// </summary>
[System.Serializable]
public class JewelryItem
{
	public UILabel	_cherryCount;
	public UILabel	_priceCount;
	public UILabel _bonusCount;
}

public class PopupJewelryShop : PopupBase, HSPPayment.HSPPurchaseCB
{
	static public PopupJewelryShop instance = null;
	
	private Texture _texture;
	
	public JewelryItem[]		items;

	//日本語の場合はタイトル部分にフォントを設定する
	public UILabel _title;
	
	//日本語場合はボタンにテクスチャを設定する
	public UISprite[] _btnBackground;
	public UISprite[] _currSwaps;

	public UISprite[] _events;
	
	//特定商取引法ボタンの設置
	public UITexture[] _description;
	
	public UITexture[] _textureList;

	private int _select = 0;

    /// <summary>
    /// Awake overwrites each entry, and the array length sets how many _GemPriceNew entries Awake
    /// reads.
    /// </summary>
    private string[] productID = {
	                           "_10214_g_0001",
	                           "_10214_g_0002",
	                           "_10214_g_0003",
	                           "_10214_g_0004",
	                           "_10214_g_0005",
	                          };
							  
	void Awake()
	{
		instance = this;

		//iPhoneならプライスリストを呼ぶ
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            for (int i = 0; i < productID.Length; i++)
            {
				// D4 pads the number to four digits, so an ID of 3 gives "i_10214_g_0003".
				productID[i] = "i_10214_g_" + string.Format("{0:D4}", Global.instanse._GemPriceNew[i]._productID);
            }
        }
        else
        {
            for (int i = 0; i < productID.Length; i++)
            {
				productID[i] = "a_10214_g_" + string.Format("{0:D4}", Global.instanse._GemPriceNew[i]._productID);
			}
		}
	}
	void OnDestroy()
	{
		instance = null;
		
		// Releases the background texture that Start loaded.
		Resources.UnloadAsset (_texture);
	}
	
	IEnumerator Start()
	{
		// A single texture loaded from Resources is shared by all five pack backgrounds.
		_texture 	= (Texture) Resources.Load("Texture/DiamondShop/gemBg1");
		for(int i=0; i<5; i++)
		{
			_textureList[i].mainTexture 	= _texture;
		}
		
		//日本語のみボタンのテクスチャを変更
		if(Global.systemLanguage == SystemLanguage.Japanese)
		{
			_title.font = Global.instanse._titleFont_j;
			_title.text = "ダイヤショップ";
		    _title.SpacingX = -5;
			_title.transform.localPosition = new Vector3(-36.0f,316.0f,0.0f);
			
			for(int i = 0;i < 5;i++)
			{
				_btnBackground[i].spriteName = "shopBuy_j";
				_currSwaps[i].spriteName = "currSwaps_ja";
				_btnBackground[i].MakePixelPerfect();
				_currSwaps[i].MakePixelPerfect();
				
				// In both languages, the event ribbon is destroyed for any pack without an event.
				if(!Global.instanse._GemPriceNew[i]._event)		Destroy(_events[i].gameObject);
			}
			
			//申請書類の説明を表示
			_description[0].gameObject.SetActiveRecursively(true);
            _description[1].gameObject.SetActiveRecursively(true);
		}
		else
		{
			//申請書類の説明
			_description[0].gameObject.SetActiveRecursively(false);
			_description[1].gameObject.SetActiveRecursively(false);
			
			for(int i = 0;i < 5;i++)
			{
				if(!Global.instanse._GemPriceNew[i]._event)		Destroy(_events[i].gameObject);
			}
		}
		
		// The shop waits off-screen while the other shops close, then moves into view after 0.3
		// seconds.
		transform.localPosition = new Vector3(0,-2000,0);
		
		//クローバーショップを消す
		if (PopupCloverShop.instance != null) PopupCloverShop.instance.BtnClose();
		if (PopupCherryShop.instance != null) PopupCherryShop.instance.BtnClose();
		
		yield return new WaitForSeconds(0.3f);
		
		transform.localPosition = new Vector3(0,0,500);
		PopupBaseStart(true);
		for(int i=0; i<5; i++)
		{
			// N0 adds group separators, so 12000 shows as "12,000" in an English culture.
			items[i]._cherryCount.text = string.Format("{0:N0}",Global.instanse._GemPriceNew[i]._gemCount);
			
			//日本語のみフォントを変更
			if(Global.systemLanguage == SystemLanguage.Japanese)
			{
				items[i]._bonusCount.font = Global.instanse._shadowFont_j;
				if(Global.instanse._GemPriceNew[i]._event)
				{
					// [FFCB00] is an NGUI color tag, so the event bonus after it shows in that
					// color.
					items[i]._bonusCount.text = "ボーナス + " + Global.instanse._GemPriceNew[i]._bonus + "% [FFCB00]+ " + Global.instanse._GemPriceNew[i]._bonus_event + "%";
				}
				else
				{
					items[i]._bonusCount.text = "ボーナス + " + Global.instanse._GemPriceNew[i]._bonus + "%";
				}
				// Japanese shows _priceJ, and other languages show _priceE.
				items[i]._priceCount.text = Global.instanse._GemPriceNew[i]._priceJ.ToString();
			}
			else
			{
				if(Global.instanse._GemPriceNew[i]._event)
				{
					items[i]._bonusCount.text = "BONUS + " + Global.instanse._GemPriceNew[i]._bonus + "% [FFCB00]+ " + Global.instanse._GemPriceNew[i]._bonus_event + "%";
				}
				else
				{
					items[i]._bonusCount.text = "BONUS + " + Global.instanse._GemPriceNew[i]._bonus + "%";
				}
				items[i]._priceCount.text = Global.instanse._GemPriceNew[i]._priceE.ToString();
			}
		}
	}
	
	public void BtnClose()
	{
		PopupBaseDestroy(false);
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
	
	private void BtnBuy(int in_index)
	{
		StartCoroutine(CoPurchase(in_index));
	}
	
	private IEnumerator CoPurchase(int in_index)
	{
		//認証を開始して、ログイン完了を待つ
		DataManager._instance.StartLogin();

		// Polls the login flag once per frame. If login never completes, the purchase is never
		// started.
		while(!DataManager._instance._isMyLogin)
		{
			yield return null;
		}
		
		// Passing this makes the purchase result arrive in OnPurchase.
		HSPPayment.Purchase(productID[in_index], this);
		yield return null;
	}

    public void OnPurchase(HSPResult result)
    {
        if (result.IsSuccess())
        {
			string data = string.Empty;

            // Only a platform marker is sent. A failed purchase queues nothing.
            if (Application.platform == RuntimePlatform.IPhonePlayer)
			{
				data += ",J0";
			}
			else
			{
				data += ",J1";
			}

            CommandManager.instanse.AddCommend("getjewel.php", data, CommandDelegate_Buy, true);
        }
    }

	IEnumerator CommandDelegate_Buy(int in_result, string in_data)
	{
		if (in_result == (int)Result.COMMAND_END)
		{
			Protocol_Jewelry data = JsonFx.Json.JsonReader.Deserialize<Protocol_Jewelry>(in_data);
			// The server's total replaces the local gem count. Any other result leaves the count
			// unchanged.
			Global._gemCount = data.jewel;
		}
		
		yield return null;
	}

    void BtnWeb1()
    {
        HSPUiUri uri = HSPUiFactory.GetUiUri("webview");
        // Opens a notice page in a web view, with the page chosen by platform.
        if (Application.platform == RuntimePlatform.Android)
        {
            uri.SetParameter("weburl", "http://support.publisher.example/help/notice/index.nhn?m=read&bbsid=1889&docid=3945894&fdate=0&fcate=0&ftitle=1");
        }
        else
        {
            uri.SetParameter("weburl", "http://support.publisher.example/help/notice/index.nhn?m=read&bbsid=1889&docid=3945883&fdate=0&fcate=0&ftitle=1");
        }
        HSPUiLauncher.GetInstance().Launch(uri);
    }

    void BtnWeb2()
    {
        HSPUiUri uri = HSPUiFactory.GetUiUri("webview");
        // Opens the terms page in the same kind of web view.
        uri.SetParameter("weburl", "http://terms.publisher.example/ebiz_rules/ja/");
        HSPUiLauncher.GetInstance().Launch(uri);
    }
}
