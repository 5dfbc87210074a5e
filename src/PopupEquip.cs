/*
 * Lets the player put the animal picked in PopupAnimalDetail._selectIndex into an equip slot, or
 * buy a new slot first. Awake clones the centre animal item and its button left and right to build
 * three columns. RefleshAnimal fills each column from Global._slotCount and _animalLevelData, and
 * shows an open button on columns whose slot is not open yet. Pressing a column's button reaches
 * Btn with that column's index, which sends a server command to set or swap the animal. The
 * command delegates then update _animalLevelData and _animalSlotData and close this popup along
 * with the detail and list windows. Buying a slot runs CoBuySlot, which waits for buySlotResult
 * from the purchase reply, then sends the set command and waits for bSetAnimal.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PopupEquip : PopupBase {
	/// <summary>
	/// Set in Awake and cleared in OnDestroy, so it is non-null only while a popup exists.
	/// </summary>
	public static PopupEquip _instance = null;//インスタンス (こいつはインスペクタで登録しなくて良い)


	public GameObject _blockAttackItem;
	
	/// <summary>
	/// Entry 1 comes from the centre item and entries 0 and 2 from its clones in Awake.
	/// RefleshAnimal fades a tree in when its slot becomes open.
	/// </summary>
	private UITexture[] _trees = new UITexture[Global._maxSlotCount];//木(色々いじるので切り替える)
	public GameObject _btnAnimal;			// [0]動物セットボタン (名前を取りたいだけ)
	public GameObject _animal;				// [1]動物 (中央の項目、左右はこれを複製する)
	/// <summary>
	/// Index 1 is the inspector's _animal and indexes 0 and 2 are its clones. RefleshAnimal hides
	/// the whole item for a slot that is not open and shows it again once the slot is open.
	/// </summary>
	GameObject[] _animals = new GameObject[Global._maxSlotCount];			// [1]動物 (表示・非表示を切り替えるだけ)
	public UITexture _bgAnimal;				// [1]動物の背景
	/// <summary>
	/// Entries 0 and 2 are overwritten in Awake with the clones' "textBg" children, so only entry 1
	/// needs setting in the inspector. The same holds for _powerCount.
	/// </summary>
	public UISlicedSprite[] _textBg = new UISlicedSprite[Global._maxSlotCount];//[2]テキスト用の背景セット
	public UILabel[] _powerCount = new UILabel[Global._maxSlotCount];//[1][2]パワー表示、パワー用ラベル(1と2で二回使いする)
	public AudioClip _audioUpgrade;
	public AudioClip _audioEquip;
	UISprite[] _animalBtnText;				// [1][2]動物のボタン内のテキスト (画像に変更)
	/// <summary>
	/// Start records which slots are open when the popup appears. RefleshAnimal treats an open slot
	/// still marked false here as newly opened, so it plays the fade and fanfare once and then sets
	/// the flag.
	/// </summary>
	bool[] slotOpen = new bool[Global._maxSlotCount];//スロットを開けた時三つのうちだれか開けたかチェック
	public TweenPosition _objSlotAnimal;
	[System.NonSerialized]
	public int selectSlotIndex = 0;
	public UILabel _title;


	// 編集対象選択用変数
	PopupMessage _popup			;			// [**]ポップアップ (ポップアップが一つしか出ないので残す)
	/// <summary>
	/// Static and set by Btn to the pressed column. The command delegates and CoBuySlot read it
	/// later to know which slot the server reply refers to.
	/// </summary>
	public static int _slotIndex;//とび先のスロット場所



	/// <summary>
	/// 0 while waiting, 1 after a successful purchase reply, -1 after a failed one.
	/// CommandDelegate_OpenSlot writes it and CoBuySlot polls it.
	/// </summary>
	private int buySlotResult;
	/// <summary>
	/// CoBuySlot sets it false and CommandDelegate_In sets it true whatever the result, which ends
	/// CoBuySlot's second wait.
	/// </summary>
	private bool bSetAnimal;//召喚処理がすべて終了したかチェック
	
	/// <summary>
	/// Holds the animal type last drawn in each column, so RefleshAnimal plays the drop tween only
	/// when the type changes. It is set to eNone when the slot is empty.
	/// </summary>
	private BlockType[] blockType = new BlockType[5];
	private float blockRotateTimer = -2;
	
	/// <summary>
	/// Builds all three columns before Start runs, because Start's RefleshAnimal indexes every
	/// entry of _animals, _trees, _textBg, _powerCount and _animalBtnText.
	/// </summary>
	void Awake() {
		// 全体
		_instance = this;

		//タイトル
		if (Global.systemLanguage == SystemLanguage.Japanese) {

			// Japanese swaps both the title font and the text; other languages keep what the scene
			// sets.
			_title.font = Global.instanse._titleFont_j;
			_title.text = "選択";
		}


		// 小細工して中心を計算する (中心は_animals[1])
		float offset = 175;
		// With offset 175, a centre item at local x 0 places the left clone at x -175 and the
		// right clone at x 175.
		_animals[1] = _animal;
		_trees[1] = _animal.transform.FindChild("tree").GetComponent<UITexture>();
		
		// もう一項目の生成 (ボタンは動物の親の変数を引用する)
		var leftItem	= Instantiate(_animal	) as GameObject;
		// The clone shares the centre item's parent so the offset is measured in the same local
		// space. Setting transform.parent keeps world scale, so localScale is then reset to one.
		leftItem.transform.parent		= _animal.transform.parent;
		leftItem.transform.localPosition	= _animal.transform.localPosition + Vector3.left  * offset;
		leftItem.transform.localScale		= Vector3.one;
		_animals[0]			 = leftItem;
		_trees[0] = leftItem.transform.FindChild("tree").GetComponent<UITexture>();
		// The left clone gets the tree1 texture and the right one tree3; the centre keeps the
		// texture from its prefab.
		_trees[0].mainTexture = Resources.Load("Texture/UpgradeShop/tree1") as Texture;
		_textBg[0] = leftItem.transform.FindChild("textBg").GetComponent<UISlicedSprite>();
		_powerCount[0] = leftItem.transform.FindChild("Label").GetComponent<UILabel>();
		

		// もう一項目の生成
		var rightItem	= Instantiate(_animal		 ) as GameObject;
		rightItem.transform.parent		= _animal.transform.parent;
		rightItem.transform.localPosition	= _animal.transform.localPosition + Vector3.right * offset;
		rightItem.transform.localScale		= Vector3.one;
		_animals[2]				= rightItem;
		_trees[2] = rightItem.transform.FindChild("tree").GetComponent<UITexture>();
		_trees[2].mainTexture = Resources.Load("Texture/UpgradeShop/tree3") as Texture;
		_textBg[2] = rightItem.transform.FindChild("textBg").GetComponent<UISlicedSprite>(); 
		_powerCount[2] = rightItem.transform.FindChild("Label").GetComponent<UILabel>();

		//動物のパワーの数字、日本語だったらフォント切り替える
		if (Global.systemLanguage == SystemLanguage.Japanese) {
			// Runs over all _maxSlotCount labels, so entry 1 must already be set from the
			// inspector by this point.
			for (int i = 0; i < Global._maxSlotCount; i++) {//パワー用のラベル
				_powerCount[i].font = Global.instanse._shadowFont_j;

			}
		}

		// もう一項目の生成
		_animalBtnText = new UISprite[_animals.Length];
		// The button's text sprite sits under its first child, in the centre button as in its clones.
		_animalBtnText[1] = _btnAnimal.transform.GetChild(0).FindChild("Sprite").GetComponent<UISprite>();
		// Set on the centre button before it is cloned, so the clones start with "Btn2" and are
		// then given "Btn1" and "Btn3". Those handlers pass columns 0, 1 and 2 to Btn.
		_btnAnimal.GetComponent<UIButtonPoko>().functionName = "Btn2";
		var leftBtn	= Instantiate(_btnAnimal) as GameObject;
		leftBtn.transform.parent		= _btnAnimal.transform.parent;
		leftBtn.transform.localPosition	= _btnAnimal.transform.localPosition + Vector3.left  * offset;
		leftBtn.transform.localScale		= Vector3.one;
		_animalBtnText[0] = leftBtn.transform.GetChild(0).FindChild("Sprite").GetComponent<UISprite>();
		leftBtn.GetComponent<UIButtonPoko>().functionName = "Btn1";
		
		// もう一項目の生成
		var rightBtn	= Instantiate(_btnAnimal) as GameObject;
		rightBtn.transform.parent		= _btnAnimal.transform.parent;
		rightBtn.transform.localPosition	= _btnAnimal.transform.localPosition + Vector3.right  * offset;
		rightBtn.transform.localScale		= Vector3.one;
		_animalBtnText[2] = rightBtn.transform.GetChild(0).FindChild("Sprite").GetComponent<UISprite>();
		rightBtn.GetComponent<UIButtonPoko>().functionName = "Btn3";
	}//Awake
	
	void OnDestroy() {
		_instance = null;
	} // OnDestroy
	
	
	/// <summary>
	/// In the tutorial the popup sits at z -207, otherwise at z 560, before PopupBaseStart runs.
	/// </summary>
	void Start () {
		if (TutorialMenu._tutorial) {
			transform.localPosition = new Vector3(0, 0, -207);
		} else {
			transform.localPosition = new Vector3(0, 0, 560);
		}
		PopupBaseStart(true);

		// 動物選択画面を表示
		for (int i = 0; i < Global._maxSlotCount; i++) {
			// Slot i is open when i is below Global._slotCount. For example, a count of 2 opens
			// slots 0 and 1 and leaves slot 2 closed.
			if (Global._slotCount <= i) {//スロット開いていなかったら
				slotOpen[i] = false;
			}else{
				slotOpen[i] = true;
			}
		}
		RefleshAnimal();
		
		_bgAnimal.transform.localScale = new Vector3(550, 238, 1);
	}//Start
	

	void ActionLoad() {
	}
	
	/// <summary>
	///動物のパワーを取得
	/// </summary>
	public static string GetAnimalInfoString(AnimalInfo in_info, bool in_dark = false) {

		// Builds colour-tagged label text: the bracketed hex values set label colours, the first
		// line shows power, and a second line appears only for a special property. The dark flag
		// swaps in dimmer colours.
		string str = null;//表示する文字
		// Starts as the enum name. In Japanese the known properties are replaced with text, and
		// any other value becomes "一般".
		string strProperty = in_info._property.ToString();//日本語だったら特殊属性を日本語に変更する
		if (Global.systemLanguage == SystemLanguage.Japanese) {//日本語だったら特殊属性を日本語に変更
			if (in_info._property == AnimalProperty.CHERRY) {
				strProperty = "チェリー";
			} else if (in_info._property == AnimalProperty.BOMB) {
				strProperty = "爆彈";
			} else if (in_info._property == AnimalProperty.POISON) {
				strProperty = "ポイズン";
			} else {
				strProperty = "一般";
			}//if
		}//if
		
		//ダークフラグ切り替え
		if (in_dark) {
			if (Global.systemLanguage == SystemLanguage.Japanese) {
				// The power is cast to int, so the label shows a whole number.
				str = "[CC8800]パワー[CCCCCC] " + ((int)Global.GetAnimalPower(in_info));
			} else {
				str = "[CC8800]POWER[CCCCCC] " + ((int)Global.GetAnimalPower(in_info));
			}


			// Any property other than the zero value adds the second line. A cherry's power is
			// shown times ten, so _propertyPower 3 prints 30.
			if (in_info._property > 0) {				// 特殊属性持ち
				if (in_info._property == AnimalProperty.CHERRY) {
					str += ("\n" + "[CC8800]" + strProperty + "  [CCCCCC]" + (in_info._propertyPower * 10));
				}else{
					str += ("\n" + "[CC8800]" + strProperty + "  [CCCCCC]" + (in_info._propertyPower));
				}//if
			}//if
			
		} else {
			
			if (Global.systemLanguage == SystemLanguage.Japanese) {
				str = "[FFBB00]パワー[FFFFFF] " + ((int)Global.GetAnimalPower(in_info));
			} else {
				str = "[FFBB00]POWER[FFFFFF] " + ((int)Global.GetAnimalPower(in_info));
			}
			
			if (in_info._property > 0) {				// 特殊属性持ち
				if (in_info._property == AnimalProperty.CHERRY) {
					str += ("\n" + "[FFBB00]" + strProperty + "  [FFFFFF]" + (in_info._propertyPower * 10));
				}else{
					str += ("\n" + "[FFBB00]" + strProperty + "  [FFFFFF]" + (in_info._propertyPower));
				}//if			
			}//if
			
		}//if
		
		return str;
	}//GetAnimalInfoString

	/// <summary>
	/// Resets every slot's _index to -1 and then rebuilds it from _animalLevelData, so after a call
	/// the slot data matches each hatched animal's _slot.
	/// </summary>
	public void RefleshAnimal() {

		
		// ロックブロック対応
	bool canOpenSlot = true;
		// Only the first closed slot gets a live open button. Later closed slots, and all closed
		// slots in the tutorial, are greyed out and lose their collider. With _slotCount 1, slot 1
		// is pressable and slot 2 is grey.
		if (TutorialMenu._tutorial) canOpenSlot = false;



		for (int i = 0; i < _animals.Length; i++) {
			
			Global.instanse._animalSlotData[i]._index = -1;
			if (Global._slotCount <= i) {//開けてないスロット
				
				// 空き枠
				if (Global.systemLanguage == SystemLanguage.Japanese) {
					_animalBtnText[i].spriteName = "open_j";
				} else {
					_animalBtnText[i].spriteName = "open_e";
				}
				
				// ロックブロック対応
				if (!canOpenSlot) {
					_animalBtnText[i].color = new Color(0.5f, 0.5f, 0.5f);
					_animalBtnText[i].transform.parent.FindChild("Background").GetComponent<UISprite>().color = new Color(0.5f, 0.5f, 0.5f);
					// The collider sits on the button root, two parents above the text sprite, so
					// disabling it blocks presses.
					_animalBtnText[i].transform.parent.parent.collider.enabled = false;
				} else {
					_animalBtnText[i].color = Color.white;
					_animalBtnText[i].transform.parent.FindChild("Background").GetComponent<UISprite>().color = Color.white;
					_animalBtnText[i].transform.parent.parent.collider.enabled = true;
				}
				_animals[i].SetActiveRecursively(false);
				canOpenSlot = false;

			} else {//開けたスロット
				_animals[i].SetActiveRecursively(true);
				UITexture texObj		= _animals[i].transform.FindChild("animal").GetComponent<UITexture>();
				int index = 0;
				bool foundAnimal = false;
				foreach (var data in Global.instanse._animalLevelData) {
					// Only hatched animals (_upgrade above zero) whose _slot matches count; the
					// first match wins, and index is that entry's index in _animalLevelData.
					if (data._upgrade > 0 && data._slot == i) {				// 孵化済み
						texObj.material = null;
						texObj.mainTexture	 = Resources.Load("Texture/Animal/" + data._type.ToString()) as Texture;
						texObj.MakePixelPerfect();
						// MakePixelPerfect first resets the texture to its native size, so the 0.8
						// factor does not compound across refreshes.
						texObj.cachedTransform.localScale *= 0.8f;
						texObj.cachedTransform.localPosition = new Vector3(data._offsetX, 20, -10);

						TweenPosition twPos = texObj.GetComponent<TweenPosition>();
						// A new type drops in from y 100 to y 20. Redrawing the same type disables
						// the tween instead, so refreshes do not replay the drop.
						if (blockType[i] != data._type) {
							blockType[i] = data._type;
							twPos.to = new Vector3(data._offsetX, 20, -10);
							twPos.from = new Vector3(data._offsetX, 100, -10);
							twPos.Reset();
							twPos.Play(true);
						} else {
							twPos.enabled = false;
						}

						Global.instanse._animalSlotData[i]._index = index;
						// Uses PopupUpgradeShop's formatter in its bright style.
						_powerCount[i].text = PopupUpgradeShop.GetAnimalInfoString(data, false);//パワー数
						
						//属性がつくと背景を大きくする
						if (data._property > 0) {
							// A property adds a second text line, so the background grows to 120
							// by 34 and the label moves down to y -7.
							_textBg[i].transform.localScale = new Vector3(120, 34, 0);
							_powerCount[i].transform.localPosition = new Vector3(_powerCount[i].transform.localPosition.x, -7, _powerCount[i].transform.localPosition.z);
						}
						
						foundAnimal = true;
						break;
					}//if
					++index;
				}//foreach
				
				// 見つからなかった場合
				if (!foundAnimal) {
					// eNone makes the next animal placed here play the drop. The hidden texture,
					// background and label come back on a later refresh, because the whole item is
					// reactivated recursively.
					blockType[i] = BlockType.eNone;
					texObj.gameObject.active = false;
					_textBg[i].gameObject.active = false;
					_powerCount[i].gameObject.active = false;
				}//if
				
				// ボタン内のテキストを編集
				if (Global.systemLanguage == SystemLanguage.Japanese) {
					_animalBtnText[i].spriteName = "equip_j";
				} else {
					_animalBtnText[i].spriteName = "equip_e";
				}
				if (!slotOpen[i]) {			
				slotOpen[i] = true;
				// The tree starts fully transparent and its TweenColor fades it in.
				_trees[i].color = Color.clear;
				_trees[i].GetComponent<TweenColor>().Play(true);
				AudioClip fan = Resources.Load("Audio/fanfare_S") as AudioClip;
				Global.AudioPlay(fan);
				}
			}//if
			// Resizes the sprite to match whichever sprite name was just set.
			_animalBtnText[i].MakePixelPerfect();
			
		}//for
		
	}//RefleshAnimal
	

	void Update () {
	}//Update
	
	
	
	
	// [0]閉じるボタン押した時の処理
	public void BtnClose() {
		PopupBaseDestroy(false);
	}//BtnClose
	
	
	
	
	/// <summary>
	/// [1]ブロック合成の説明を開く
	/// </summary>
	private void BtnBlockUpgradeQuestion() {
		PopupHelp popupHelp = TopUIManager.instance.OpenPopupHelp().GetComponent<PopupHelp>();
		popupHelp._textData = EString.eHelp_BlockUpgrade;
		popupHelp._imageData = "Texture/helpBlock";
	}//BtnBlockUpgradeQuestion
	
	
	/// <summary>
	/// [1]種族合成の説明を開く
	/// </summary>
	private void BtnAnimalUpgradeQuestion() {
		PopupHelp popupHelp = TopUIManager.instance.OpenPopupHelp().GetComponent<PopupHelp>();
		popupHelp._textData = EString.eHelp_Animal;
		popupHelp._imageData = "Texture/helpAnimal";
	}//BtnAnimalUpgradeQuestion

	
	/// <summary>
	/// 10連ガチャ（チェリー召喚ウィンドウ）を開く
	/// </summary>
	void BtnSummons () {
		if (Global._allCherryCount >= Global._summonsPrice || Global.instanse._tutorialAnimalBuy) {
			TopUIManager.instance.OpenAniSummWindow();
		} else {
			TopUIManager.instance.OpenCherryEmpty();
		}//if
	}//BtnSummons
	
	

	
	/// <summary>
	/// [1]動物リストを開く
	/// </summary>
	void BtnList () {
		TopUIManager.instance.OpenAnimalListWindow();
	}//BtnList
	
	
	/// <summary>
	/// Btn1 to Btn5 map to columns 0 to 4; Awake wires only the first three buttons.
	/// </summary>
	void Btn1 () {
		Btn(0);
	}//Btn1

	void Btn2 () {
		Btn(1);
	}//Btn2
	
	void Btn3 () {
		Btn(2);
	}//Btn3
	
	void Btn4 () {
		Btn(3);
	}//Btn4
	
	void Btn5 () {
		Btn(4);
	}//Btn5
	

	// [1]引数の在庫を使い始める
	IEnumerator CommandDelegate_In(int in_result, string in_data) {
		// On success it records the assignment on both the animal and the slot, then redraws the
		// upgrade shop if it is open. The sound, closing and bSetAnimal run on failure too, so
		// CoBuySlot never waits forever.
		if (in_result == (int)Result.COMMAND_END) {

			// ローカルと見た目の動物データを初期化
			Global.instanse._animalLevelData[PopupAnimalDetail._selectIndex]._slot = _slotIndex;
			Global.instanse._animalSlotData[_slotIndex]._index = PopupAnimalDetail._selectIndex;
			if (PopupUpgradeShop._instance != null) {
				PopupUpgradeShop._instance.RefleshAnimal();
			}
		}//if
		Global.AudioPlay(Global.instanse._audioGetCherry);
		AllClose();

		bSetAnimal = true;
		yield return null;
	}//CommandDelegate_In
	
	// [1]引数の在庫を使い始める
	IEnumerator CommandDelegate_Change(int in_result, string in_data) {
		// 使い始め成功
		if (in_result == (int)Result.COMMAND_END) {
			// 使っていた奴をスロット無しに
			Global.instanse._animalLevelData[Global.instanse._animalSlotData[_slotIndex]._index]._slot = -1;
			// 新しく使う奴をスロットへ
			Global.instanse._animalLevelData[PopupAnimalDetail._selectIndex]._slot = _slotIndex;
			// 対象のスロットのアイテムを差し替え
			Global.instanse._animalSlotData[_slotIndex]._index = PopupAnimalDetail._selectIndex;
			// The previous occupant's _slot was set to -1 before _animalSlotData was overwritten.
			// That order is needed, since the old index is read from the slot data.
			if (PopupUpgradeShop._instance != null) {
				PopupUpgradeShop._instance.RefleshAnimal();
			}
		}//if
		Global.AudioPlay(Global.instanse._audioGetCherry);
		AllClose();
		yield return null;
	}//CommandDelegate_Change
	
	/// <summary>
	/// Closes this popup and the detail window, and the list window only if one exists.
	/// </summary>
	void AllClose() {
		PopupBaseDestroy(false);
		PopupAnimalDetail._instance.BtnClose();
		if (PopupAnimalList._instance != null) {
			PopupAnimalList._instance.BtnClose();
		}
	}//AllClose

	/// <summary>
	/// An open empty slot sends ",type,slot", for example ",7,1". Choosing the animal already in
	/// that slot just closes the windows. Another occupant sends a swap that adds the old animal's
	/// type. A closed slot opens a purchase prompt.
	/// </summary>
	void Btn (int in_index) {

		// スロット数判定
		_slotIndex = in_index;//押したボタンを判別
		if (in_index < Global._slotCount) {															// 開いている場合
			if (Global.instanse._animalSlotData[in_index]._index < 0) {						// 空
				string data = string.Empty;
				data += "," + (int)Global.instanse._animalLevelData[PopupAnimalDetail._selectIndex]._type;
				data += "," + in_index;
				CommandManager.instanse.AddCommend("slotanib.php", data, CommandDelegate_In, true);
			} else if (Global.instanse._animalSlotData[in_index]._index == PopupAnimalDetail._selectIndex) {// 自分
				AllClose();
			} else {																					// 他
				string data = string.Empty;
				data += "," + (int)Global.instanse._animalLevelData[PopupAnimalDetail._selectIndex]._type;
				data += "," + in_index;
				data += "," + (int)Global.instanse._animalLevelData[Global.instanse._animalSlotData[in_index]._index]._type;
				CommandManager.instanse.AddCommend("slotswapanib.php", data, CommandDelegate_Change, true);
			}
		} else {																				// 開いていない場合
			// スロットを開けるポップアップ
			_popup = TopUIManager.instance.OpenPopupMessage("OPEN SLOT", Global.instanse.GetString(EString.eMessageBox_SlotOpen), BoxType.eImageText_Buy, "SlotOpen", false);
			// The prompt stays up after Yes, because PopupSlotOpen or CommandDelegate_OpenSlot
			// closes it with ActionEnd. Yes calls PopupSlotOpen on this object.
			_popup._autoYesDestroy = false;
			_popup.receiveObj = gameObject;
			_popup.functionYes = "PopupSlotOpen";
			_popup._textPrice.text = Global.GetSlotPrice().ToString();
		}//if
	}//Btn
	
	
	
	
	/// <summary>
	/// On success it removes the occupant from _slotIndex on both sides and redraws the columns.
	/// </summary>
	IEnumerator CommandDelegate_Out(int in_result, string in_data) {
		if (in_result == (int)Result.COMMAND_END) {
			
			// ローカルと見た目の動物データをスロット外に
			Global.instanse._animalLevelData[Global.instanse._animalSlotData[_slotIndex]._index]._slot = -1;
			Global.instanse._animalSlotData[_slotIndex]._index = -1;
			// 見た目を初期化
			RefleshAnimal();
		}//if
		yield return null;
	}//CommandDelegate_Out
	
	
	
	/// <summary>
	/// スロット開放ポップアップでYESを押した時
	/// </summary>
	void PopupSlotOpen () {
		
		// With enough gems the prompt stays open until the purchase reply arrives. Otherwise the
		// gem-empty window opens and the prompt closes at once.
		if (Global._gemCount >= Global.GetSlotPrice()) {						// 所持お金が足りていたら

			StartCoroutine(CoBuySlot());
			
		} else {																// 一つでも足りなかったらお金が足りないと表示
			// お金が足りない
			TopUIManager.instance.OpenGemEmpty();
			_popup.ActionEnd();
		}//if
	}//PopupSlotOpen
	
	
	
	/// <summary>
	/// The iPhone player sends ",J0" and any other platform ",J1". After a successful reply the
	/// coroutine sets the animal into _slotIndex. For example, with _slotCount 1, pressing column 1
	/// buys slot 1 and then fills it.
	/// </summary>
	IEnumerator CoBuySlot () {
		
		// スロットを購入する
		buySlotResult = 0;
		bSetAnimal = false;
		{
			
			string data = string.Empty;
			if(Application.platform == RuntimePlatform.IPhonePlayer){
				data += ",J0";
			}else{
				data += ",J1";
			}
			CommandManager.instanse.AddCommend("addslot.php", data, CommandDelegate_OpenSlot, true);
		}
		
		// どっちかが返し終わるまで待つ
		while (true) {
			// A failed purchase ends the coroutine here, so no set command is sent.
			if (buySlotResult == -1) {				yield break;			}
			if (buySlotResult == 1)				break;
			yield return null;
		}
		
		{
			// 開けたスロットに動物をセットする
			string data = string.Empty;
			data += "," + (int)Global.instanse._animalLevelData[PopupAnimalDetail._selectIndex]._type;
			data += "," + _slotIndex;
			CommandManager.instanse.AddCommend("slotanib.php", data, CommandDelegate_In, true);
		}
		
		while (true) {
			if (bSetAnimal)				break;
			yield return null;
		}
		
		yield return null;
	}//CoBuySlot
	
	

	


	/// <summary>
	/// Closes the prompt whatever the result. On success it deducts the slot price and opens one
	/// more slot, and only then releases CoBuySlot by setting buySlotResult to 1.
	/// </summary>
	IEnumerator CommandDelegate_OpenSlot(int in_result, string in_data) {
		
		// ポップアップを閉じる
		_popup.ActionEnd();
		
		if (in_result == (int)Result.COMMAND_END) {
			Global._gemCount -= Global.GetSlotPrice();
			Global._slotCount ++;
			if (PopupUpgradeShop._instance != null) {
				PopupUpgradeShop._instance.RefleshAnimal();
			}
			buySlotResult = 1;
		} else {
			buySlotResult = -1;
			TopUIManager.instance.OpenPopupMessage("INFO", Global.instanse.GetString(EString.eMessageBox_SlotOpenFail), BoxType.eAllText_OK, string.Empty, false);			// 失敗した
		}//if
		yield return null;
	}//CommandDelegate_OpenSlot
}//PopupEquip
