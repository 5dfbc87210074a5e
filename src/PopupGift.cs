/*
 * Runs the gift message box. ActionLoad asks the server for the gift list, and its callback sorts
 * the entries newest first, links each one to a friend profile and fills two lists: _cloverListAll
 * holds every entry still shown or pending, and _cloverList is the queue of entries that have no
 * row yet. Update and RemoveItem create rows lazily from that queue as the panel scrolls or rows
 * disappear. Accept-all goes through a confirm popup, then CoAllMessageGetNew, which waits on
 * CommandDelegate_CloverAll through the finishGet flag before it sends messages, shows the result
 * and empties the box.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using JsonFx.Json;

/// <summary>
/// Orders by ts from high to low, so newest entries come first: ts 200 sorts before ts 100. Equal
/// ts gives 0, and because List.Sort is not stable, the order of such ties is not fixed.
/// </summary>
public class MessageComparer : IComparer <Protocol_CloverList_> {
	public int Compare(Protocol_CloverList_ a,Protocol_CloverList_ b){
		if(a.ts < b.ts) return 1;
		if(a.ts > b.ts) return -1;
		return 0;
	}
}
/// <summary>
/// ポップアップメッセージボックス
/// </summary>
public class PopupGift:PopupBase
{
	public static PopupGift instance;
	public UISysFontLabel _description;
	public UISysFontLabel _helpText;

	public Transform _gridTransform;
	public GameObject _noBg;
	public UIGrid _grid;
	public GameObject _item;
	public GameObject _butGetAll;
    public bool _isTestCheck = false;

	public GameObject _bgHelp;
	public GameObject _bgYellow;

	//保存用データ
	private int _showItemCount = 0;
	private Protocol_CloverList sCloverList;
	//メッセージグリッド	
	private UIDraggablePanel dragPanel;

	public UILabel _title;
	public UISprite _btnText;

	void Awake() {
		instance = this;
		_noBg.SetActiveRecursively(false);
	}

	void Start(){
		if(Global.systemLanguage == SystemLanguage.Japanese)
		{
			_title.font = Global.instanse._titleFont_j;
			_title.text = "メッセージボックス";
			_title.MakePixelPerfect();
			_title.SpacingX = -5;
			_title.transform.localPosition = new Vector3(-48, 346,-1);
			_btnText.spriteName = "msg_j";
			_btnText.MakePixelPerfect();
		}

		_helpText.Text = Global.instanse.GetString(EString.eGift_Help);
		_description.gameObject.SetActiveRecursively(false);

		dragPanel = _grid.transform.parent.GetComponent<UIDraggablePanel>();

		PopupBaseStart(false);
		_bgYellow.SetActive(false);
		_butGetAll.SetActiveRecursively(false);
		_bgHelp.SetActiveRecursively(false);
		_helpText.gameObject.SetActiveRecursively(false);
		
	}

	void ActionLoad()
	{
		DataManager._instance.ShowLoading(0);
		CommandManager.instanse.AddCommend("listclover.php", string.Empty, CommandDelegate_CloverList);
		//先頭へ移動
		if(ViewRank._instance!=null)
			ViewRank._instance.transform.localPosition = new Vector3(3000,-38,0);
	}

	/// <summary>
	/// nameCount is the index in _cloverListAll of the next entry to get a row; rowCount only grows
	/// and is used to name the row objects.
	/// </summary>
	int nameCount = 0;
	int rowCount = 0;

	/// <summary>
	/// A list that is null or has zero entries both count as empty; otherwise the accept-all, help
	/// and yellow backgrounds are shown.
	/// </summary>
	private void ApplyData()
	{
		bool isEmpty = false;
		if(sCloverList==null)
		{
			//無し
			isEmpty = true;
		}
		else
		{if(sCloverList.data.Count==0) isEmpty = true;}
		if(isEmpty)
		{
			// ラヴベア無し
			_description.gameObject.SetActiveRecursively(true);
			_description.Text = Global.instanse.GetString( EString.eGift_No);
			_noBg.SetActiveRecursively(true);
			_butGetAll.SetActive(false);
			_bgYellow.SetActive(false);
			_butGetAll.SetActiveRecursively(false);
			_bgHelp.SetActiveRecursively(false);
			_helpText.gameObject.SetActiveRecursively(false);
		}
		else
		{
			_bgYellow.SetActive(true);
			_butGetAll.SetActiveRecursively(true);
			_bgHelp.SetActiveRecursively(true);
			_helpText.gameObject.SetActiveRecursively(true);
		}

	}

	/// <summary>
	/// ラヴベア一覧取得
	/// </summary>
	/// <param name="in_result"></param>
	/// <param name="in_data"></param>
	/// <returns></returns>
	private IEnumerator CommandDelegate_CloverList(int in_result,string in_data)
	{
		if( in_result == (int)Result.COMMAND_END )
		{
			sCloverList = JsonReader.Deserialize<Protocol_CloverList>(in_data);

			// Sorting before the copy loop puts both lists in newest-first order, so the queue
			// hands out rows in the same order.
			sCloverList.data.Sort(new MessageComparer());

			if(sCloverList.data.Count>0) {
				_noBg.SetActive(false);

				_butGetAll.SetActive(true);

				foreach(Protocol_CloverList_ clv in sCloverList.data)
				{
					// フレンド一覧からユーザーを探す
					foreach(UserProfile fr in DataManager._instance._friendsProfileList)
					{
						// Matches the sender number against the friend list; when no friend
						// matches, _user stays null and the row later shows "unknown".
						if( fr._memberNo == clv.fsno )
						{
							clv._user = fr;
							break;
						}
					}

					_cloverListAll.Add(clv);
					_cloverList.Add(clv);
				}
				Global._messagCount = sCloverList.data.Count;
			}
		}

		// Runs on failure as well, where sCloverList has never been set, so the box falls to the
		// empty state.
		ApplyData();

		DataManager._instance.HideLoading();

		yield return null;
	}

	/// <summary>
	/// Rows that are kept inactive until Update finds them in the visible band.
	/// </summary>
	public HashSet<GameObject> _itemHideSet = new HashSet<GameObject>();

	public void RemoveItem(MessageItem in_item)
	{
		foreach(GameObject go in _itemHideSet)
		{
			go.active = true;
		}

		_cloverListAll.Remove(in_item._data);
		// DestroyImmediate is used because Destroy would wait until the end of the frame, so the
		// row would still be a child when Reposition runs just below.
		DestroyImmediate(in_item.gameObject);
		
		_grid.Reposition();
		
		foreach(GameObject go in _itemHideSet)
		{
			go.active = false;
		}

		//表示数足りない場合ひとつ追加
		if(_cloverList.Count>0)
		{
			// Removing the entry shifted every later entry in _cloverListAll down by one, so the
			// index goes back one. For example, with 10 entries and 7 rows, removing one leaves 9
			// entries, and the next entry without a row is now at index 6.
			nameCount--;
			AddItem();
		}
		else
		{
			//ちょこっと動かす
			dragPanel.Scroll(-0.005f);
		}

		// Once the last entry is gone, the box switches to the same empty state as an empty server
		// list.
		if(_cloverListAll.Count<=0)
		{
			SetStateEmpty();
		}

	}

	void AddItem()
	{
		GameObject go = NGUITools.AddChild(_grid.gameObject,_item);
		MessageItem item = go.GetComponent<MessageItem>();

		// Links the entry to its row so that the accept-all callback can destroy the row through
		// the entry.
		_cloverListAll[nameCount]._item = item;
		// D3 names such as "007" keep UIGrid's name sort in list order; a row added after a removal
		// still comes after every row before it.
		go.name = string.Format("{0:D3}",rowCount);
		rowCount++;
		nameCount++;

		item._data = _cloverList[0];

		// The negated LeftTime of the send stamp, compared with 3600 below to pick entries from
		// the last hour.
		int age = -Global.LeftTime(_cloverList[0].ts);

		string userName = "unknown";
		if(_cloverList[0]._user!=null)
		{
			userName = _cloverList[0]._user._displayName;
			item._user = _cloverList[0]._user;

		}
		// The order of checks matters: type 10 always gets the send-request look whatever its age,
		// a recent gift gets the FP look only while fpEnable is on, and everything else gets the
		// plain accept look.
		if(_cloverList[0].type==10){
			item._btnSprite.spriteName = "nemo2";
			item._btnState.spriteName = "sendIcon";
			item._btnState.MakePixelPerfect();
			if(Global.systemLanguage == SystemLanguage.Japanese)
			{
				item._btnName.spriteName = "j_send";
			}
			else
			{
				item._btnName.spriteName = "send_e";
			}

			string msg = Global.instanse.GetString( EString.eGift_CommentRequest);
			msg = msg.Replace("[0]",userName);
			item._nickName.Text = msg;

		}
		else if(age <= 3600 && Global.fpEnable == true){

			item._btnSprite.spriteName = "nemo3";
			item._btnState.spriteName = "acceptCloverIcon";
			item._btnState.MakePixelPerfect();
			if(Global.systemLanguage == SystemLanguage.Japanese)
			{
				item._btnName.spriteName = "acc2_j";
			}
			else
			{
				item._btnName.spriteName = "acc2_e";
			}

			string msg = Global.instanse.GetString( EString.eGift_CommentCloverFP);
			msg = msg.Replace("[0]",userName);
			item._nickName.Text = msg;
		}else
		{
			item._btnSprite.spriteName = "nemo2";
			item._btnState.spriteName = "acceptIcon";
			item._btnState.MakePixelPerfect();
			if(Global.systemLanguage == SystemLanguage.Japanese)
			{
				item._btnName.spriteName = "acc1_j";
			}
			else
			{
				item._btnName.spriteName = "acc1_e";
			}

			string msg = Global.instanse.GetString( EString.eGift_CommentClover);
			msg = msg.Replace("[0]",userName);
			item._nickName.Text = msg;

		}
		item._btnSprite.MakePixelPerfect();
		item._btnName.MakePixelPerfect();
		item._time = age;
		// Each row is 120 units below the one before; with 3 children in the grid, the new row
		// sits at y = -240. The same 120 is the row height that Update uses.
		go.transform.localPosition = Vector3.down * 120 *(_grid.transform.GetChildCount() -1);

		//生成したぶんは除外リストから削除
		_cloverList.RemoveAt(0);
	}

	void Update()
	{
		//Item再利用化
		if(_cloverList.Count > 0){
			//表示可能数を越えたものが表示範囲に入ったとき次のアイテムを追加する。
			int dispCount = Mathf.CeilToInt(_gridTransform.localPosition.y/120f)+6;
			if(dispCount > _showItemCount) {
				
				for(int i = 0;i < dispCount - _showItemCount;++i) {
					
					if(_cloverList.Count > 0) {
						AddItem();
					}
				}

				// Set to dispCount even when the queue ran short, so the same shortfall is not
				// retried on the next frame.
				_showItemCount = dispCount;
			}
		}


		// Matches are collected first and removed afterwards, because changing a HashSet while a
		// foreach runs over it throws.
		List<GameObject> remList = new List<GameObject>();

		foreach(GameObject item in _itemHideSet)
		{
			// A world-space band from -1.9 to 1.9 in y decides when a hidden row becomes active
			// again.
			if( item.transform.position.y <= 1.9f &&  item.transform.position.y >= -1.9f)
			{
				remList.Add(item);
			}
		}

		foreach(GameObject rem in remList)
		{
			_itemHideSet.Remove(rem);
			rem.SetActiveRecursively(true);
		}
	}

	void BtnClose()
	{
		//先頭へ戻す
		if(ViewRank._instance!=null)
			ViewRank._instance.transform.localPosition = new Vector3(0,-38,0);

		PopupBaseDestroy(false);
	}
	
	private List<Protocol_CloverList_> _cloverList = new List<Protocol_CloverList_>();
	private List<Protocol_CloverList_> _cloverListAll = new List<Protocol_CloverList_>();

	void BtnGetAll()
	{
		PopupMessage pop = TopUIManager.instance.OpenPopupMessage("INFO" ,Global.instanse.GetString(EString.eMessageBox_MessageAllGet),BoxType.eImageText_OK,"Clover" );

		pop.receiveObj = this.gameObject;
		// The confirm popup calls back by method name, so renaming MessageBoxGetAll breaks the Yes
		// button.
		pop.functionYes = "MessageBoxGetAll";
	}

	void MessageBoxGetAll()
	{
		_endAutoMessage = false;
		_endLoopMessage = false;
		// The count comes from the list callback; with zero entries, nothing is sent.
		if(Global._messagCount>0){
			StartCoroutine(CoAllMessageGetNew());
		}
	}

	/// <summary>
	/// Expects sCloverList to have been set by the list callback before it is called.
	/// </summary>
	void SetStateEmpty()
	{
		sCloverList.data.Clear();
		ApplyData();
	}

	/// <summary>
	/// Member ids that get a message after accept-all; the list is filled in
	/// CommandDelegate_CloverAll and capped there at 50.
	/// </summary>
	List<string> AllreceiverMidList = new List<string>();
	/// <summary>
	/// Sender numbers already handled in one accept-all, so several gifts from one friend add at
	/// most one recipient.
	/// </summary>
	HashSet<long> _pushMessages = new HashSet<long>();
	bool _endAutoMessage;
	bool _endLoopMessage;
	Protocol_CloverList_ workClover;
	private bool finishGet;

	private IEnumerator CoAllMessageGetNew()
	{
		AllreceiverMidList.Clear();
		_pushMessages.Clear();
		finishGet = false;
		string data = string.Empty;
		// Which endpoint is used depends on allMessageOldEnable first and then on fpEnable.
		if(Global.allMessageOldEnable){
			CommandManager.instanse.AddCommend("getallclover.php", data, CommandDelegate_CloverAll);
		}else{
			if(Global.fpEnable == true)
 				CommandManager.instanse.AddCommend("getallclover__.php", data, CommandDelegate_CloverAll);
			else
				CommandManager.instanse.AddCommend("getallclover_.php", data, CommandDelegate_CloverAll);
		}

		// Polls each frame; the callback sets finishGet on success and on failure, so this loop
		// always ends once the callback runs.
		while(true)
		{
			if( finishGet ) break;
			yield return null;
		}
		// Only a success clears the count: a refused accept-all leaves the list as it was.
		if(Global._messagCount > 0) yield break;
		//メッセージ送信
		if(AllreceiverMidList.Count>0)
		{
			EString messageKey = EString.eLineMessage_SendClover;
			if(Global.fpEnable == true)
				messageKey = EString.eLineMessage_SendClover_vFP;

			String message = Global.instanse.GetString(messageKey);
			message = message.Replace("[0]",DataManager._instance._myProfile._displayName);
			String sub = Global.instanse.GetString(EString.eLineMessageSub_SendClover);
			String alt = Global.instanse.GetString(EString.eLineMessageAlt_SendClover);
			alt = alt.Replace("[0]",DataManager._instance._myProfile._displayName);
			HSPLine.SendAppLinkMessageWithMid(AllreceiverMidList,message,string.Empty,sub,alt,string.Empty,string.Empty,string.Empty,null);
		}

		TopUIManager.instance.OpenPopupMessage("INFO" ,Global.instanse.GetString(EString.eMessageBox_GiftAcceptAll),BoxType.eAllText_OK,string.Empty );
		// Waits until the result popup has closed before the box is emptied and the ranking view's
		// button is refreshed.
		while(true)
		{
			if(PopupMessage.instance==null)
			{
				break;
			}
			yield return null;
		}

		SetStateEmpty();
		ViewRank._instance.RefleshCloverButtonState();
		yield return null;
	}

	/// <summary>
	/// ラヴベア一括取得
	/// </summary>
	/// <param name="in_result"></param>
	/// <param name="in_data"></param>
	/// <returns></returns>
	private IEnumerator CommandDelegate_CloverAll(int in_result,string in_data)
	{
		if( in_result == (int)Result.COMMAND_END )
		{
			Protocol_GetAllClover data = JsonReader.Deserialize<Protocol_GetAllClover>(in_data);

			//クローバーチェックを表示に移す
			Global.instanse.CloverSet(data.clover);
			Global._FPoint = data.fp;

			for(int i =0;i<_cloverListAll.Count;++i)
			{
				Protocol_CloverList_ item = _cloverListAll[i];
				//60分以内のラブベアで
				if(Global.fpEnable == true && Global.allMessageOldEnable ==true)
				{
					//先ほど保存したベアと現在時刻をくらべてベアが残っていて60分未満
					int resendTime = SaveManager.GetInt("Clover_" + item.fsno, 0);
					int age = -Global.LeftTime(item.ts);
					if(Global.LeftTime(resendTime) <= 0 && age<= 3600)
					{
						//現在時刻を保存
						SaveManager.SetInt("Clover_" + item.fsno, Global.GetTime() + 3600);
						//メッセージ送信リストに追加
						if(_pushMessages.Add(item.fsno))
						{
							//上限設定
							if(AllreceiverMidList.Count < 50)
							{
								// Takes the first score entry for the sender and adds its mid only
								// if that entry has _reveiveClover set.
								foreach(GameScore score in DataManager._instance._gameScoreListAll)
								{
									if(score._user!= null && score._user._memberNo==item.fsno)
									{
										//受信している場合
										if(score._reveiveClover)
										{
											AllreceiverMidList.Add(score._user._mid);
										}
										break;
									}
								}
							}
						}
					}
				}
			}

			// Every row still on screen is destroyed through the link set in AddItem before the
			// lists are cleared.
			for(int i =0;i<_cloverListAll.Count;++i)
			{
				Protocol_CloverList_ item = _cloverListAll[i];
				if( item._item != null && item._item.gameObject !=null )DestroyImmediate(item._item.gameObject);
			}

			_itemHideSet.Clear();
			_cloverList.Clear();
			_cloverListAll.Clear();

			// Zero here tells CoAllMessageGetNew that the accept-all succeeded.
			Global._messagCount = 0;
		}
		finishGet = true;
		yield return null;
	}
}
