/*
 * Drives the invite popup, which shows reward progress from a stored invite count and a scrolling
 * list of friends not yet invited that fills as you scroll. Start reads the saved "Invite_List"
 * count and calls Reflesh, which sets the three animal tiers, the gift box sprite and the gauge
 * from inviteCount, using thresholds of 10, 30 and 50. ActionLoad starts CoLoadList. When no count
 * is saved, CoLoadList queues the server request, waits for CommandDelegate_InviteList to set
 * loadList, then fills _friendList with profiles that have no "Invite_" key. Update and RemoveItem
 * then move entries from the front of _friendList into the grid through AddItem.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using JsonFx.Json;

public class PopupInvite : PopupBase
{
	//パブリック変数
	
	
	//プライベート変数

	private List<UserProfile>							_friendList		= new List<UserProfile>();		//友達リスト
	private List<string>								_skipList		= new List<string>();			//スキップリスト
	/// <summary>
	/// Found in Start as the UIDraggablePanel on the grid's parent. RemoveItem nudges it when no
	/// friends are left to add.
	/// </summary>
	private UIDraggablePanel							dragPanel;										//ドラッグパネル
	/// <summary>
	/// Number of rows Update has already filled. It starts at 0 and only grows, so entries are
	/// added only when the needed row count rises above it.
	/// </summary>
	private int											_showItemCount;									//表示アイテム数
	
	/// <summary>
	/// Set in Awake and cleared in OnDestroy, so other code can reach the popup only while it
	/// exists.
	/// </summary>
	static public PopupInvite							instance;										//自分自身

	/// <summary>
	/// Entries that are currently hidden. Update shows and drops any whose world y lies within
	/// ±1.9, and RemoveItem activates them only around a grid reposition.
	/// </summary>
	public HashSet<GameObject>							_itemHideSet	= new HashSet<GameObject>();	//アイテムの表示管理
	
	
	public UISysFontLabel								_description;
	public UISysFontLabel								_itemDescription;

	public Transform									_gridTransform;									//グリッドトランスフォーム
	public GameObject									_item;											//招待アイテム
	public GameObject									_yellowBg;										//抽選リストの背景
	public GameObject									_helpItem;										//招待アイテムのヘルプ

	public UIGrid										_grid;											//グリッド
	public UILabel										_title;											//タイトル
	public GameObject									_noBg;											//誰もいないときに表示する背景
	public UISlider										_slide;											//お知らせゲージ
	public UISysFontLabel								_slideText;										//お知らせゲージの文字

	public TweenRotation[]								_animal;										//動物のアニメーション
	public UILabel[]									_animalInfo;									//動物の説明
	public UILabel[]									_animalName;									//動物の名前
	public UILabel[]									_animalComplete;								//動物の達成テキスト
	public UISlicedSprite[]								_animalBg;										//動物の背景
	public UISprite										giftBox;										//宝箱


	//プライベート変数
	[System.NonSerialized]
	public int											inviteCount;
	/// <summary>
	/// Set by CommandDelegate_InviteList and polled by CoLoadList. Nothing here resets it to false.
	/// </summary>
	private bool loadList;
	private int nameCount = 0;

	//関数
    //--------------------------------------------------------------
    /*!
     * @brief   起動処理
     * @note	初期化などの優先度の高い処理
     */
    //--------------------------------------------------------------
    void Awake()
	{
		instance = this;
	}


	void OnDestroy()
	{
		instance = null;
	}

	//--------------------------------------------------------------
    /*!
     *	@brief	開始関数
     *	@param	なし
     *	@return	なし
     */
    //--------------------------------------------------------------	
	void Start ()
	{
		//招待アニメーションインデックスの初期化
		_slide.sliderValue = 0;
		// The completion labels start hidden. Reflesh shows them again only when a saved count
		// exists.
		_animalComplete[0].gameObject.SetActive(false);
		_animalComplete[1].gameObject.SetActive(false);
		_animalComplete[2].gameObject.SetActive(false);

		//日本語ならフォントと表示を変える
		if(Global.systemLanguage == SystemLanguage.Japanese)
		{
			_title.font = Global.instanse._titleFont_j;
			_title.text = "招待";
			_title.MakePixelPerfect();
			// The three tiers use indices 0 to 2 in every per-animal array, so each of those
			// arrays needs at least three elements.
			for(int i = 0;i < 3;i++)
			{
				_animalInfo[i].font = Global.instanse._shadowFont_j;
				_animalInfo[i].text = "招待";
				_animalName[i].font = Global.instanse._shadowFont_j;
				_animalComplete[i].font = Global.instanse._shadowFont_j;
			}
		}
		
		//オブジェクトの非表示などの初期化処理
		_yellowBg.SetActiveRecursively(false);
		_helpItem.SetActiveRecursively(false);

		_animalName[0].text = Global.instanse.GetString(EString.eLobbyAnimalInfo_10);
		_animalName[1].text = Global.instanse.GetString(EString.eLobbyAnimalInfo_11);
		_animalName[2].text = Global.instanse.GetString(EString.eLobbyAnimalInfo_12);
		_description.gameObject.SetActiveRecursively(false);
		PopupBaseStart(false);
		

		// The grid must sit directly under the draggable panel. Otherwise GetComponent returns
		// null and the Scroll call in RemoveItem has nothing to act on.
		dragPanel = _grid.transform.parent.GetComponent<UIDraggablePanel>();

		_itemDescription.Text = Global.instanse.GetString(EString.eInvite_Comment);
		
		// With a saved count, progress shows at once. Without one, CoLoadList fetches the count
		// and calls Reflesh itself.
		if(SaveManager.HasKey("Invite_List"))
		{
			inviteCount = SaveManager.GetInt("Invite_List");
			Reflesh();
		}
	}

	//--------------------------------------------------------------
    /*!
     * @brief   リフレッシュ
     * @param 	なし
     * @return	なし
     */
    //--------------------------------------------------------------
	public void Reflesh()
	{
		// Every tier is reset to the plain background with a hidden label before the count marks
		// any, so repeated calls leave nothing from an earlier count.
		_animalBg[0].spriteName = "pt";
		_animalBg[1].spriteName = "pt";
		_animalBg[2].spriteName = "pt";
		_animalComplete[0].gameObject.SetActive(false);
		_animalComplete[1].gameObject.SetActive(false);
		_animalComplete[2].gameObject.SetActive(false);
				
		// Completion is cumulative. A count of 35 shows labels 0 and 1, and a count of 50 or more
		// shows all three.
		if(inviteCount >= 10)	_animalComplete[0].gameObject.SetActive(true);
		if(inviteCount >= 30)	_animalComplete[1].gameObject.SetActive(true);
		if(inviteCount >= 50)	_animalComplete[2].gameObject.SetActive(true);

		//宝箱の変更
		if(inviteCount < 10)	giftBox.spriteName = "giftBox1";
		else if(inviteCount < 30)	giftBox.spriteName = "giftBox2";
		else	giftBox.spriteName = "giftBox3";
		
		// Stops every rotation so that only the tier chosen below animates.
		for(int i = 0;i < 3;i++)
		{
			_animal[i].enabled = false;
		}
		
		// The active tier is the first unfinished one. A count of 35 gives the text "(35/50)" and
		// a gauge of 0.7, while 50 or more fills the gauge and switches to the end text. Negative
		// counts match no branch, so all animals stay still and the gauge keeps its value.
		if(inviteCount >= 30)
		{
		if(inviteCount < 50)
			{
				_animal[2].Play(true);
				string str = Global.instanse.GetString(EString.eInviteGauge);
				// The localized text carries a "[0]" placeholder, which is replaced by the count
				// over the next threshold.
				str = str.Replace("[0]","(" + inviteCount.ToString() + "/50)");
				_slideText.Text = str;
				_slide.sliderValue = inviteCount / 50.0f;
			}
		else
			{
				_slideText.Text = Global.instanse.GetString(EString.eInviteGaugeEnd);
				_slide.sliderValue = 1;
			}

			_animalBg[2].spriteName = "blockBg";
		}
		else if(inviteCount >= 10)
		{
			_animal[1].Play(true);
			string str = Global.instanse.GetString(EString.eInviteGauge);
			str = str.Replace("[0]","(" + inviteCount.ToString() + "/30)");
			_slideText.Text = str;
			// Float division keeps the fraction, so 12 invites give 12 / 30 = 0.4.
			_slide.sliderValue = inviteCount / 30.0f;
			_animalBg[1].spriteName = "blockBg";
		}
		else if(inviteCount >= 0)
		{
			_animal[0].Play(true);
			string str = Global.instanse.GetString(EString.eInviteGauge);
			str = str.Replace("[0]","(" + inviteCount.ToString() + "/10)");
			_slideText.Text = str;
			// With 7 invites the gauge sits at 0.7 and the text reads "(7/10)".
			_slide.sliderValue = inviteCount / 10.0f;
			_animalBg[0].spriteName = "blockBg";
		}

		//アイテム屋のイベント表記を切り替える
		if(ViewRank._instance != null)	ViewRank._instance.RefleshEventState();
		if(PopupItemShop._instance != null)		PopupItemShop._instance.RefleshEventState();
	}

	//--------------------------------------------------------------
	/*!
	 * @brief	状態を空に設定関数
	 * @param	なし
	 * @return	なし
	 */
	//--------------------------------------------------------------
	private void SetStateEmpty()
	{
		// Runs when loading finds no friends and when a removal leaves the grid with one child or
		// none. The help entry is destroyed rather than hidden.
		Destroy(_helpItem);
		_yellowBg.SetActiveRecursively(false);
		_description.gameObject.SetActiveRecursively(true);
		_description.Text = Global.instanse.GetString(EString.eInvite_NoFriend);
		_noBg.SetActive(true);
	}

	//--------------------------------------------------------------
	/*!
	 * @brief	ロード時処理
	 * @param	なし
	 * @return	なし
	 */
	//--------------------------------------------------------------
	private void ActionLoad()
	{
		// The rank view is moved far off to x 3000 while the popup is open. BtnClose puts it back
		// at x 0.
		StartCoroutine(CoLoadList());

		//テクスチャが表示されないのを防ぐ
		if(ViewRank._instance != null)	ViewRank._instance.transform.localPosition = new Vector3(3000.0f,-38.0f,0.0f);
	}
	

	//--------------------------------------------------------------
	/*!
	 * @brief	リストロードコルーチン
	 * @param	なし
	 * @return	なし
	 */
	//--------------------------------------------------------------
	private IEnumerator CoLoadList()
	{
		bool needReflesh = false;
		
		// The server is asked only when no count is saved yet. The coroutine then yields one frame
		// at a time until the callback sets loadList.
		if(!SaveManager.HasKey("Invite_List"))
		{
			CommandManager.instanse.AddCommend("listinvite.php", string.Empty, CommandDelegate_InviteList, true);

			while(!loadList)
			{
				yield return null;
			}
			// Start skipped Reflesh because no count was saved, so it runs here once the new count
			// is in place.
			needReflesh = true;
		}
		
		if(DataManager._instance._inviteFriendsProfileList.Count > 0)
		{
			//また戻ってきたときの処理
			foreach(UserProfile fr in DataManager._instance._inviteFriendsProfileList)
			{
				// Skips any friend whose "Invite_" plus mid key is saved.
				// CommandDelegate_InviteList writes keys of this form from the server list.
				if (!SaveManager.HasKey("Invite_" + fr._mid))
				{
					_friendList.Add(fr);
				}
			}
		}
		
		if(needReflesh)	Reflesh();
		
		// No entries are created here. Update adds them from _friendList as rows come into view,
		// and this branch only sets up the backgrounds and the grid.
		if(_friendList.Count > 0)
		{
			_helpItem.SetActiveRecursively(true);
			_yellowBg.SetActiveRecursively(true);
			_noBg.SetActive(false);
			_grid.Reposition();
		}
		else
		{
			SetStateEmpty();
		}

		yield return null;
	}
	
	//--------------------------------------------------------------
	/*!
	 * @brief	リストダウンコマンド
	 * @param	なし
	 * @return	なし
	 */
	//--------------------------------------------------------------
	private IEnumerator CommandDelegate_InviteList(int in_result, string in_data)
	{
	    if (in_result == (int)Result.COMMAND_END)
	    {
	        // On success, each returned entry gets an "Invite_" key set to 1, and the entry count
	        // becomes both the saved and the in-memory invite count. With 12 entries, for example,
	        // the gauge later reads "(12/30)". Any other result leaves both values unchanged.
	        Protocol_GetInviteList invitelist = JsonReader.Deserialize<Protocol_GetInviteList>(in_data);

	        foreach (Protocol_GetInviteList_ fr in invitelist.data)
	        {
	            SaveManager.SetInt("Invite_" + fr.fsno, 1);
	        }

	        SaveManager.SetInt("Invite_List", invitelist.data.Count);
	        inviteCount = invitelist.data.Count;
	        SaveManager.Save();
	    }

	    // Answered either way: the friend list shows even when the invite list is refused.
	    loadList = true;
	    yield return null;
	}


	//--------------------------------------------------------------
	/*!
	 * @brief	アイテム削除関数
	 * @param	なし
	 * @return	なし
	 */
	//--------------------------------------------------------------
	public void RemoveItem(GameObject in_item)
	{
		//表示アイテムの適用処理
		foreach(var it in _itemHideSet)
		{
			// Hidden entries are active only while the removed entry is destroyed and the grid
			// repositions. They are hidden again right after.
			it.active = true;
		}
		
		// DestroyImmediate, rather than Destroy, makes the reposition and the child count below
		// already exclude the removed entry.
		DestroyImmediate(in_item);
		_grid.Reposition();
		
		foreach(var it in _itemHideSet)
		{
			it.active = false;
		}
		
		
		//自分を消した時の再チェック
		if(_friendList.Count > 0)
		{
			AddItem();
		}
		else
		{
			//スクロールされていない時に、それ以上アイテムを追加できないので、微小な値を設定してずらすために記述
			dragPanel.Scroll(-0.005f);
		}
		
		//リストが空っぽかどうかのチェック
		if(_grid.transform.GetChildCount() <= 1)
		{
			SetStateEmpty();
		}
	}

	//--------------------------------------------------------------
	/*!
	 * @brief	アイテム追加関数
	 * @param	なし
	 * @return	なし
	 */
	//--------------------------------------------------------------
	private void AddItem()
	{
		// Always takes _friendList[0], so callers must check that the list is not empty. The new
		// entry is placed 120 units lower for each earlier child, so the third child lands at y
		// -240.
		var ins = NGUITools.AddChild(_grid.gameObject, _item);
		InviteItem it = ins.GetComponent<InviteItem>();
		it._nickName.Text = _friendList[0]._displayName;
		it._url = _friendList[0]._photoURL;
		it._fsno = _friendList[0]._memberNo;
		it._mid = _friendList[0]._mid;
		
		//ポジション設定
		it.transform.localPosition = Vector3.down * 120.0f * (_grid.transform.GetChildCount() - 1);
		
		_friendList.RemoveAt(0);
	}


	//--------------------------------------------------------------
    /*!
     * @brief   アップデート処理
	 * @note	アイテムの追加と表示管理
     */
    //--------------------------------------------------------------
	private void Update()
	{
		//一番近い位置から見えるアイテムの数を求める
		if(_friendList.Count > 0)
		{
			//mathf.CeilToIntを使って一番近い切り上げを求める
			//row = 行
			float row = Mathf.CeilToInt(_gridTransform.localPosition.y / 120.0f) + 4;
			// row covers the scrolled offset plus four rows. At a grid y of 250, CeilToInt(2.083)
			// + 4 = 7, so with 5 rows shown two entries are added. If friends run out first,
			// _showItemCount still becomes 7.
			if(row > _showItemCount)
			{
				for(int i = 0;i < row - _showItemCount;i++)
				{
					if(_friendList.Count > 0)
					{
						AddItem();
					}
				}
				_showItemCount = (int)row;
			}
		}

		//アイテム非表示判定
		List<GameObject> _deleteList = new List<GameObject>();
		
		// Matches are collected first and removed afterwards, because removing from a HashSet
		// while iterating over it throws.
		foreach(GameObject obj in _itemHideSet)
		{
			if(obj.transform.position.y <= 1.9f && obj.transform.position.y >= -1.9f)
			{
				_deleteList.Add(obj);
			}
		}
		
		foreach(GameObject delObj in _deleteList)
		{
			_itemHideSet.Remove(delObj);
			delObj.SetActiveRecursively(true);
		}
	}

	//--------------------------------------------------------------
    /*!
     * @brief   閉じるボタン処理
     * @param   なし
     * @return  なし
     */
    //--------------------------------------------------------------
	private void BtnClose()
	{
		//テクスチャが表示されないのを防ぐ
		if(ViewRank._instance != null)	ViewRank._instance.transform.localPosition = new Vector3(0.0f,-38.0f,0.0f);
	
		// The rank view goes back to where it was before ActionLoad moved it, and only then is the
		// popup torn down.
		PopupBaseDestroy(false);
	}
	
	//--------------------------------------------------------------
    /*!
     * @brief   動物ボタン処理
     * @param   in_index		宝箱のインデックス
	 * @return  なし
     */
    //--------------------------------------------------------------
	private void BtnAnimal(int in_index)
	{
		//該当する動物を検索
		for(int i = 0;i < Global.instanse._animalLevelData.Length;i++)
		{
			// Takes the first level-data entry whose type equals the index and opens its detail
			// window. If nothing matches, no window opens.
			if((int)Global.instanse._animalLevelData[i]._type == in_index)
			{
				PopupAnimalDetail._selectIndex = i;
				TopUIManager.instance.OpenAnimalDetailWindow();
				break;
			}
		}
	}
	//--------------------------------------------------------------
    /*!
     * @brief   動物ボタン１処理
     * @param   なし
     * @return  なし
     */
    //--------------------------------------------------------------
	private void Btn1()
	{
		BtnAnimal((int)BlockType.blockBear1);
		// Tints the tier's completion label gold with (255, 204, 0) after opening the detail,
		// whether or not that tier is complete.
		_animalComplete[0].color = new Color32(255, 204, 0, 255);
	}
	
	//--------------------------------------------------------------
    /*!
     * @brief   動物ボタン２処理
     * @param   なし
     * @return  なし
     */
    //--------------------------------------------------------------
	private void Btn2()
	{
		BtnAnimal((int)BlockType.blockBear2);
		_animalComplete[1].color = new Color32(255, 204, 0, 255);
	}
	
	//--------------------------------------------------------------
    /*!
     * @brief   動物ボタン３処理
     * @param   なし
     * @return  なし
     */
    //--------------------------------------------------------------
	private void Btn3()
	{
		BtnAnimal((int)BlockType.blockBear3);
		_animalComplete[2].color = new Color32(255, 204, 0, 255);
	}
}
