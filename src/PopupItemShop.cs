/*
 * Runs the item selection screen: it builds five item slots, mirrors clover and friend-point
 * counts from Global, and starts or cancels the run. The static _select flags persist through the
 * PlayerPrefs keys "itemSelect0" to "itemSelect4". Awake loads them and OnDestroy saves them.
 * Start clears the per-run totals and flags in Global, BtnClose hands pending coins and points
 * back before closing, and BtnStart launches a clover and freezes the buttons. RefleshEventState,
 * which PopupInvite also calls, picks an invite badge from the saved count.
 */
using UnityEngine;

public class PopupItemShop : PopupBase
{
	/// <summary>
	/// Set in Awake and cleared in OnDestroy, so other screens can reach the shop only while it
	/// exists.
	/// </summary>
	static public PopupItemShop _instance = null;
	static public GameScore _selectFriend = null;

	/// <summary>
	/// Selection flags for the five items. They are shared by every instance and kept across
	/// sessions through PlayerPrefs.
	/// </summary>
	static public bool[] _select = new bool[5];
	
	public UISprite[]		_clover;			//持ってるクローバー

	public UILabel		_cloverLife;		//クローバーの残り時間
	public UILabel		_fpPoint;			//累積フレンドポイント
	
	public UIButtonPoko	_btnStart;			//ゲーム開始ボタン
	
	public UIGrid _grid;				//グリッド

	public GameObject	_prefabItem;	//アイテムのプレハブ
	public GameObject	_prefabItemInfo;	//アイテムの説明のプレハブ
	
	private int _BuyCherryCount = 0;	//購入したチェリーの数
	
	//フレンドポイントルート
	public GameObject _fpPointRoot;
	
	[System.NonSerialized]
	public bool topMenuHide = false;
	
	public UISprite _btnBackground;

	public UILabel _title;
	public UIFont _fontAtlas_jpn_Font;

	public UISprite _btnInvite;
	public UISprite _btnUpgrade;
	public UISprite _inviteEvent;
	public UISprite _fpAnimalEvent;
	
	public BoxCollider _collFpAnimalEvent;

	[System.NonSerialized]
	public ItemType[] _itemSort = {ItemType.eFriendPoint, ItemType.eRainbow, ItemType.eTime, ItemType.eSkipBlock, ItemType.eSuperBomb};
	
	/// <summary>
	/// These cached values start at -1, which differs from any non-negative count, so the first
	/// Update refreshes the labels. After that, Update compares against them to skip frames where
	/// nothing changed.
	/// </summary>
	private long _cloverChargeLeftTime_ = -1; // クローバーの発生時間
	private int _cloverCount_ = -1;
	private int _fpPoint_ = -1;
	
	void Awake()
	{
		_instance = this;
		_selectFriend = null;

		for (int i = 0; i < _select.Length; i++)
		{
			// A stored 1 means selected. Any other value, or a missing key, reads as false.
			_select[i] = PlayerPrefs.GetInt("itemSelect" + i, 0) == 1;
		}
		
		if(Global.systemLanguage == SystemLanguage.Japanese)
		{
			_btnBackground.spriteName = "iStart_j";
			_btnBackground.MakePixelPerfect();
			
			_title.font = _fontAtlas_jpn_Font;
			_title.text = "アイテム選択";
			_title.MakePixelPerfect();
			_title.SpacingX = -5;
			
			
			_btnUpgrade.spriteName = "mUpgrade_j";
			_btnUpgrade.MakePixelPerfect();
			_btnInvite.spriteName = "mInvite_j";
			_btnInvite.MakePixelPerfect();
		}

		
		if(!Global.fpEnable) _fpPointRoot.SetActiveRecursively(false);
		
		//夏のイベント中じゃない　or　日本語以外だったら、ボタンを消す
		if((Global._summerEventRabbit == 0 && Global._summerEventBear == 0) || Global.systemLanguage != SystemLanguage.Japanese)
		{
			// The event button survives only in Japanese, and only while either summer event value
			// is non-zero. Otherwise its collider is disabled and its sprite object is destroyed.
			_collFpAnimalEvent.enabled = false;
			Destroy(_fpAnimalEvent.gameObject);
		}
	}
	
	void OnDestroy()
	{
		for (int i = 0; i < _select.Length; i++)
		{
			PlayerPrefs.SetInt("itemSelect" + i, _select[i] ? 1 : 0);
		}
		
		_instance = null;
	}
	
	private void ActionLoad()
	{
		//テクスチャが表示されないのを防ぐ
		if(ViewRank._instance != null)	ViewRank._instance.transform.localPosition = new Vector3(3000.0f,-38.0f,0.0f);
		// The rank view and the result popup move to x 3000 while the shop is open. BtnClose moves
		// them back to x 0 with the same y and z.
		if(PopupResult.instanse != null) PopupResult.instanse.transform.localPosition = new Vector3(3000.0f,0.0f,900.0f);
	}
	// Use this for initialization
	void Start ()
	{
		_selectFriend = null;

		transform.localPosition = new Vector3(0, 0, 800);
		PopupBaseStart(true);
		
		// Per-run purchases start from zero. BtnClose returns whatever these totals hold to the
		// main balances.
		Global._itemCoin = 0;
		Global._itemFPoint = 0;
		Global.PowerUpItemReset();
		
		//アイテムの無料使用テンプを切る
		for(int i=0; i<Global._freeItemUseTemp.Length; i++)
		{
			Global._freeItemUseTemp[i] = false;
		}
		for(int i=0; i<Global._ItemUseTemp.Length; i++)
		{
			Global._ItemUseTemp[i] = false;
		}
		
		_fpPoint.text = Global._FPoint.ToString();
		
		//アイテムを生成
		bool isFirst = false;
		// When friend points are disabled, slot 0 becomes an info panel instead of a shop item.
		// _item stays null for that slot, so the type assignment below is skipped.
		for(int i = 0;i < 5;i++)
		{
			//フレポの表示・非表示チェック
			ShopItem _item = null;
			GameObject add = null;
			//フレポ非表示の場合
			if(i == 0 && !Global.fpEnable)
			{
				add = NGUITools.AddChild(_grid.gameObject, _prefabItemInfo);
				
				isFirst = true;
				
				add.transform.FindChild("lblContents").GetComponent<UISysFontLabel>().Text = Global.instanse.GetString(EString.ePowerUpInfo);
			}
			else
			{
				add = NGUITools.AddChild(_grid.gameObject, _prefabItem);
				
				_item = add.GetComponent<ShopItem>();
				
				//パワーアップ系のアイテムが増えたら追加する
				if(_itemSort[i] == ItemType.eFriendPoint)	_item._itemIdx = 0;
				if(_itemSort[i] == ItemType.eRainbow)	  	_item._itemIdx = 1;
				if(_itemSort[i] == ItemType.eTime)			_item._itemIdx = 2;
				if(_itemSort[i] == ItemType.eSkipBlock)		_item._itemIdx = 3;
				if(_itemSort[i] == ItemType.eSuperBomb)		_item._itemIdx = 4;
			}

			// With friend points enabled, slot 0 is forced to eFriendPoint. Every other slot takes
			// its type from _itemSort.
			if(i == 0 && Global.fpEnable) _item._type = ItemType.eFriendPoint;
			else if(_item != null) _item._type = _itemSort[i];
		}

		RefleshEventState();
	}
	
	//--------------------------------------------------------------
	/*!
	 * @brief	アップグレードショップボタン処理
	 * @param	なし
	 * @return	なし
	 */
	//--------------------------------------------------------------
	private void BtnUpgrade()
	{
		TopUIManager.instance.OpenUpgradeShopWindow();
	}
	
	//--------------------------------------------------------------
	/*!
	 * @brief	招待ボタン処理
	 * @param	なし
	 * @return	なし
	 */
	//--------------------------------------------------------------
	private void BtnInvite()
	{
		if(DataManager._instance._isGuestLogin)
		{
			TopUIManager.instance.OpenLoginLine();
		}
		else
		{
			TopUIManager.instance.OpenInviteWindow();
		}
	}


	public void RefleshEventState()
	{
		// The badge is shown first, so a call made after the count drops below 50 brings it back.
		// With no saved count, it keeps its current sprite. A count of 12 picks "giftAlert2", and
		// 50 or more hides the badge.
		_inviteEvent.gameObject.SetActiveRecursively(true);

		//招待中かどうか
		if(SaveManager.HasKey("Invite_List"))
		{
			int inviteCount = SaveManager.GetInt("Invite_List");
			if(inviteCount >= 50)
			{
				_inviteEvent.gameObject.SetActiveRecursively(false);
			}
			else if(inviteCount < 10)
			{
				_inviteEvent.spriteName = "giftAlert1";
			}
			else if(inviteCount < 30)
			{
				_inviteEvent.spriteName = "giftAlert2";
			}
			else
			{
				_inviteEvent.spriteName = "giftAlert3";
			}
		}
	}

	// Update is called once per frame
	void Update ()
	{
		if (_fpPoint_ != Global._FPoint)
		{
			_fpPoint_ = Global._FPoint;
			_fpPoint.text = Global._FPoint.ToString();
		}
		
		//クローバーが最大数じゃなかったら、残り時間表示をする
		if(Global._cloverCount < 5)
		{
			// Below five clovers, the countdown is read every frame. The labels and
			// Global.RefleshClover run only when the whole-second time left changes.
			int leftTime = Global.LeftTime (Global._cloverTimer);
			
			// 生存時間が変わっていない場合は処理をしない
			if (_cloverChargeLeftTime_ != leftTime)
			{
				_cloverChargeLeftTime_ = leftTime;
				CloverInfoApply();
				Global.instanse.RefleshClover();
            }
			
		}
		
		// クローバーの数が変わっていない場合は処理しない
		if (_cloverCount_ != Global._cloverCount)
		{
			// A change in the count alone also redraws the display, which covers changes made
			// while the clovers are full.
			_cloverCount_ = Global._cloverCount;
			CloverInfoApply();
		}
	}

	//クローバー情報の適用
	private void CloverInfoApply()
	{
		//最大数じゃなかったら
		if(Global._cloverCount < 5)
		{
			//残り時間表示
			_cloverLife.text = Global.instanse.GetCloverTimeText();
			
			//クローバー表示
			for(int i = 0;i < 5;i++)
			{
				// With 3 clovers, icons 0 to 2 show and icons 3 and 4 hide.
				if(i < Global._cloverCount)
				{
					_clover[i].gameObject.active = true;
				}
				else
				{
					_clover[i].gameObject.active = false;
				}
			}
		}
		else
		{
		    //超過分の表示
		    if (Global._cloverCount == 5)
		    {
		        // At five or more clovers, every icon shows and the label gives the excess instead
		        // of a timer, so 7 clovers read "+2".
		        _cloverLife.text = "+0";
		    }
		    else
		    {
		        _cloverLife.text = "+" + (Global._cloverCount - 5).ToString();
		    }
			
			//クローバーを表示
			for(int i = 0;i < 5;i++)
			{
				_clover[i].gameObject.active = true;
			}
		}
	}

	//--------------------------------------------------------------
	/*!
	 * @brief	クローバーショップボタン処理
	 * @param	なし
	 * @return	なし
	 */
	//--------------------------------------------------------------
	private void BtnCloverShop()
	{
		TopUIManager.instance.OpenCloverShopWindow();
	}
	
	private void BtnClose()
	{
		// Pending item coins and friend points go back into the main totals, and the power-up
		// flags are cleared, which undoes the selection for this run.
		Global._FPoint += Global._itemFPoint;
		Global._itemFPoint = 0;

		Global._allCherryCount += Global._itemCoin;
		Global._itemCoin = 0;
		
		_selectFriend = null;

		Global._itemGameTime = false;
		Global._itemAddRainbow = false;
		Global._itemRemoveColor = false;
		Global._itemSuperBomb = false;
		
		//画面が切り替わったおｐき用に
		if(ViewRank._instance != null)	ViewRank._instance.transform.localPosition = new Vector3(0.0f,-38.0f,0.0f);
		if(PopupResult.instanse != null) PopupResult.instanse.transform.localPosition = new Vector3(0.0f,0.0f,900.0f);
		
		PopupBaseDestroy(false);
		
		//もし、ホームから遷移してきたら、Top画面も非表示にする
		if(topMenuHide)
		{
			// When topMenuHide is true, the top panel is also hidden if it is still active.
			if (TopUIManager.instance._panelTop.gameObject.active == true)
				TopUIManager.instance._panelTop.gameObject.SetActiveRecursively(false);
		}
	}
	
	//--------------------------------------------------------------
	/*!
	 * @brief	スタートボタン処理
	 * @param	なし
	 * @return	なし
	 */
	//--------------------------------------------------------------
	private void BtnStart()
	{
		// At least one clover is required, so the icon index below is never negative.
		if(Global._cloverCount > 0)
		{
			GameObject go = NGUITools.AddChild(TopUIManager.instance._panelTop.gameObject, TopUIManager.instance._objFlyItem.gameObject);
			FlyItem fly = go.GetComponent<FlyItem>();
			fly._type = FlyItem.FlyItemType.eClover;
		    if (Global._cloverCount < 5)
		    {
		        // The clover flies from the last lit icon, so 3 clovers start it at index 2. At
		        // five or more clovers, it always starts from icon 4.
		        fly._startPos = _clover[Global._cloverCount - 1].transform;
		    }
		    else
		    {
		        fly._startPos = _clover[4].transform;
		    }
			fly._targetPos = _btnStart.transform;
			
			// The cherries for this run are deducted and the new total is saved before every
			// button is frozen.
			Global._allCherryCount -= _BuyCherryCount;
			SaveManager.SetInt("allCherryCount", Global._allCherryCount);
			
			AllButtonFreeze();
		}
		else
		{
			TopUIManager.instance.OpenCloverEmpty();
		}	
	}
	
	//--------------------------------------------------------------
	/*!
	 * @brief	イベントボタン処理
	 * @param	なし
	 * @return	なし
	 */
	//--------------------------------------------------------------
	private void BtnFpEvent()
	{
		//日本語かつイベント中だったら処理を行う
		if(Global._summerEventRabbit > 0 || Global._summerEventBear > 0)
		{
			// These are the same conditions Awake uses to keep the event button, so the popup
			// opens only when that button exists.
			if(Global.systemLanguage == SystemLanguage.Japanese)
			{
				TopUIManager.instance.OpenPopupSummorEvent();
			}
		}
	}
}
