/*
 * Runs an upgrade shop popup with two parts: the attack block upgrade on one side and the animal
 * slots on the other. Awake localizes the labels and clones the middle animal view and its button
 * to the left and right, which gives three slots. Start records which slots are already open and
 * then draws both parts from Global state through RefleshUpgrade and RefleshAnimal. The button
 * handlers queue upatkb.php or addslot.php through CommandManager, and on COMMAND_END the
 * delegates change the Global counters before redrawing, because the refresh methods read only
 * Global. Update animates the block models every frame, and the static _instance is cleared in
 * OnDestroy.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using JsonFx.Json;

public class PopupUpgradeShop : PopupBase {
	// public
	public UILabel		_blockUpgradePrice;	// ブロックアップグレード必要額
	public UILabel		_summonsPrice;
	public UISprite		_summonsCherry;
	public UISprite		_summonsEvent;
	public GameObject	_blockAttackItem;
	public GameObject	_btnAnimal;
	public UISprite		_blockAttackText;
	public UISlicedSprite _blockAttackBg;
	public GameObject	_blockAttackCherry;
	public GameObject	_blockAttackCherryBg;
	public UITexture	_bgBlock;
	public UITexture	_bgAnimal;
	public AudioClip	_audioUpgrade;
	public AudioClip	_audioEquip;
	public TweenPosition	_objSlotAnimal;
	public UILabel		_currBlockLv;
	public UILabel		_nextBlock;
	public UILabel		_nowBlockLv;
	[System.NonSerialized] public int selectSlotIndex;

	public UILabel		_title;
	public UILabel[]		_subTitle;
	public UISprite[]		_btnText;
	public UILabel		_now;

	/// <summary>
	/// While true, the summon price is shown as a free icon and BtnSummons skips the cherry check.
	/// Awake keeps _summonsEvent only if this flag or Global._summonsPriceEvent is set at that
	/// moment.
	/// </summary>
	public static bool	freeSummon;
	UISprite[] _animalBtnText;
	/// <summary>
	/// Sized by Global._maxSlotCount, but Awake fills only indices 0 to 2.
	/// </summary>
	UITexture[] _trees = new UITexture[Global._maxSlotCount];
	GameObject[] _animals = new GameObject[Global._maxSlotCount];
	public GameObject _animal;
	/// <summary>
	/// Remembers which slots were open at the last draw, so RefleshAnimal can play the unlock
	/// effect once for a slot that has just opened.
	/// </summary>
	bool[] slotOpen = new bool[Global._maxSlotCount];
	/// <summary>
	/// Created by ActionLoad and spun by Update. After an upgrade, nextBlock takes the place of
	/// curBlock and a new nextBlock is built.
	/// </summary>
	GameObject curBlock;
	GameObject nextBlock;
	UISprite _summonsFreeIcon;
	UISprite eventSprite;
	PopupMessage _popup;
	float blockAttackSizeCur = 100.0f;
	float blockAttackSizeNext = 125.0f;
	Vector3 blockAttackePosCur = new Vector3(183, 180, -8.0f);
	Vector3 blockAttackePosNext = new Vector3(-60, 160, -10.0f);
	Vector3 blockAttackePosLock = new Vector3(-95, 130, -10.0f);
	/// <summary>
	/// The last animal type drawn in each slot, so the drop-in tween replays only when the type
	/// changes.
	/// </summary>
	BlockType[] blockType = new BlockType[5];
	/// <summary>
	/// Starts at -2, so the next block waits two seconds and then ramps its sway up to full over
	/// one more second.
	/// </summary>
	float blockRotateTimer = -2.0f;

	/// <summary>
	/// Shows upgrade progress in the first subtitle. For example, level 3 of 10 gives "(3/10)". It
	/// overwrites the subtitle text that Awake sets first.
	/// </summary>
	void BlockTextReflesh()
	{
		if(Global.systemLanguage == SystemLanguage.Japanese) {
		_subTitle[0].text = "アップグレード  ("+ Global._userUpgrade +"/"+ Global.maxBlockLevel +")";
		}
		else
		{
		_subTitle[0].text = "ATTACK BLOCK  ("+ Global._userUpgrade +"/"+ Global.maxBlockLevel +")";
		}
	}

	public static PopupUpgradeShop _instance = null;

	/// <summary>
	/// Both language branches destroy the event summon sprite unless an event price or a free
	/// summon is active. Once destroyed, it cannot reappear while this popup lives.
	/// </summary>
	void Awake()
	{
		_instance = this;


		if(Global.systemLanguage == SystemLanguage.Japanese) {
		_title.font			= Global.instanse._titleFont_j;
		_subTitle[0].font	= Global.instanse._shadowFont_j;
		_subTitle[1].font	= Global.instanse._shadowFont_j;
		_nextBlock.font		= Global.instanse._shadowFont_j;
		_now.font			= Global.instanse._shadowFont_j;
		_nowBlockLv.font	= Global.instanse._shadowFont_j;

		_title.text			= "アップグレード";
		_title.SpacingX		= -5;
		_title.transform.localPosition = new Vector3(-40.0f, 344.0f, 0.0f);
		_now.text			= "現在";
		_now.MakePixelPerfect();
		_title.font			= Global.instanse._titleFont_j;
		_subTitle[0].text	= "攻撃ブロック";
		_subTitle[0].SpacingX	= -1;
		_subTitle[1].text	= "アニマルブロック";
		_subTitle[1].SpacingX	= -1;

		_nextBlock.text		= "次へ";
		_btnText[0].spriteName	= "shopU_j";
		_btnText[1].spriteName	= "summons_j";
		_btnText[2].spriteName	= "list_j";
		_btnText[0].MakePixelPerfect();
		_btnText[1].MakePixelPerfect();
		_btnText[2].MakePixelPerfect();
		_nextBlock.MakePixelPerfect();

		_currBlockLv.font	= Global.instanse._shadowFont_j;
		if(Global._summonsPriceEvent || freeSummon) {
		}else{
		GameObject.Destroy(_summonsEvent.gameObject);
		}
		}else{
		if(Global._summonsPriceEvent || freeSummon) {
		}else{
		GameObject.Destroy(_summonsEvent.gameObject);
		}
		}

		// Called after the Japanese subtitle text is set, so it replaces that text.
		BlockTextReflesh();
		// Slot 0 is a clone 175 units to the left, slot 1 is the original in the centre, and slot
		// 2 is a clone 175 units to the right.
		float spaceX = 175.0f;

		_animals[1] = _animal;
		_trees[1] = _animal.transform.FindChild("tree").GetComponent<UITexture>();

		GameObject leftAnimal = Instantiate(_animal) as GameObject;
		leftAnimal.transform.parent = _animal.transform.parent;
		leftAnimal.transform.localPosition = _animal.transform.localPosition + (Vector3.left * spaceX);
		_animals[0] = leftAnimal;
		_trees[0] = leftAnimal.transform.FindChild("tree").GetComponent<UITexture>();
		// Only the clones load new tree textures. The centre keeps the texture from its prefab.
		_trees[0].mainTexture = Resources.Load("Texture/UpgradeShop/tree1") as Texture;

		GameObject rightAnimal = Instantiate(_animal) as GameObject;
		rightAnimal.transform.parent = _animal.transform.parent;
		rightAnimal.transform.localPosition = _animal.transform.localPosition + (Vector3.right * spaceX);
		_animals[2] = rightAnimal;
		_trees[2] = rightAnimal.transform.FindChild("tree").GetComponent<UITexture>();
		_trees[2].mainTexture = Resources.Load("Texture/UpgradeShop/tree3") as Texture;

		// Parallel to _animals. The handler names are set so the left, middle and right buttons
		// reach Btn1, Btn2 and Btn3, which pass slot indices 0, 1 and 2 to Btn.
		_animalBtnText = new UISprite[_animals.Length];
		_animalBtnText[1] = _btnAnimal.transform.GetChild(0).FindChild("Sprite").GetComponent<UISprite>();
		_btnAnimal.GetComponent<UIButtonPoko>().functionName = "Btn2";

		GameObject btnClone = Instantiate(_btnAnimal) as GameObject;
		btnClone.transform.parent = _btnAnimal.transform.parent;
		btnClone.transform.localPosition = _btnAnimal.transform.localPosition + Vector3.left * spaceX;
		_animalBtnText[0] = btnClone.transform.GetChild(0).FindChild("Sprite").GetComponent<UISprite>();
		btnClone.GetComponent<UIButtonPoko>().functionName = "Btn1";

		btnClone = Instantiate(_btnAnimal) as GameObject;
		btnClone.transform.parent = _btnAnimal.transform.parent;
		btnClone.transform.localPosition = _btnAnimal.transform.localPosition + Vector3.right * spaceX;
		_animalBtnText[2] = btnClone.transform.GetChild(0).FindChild("Sprite").GetComponent<UISprite>();
		btnClone.GetComponent<UIButtonPoko>().functionName = "Btn3";

	}

	void OnDestroy()
	{
		_instance = null;
	}

	void Start()
	{
		// The popup sits at z 750 when an item shop popup exists, otherwise at z 800.
		if(PopupItemShop._instance == null) {
		transform.localPosition = new Vector3(0, 0, 800.0f);
		} else {
		transform.localPosition = new Vector3(0, 0, 750.0f);
		}

		PopupBaseStart(true);

		_summonsPrice.text = Global._summonsPrice.ToString();

		// Slot i counts as open when i < _slotCount. For example, _slotCount 2 gives open, open,
		// locked. Filling this before RefleshAnimal keeps the unlock fanfare from firing on the
		// first draw.
		for(int i = 0;i < Global._maxSlotCount;i++) {
			if(Global._slotCount <= i) {
				slotOpen[i] = false;
			}
			else
			{
				slotOpen[i] = true;
			}
		}

		RefleshUpgrade();
		RefleshAnimal();

		_bgBlock.transform.localScale	= new Vector3(368.0f, 239, 1.0f);
		_bgAnimal.transform.localScale	= new Vector3(550.0f, 238, 1.0f);
	}

	/// <summary>
	/// Builds the current and next block models under _window. A texture name is the level padded
	/// to three digits, so when _userUpgrade is 7 the next block loads ThrowShop/008.
	/// </summary>
	void ActionLoad()
	{
		nextBlock = NGUITools.AddChild(_window, _blockAttackItem);
		nextBlock.transform.localPosition = blockAttackePosNext;
		UITexture tex = nextBlock.GetComponent<UITexture>();
		tex.material = null;
		// Past the maximum level, a scaled lock image is shown at its own position instead of a
		// next level.
		if(Global._userUpgrade+1 > Global.maxBlockLevel) {
			tex.mainTexture = Resources.Load("Texture/lock") as Texture;
			nextBlock.GetComponent<TweenScale>().to = new Vector3(71, 88, 1.0f) * 1.2f;
			nextBlock.transform.localPosition = blockAttackePosLock;
		}
		else
		{
			tex.mainTexture = Resources.Load("Texture/ThrowShop/" + string.Format("{0:D3}", Global._userUpgrade+1)) as Texture;
			nextBlock.GetComponent<TweenScale>().to = Vector3.one * blockAttackSizeNext;
		}

		if(Global._userUpgrade >= Global.maxBlockLevel)
		{
			nextBlock.transform.GetChild(0).gameObject.SetActiveRecursively(false);
		}

		curBlock = NGUITools.AddChild(_window, _blockAttackItem);
		curBlock.transform.localPosition = blockAttackePosCur;
		curBlock.GetComponent<TweenScale>().to = Vector3.one * blockAttackSizeCur;
		tex = curBlock.GetComponent<UITexture>();
		tex.material = null;
		tex.mainTexture = Resources.Load("Texture/ThrowShop/" + string.Format("{0:D3}", Global._userUpgrade)) as Texture;
		// The child of the current block is always hidden. The child of the next block is hidden
		// only at the maximum level.
		curBlock.transform.GetChild(0).gameObject.SetActiveRecursively(false);
		if(ViewRank._instance != null)
		{
		// Moves the ranking view off screen to x 3000. BtnClose moves it back to x 0.
		ViewRank._instance.transform.localPosition = new Vector3(3000 ,-38.0f,0.0f);
		}
	}

	void RefleshUpgrade()
	{
		// At the maximum level the next-level label is hidden, and _blockAttackData[_userUpgrade]
		// is never read. The attack data is indexed from 0 for level 1.
		if(Global._userUpgrade >= Global.maxBlockLevel) {
			_currBlockLv.gameObject.SetActive(false);
		}
		else
		if(Global.systemLanguage == SystemLanguage.Japanese) {
		// 次のレベルを使用表示
		_currBlockLv.text = "[FFBB00]LV.[FFFFFF] " + (Global._userUpgrade+1) + "\n" +
			"[FFBB00]パワー[FFFFFF] " + Mathf.FloorToInt(Global.instanse._blockAttackData[Global._userUpgrade]._power);
		}else{
		_currBlockLv.text = "[FFBB00]LV.[FFFFFF] " + (Global._userUpgrade+1) + "\n" +
			"[FFBB00]POWER[FFFFFF] " + Mathf.FloorToInt(Global.instanse._blockAttackData[Global._userUpgrade]._power);
		}

		// 現在使用しているレベル表示
		if(Global.systemLanguage == SystemLanguage.Japanese) {
		// Reads index _userUpgrade-1, so this needs _userUpgrade of at least 1. For example, 3
		// shows LV.3 with data[2], and the next-level label shows LV.4 with data[3].
		_nowBlockLv.text = "[FFBB00]LV.[FFFFFF] " + (Global._userUpgrade) + "\n" +
			"[FFBB00]パワー[FFFFFF] " + Mathf.FloorToInt(Global.instanse._blockAttackData[Global._userUpgrade-1]._power);
		}else{
		_nowBlockLv.text = "[FFBB00]LV.[FFFFFF] " + (Global._userUpgrade) + "\n" +
			"[FFBB00]POWER[FFFFFF] " + Mathf.FloorToInt(Global.instanse._blockAttackData[Global._userUpgrade-1]._power);
		}

		// Read before the maximum check even though only the else branch uses it.
		int blockCost = Global.instanse.GetBlockCost();

		// At the maximum level the price is hidden and the completion sprite is centred at y 0 and
		// greyed. The button two levels above the cherry icon loses its collider, so
		// BtnBlockUpgrade can no longer be triggered.
		if(Global._userUpgrade >= Global.maxBlockLevel) {
			// コスト表記隠す
			_blockUpgradePrice.active = false;
			_blockAttackCherry.active = false;
			_blockAttackCherryBg.active = false;

			if(Global.systemLanguage == SystemLanguage.Japanese)
			{
				_blockAttackText.spriteName = "upComplete_j";
			}
			else
			{
				_blockAttackText.spriteName = "upComplete_e";
			}
			_blockAttackText.MakePixelPerfect();
			_blockAttackText.cachedTransform.localPosition = new Vector3(_blockAttackText.cachedTransform.localPosition.x, 0, _blockAttackText.cachedTransform.localPosition.z);
			_blockAttackText.color = new Color(0.8f, 0.8f, 0.8f);
			_blockAttackBg.color = new Color(0.8f, 0.8f, 0.8f);
			UIButtonPoko upgradeButton = _blockAttackCherry.transform.parent.parent.GetComponent<UIButtonPoko>();
			upgradeButton.bLoopAnimation = false;
			upgradeButton.collider.enabled = false;

		}else{
		// 次のレベルのコストを表示
		_blockUpgradePrice.text = blockCost.ToString();
		}

		BlockTextReflesh();
	}

	/// <summary>
	/// Builds a two-line coloured stat label. in_dark picks the dimmer colours. Power is cast to
	/// int, which truncates it.
	/// </summary>
	public static string GetAnimalInfoString(AnimalInfo in_info, bool in_dark = false)
	{
		string str = null;
		string strProperty = in_info._property.ToString();

		if(Global.systemLanguage == SystemLanguage.Japanese) {
		// In Japanese, CHERRY, BOMB and POISON get their own names and every other property gets
		// the general label. Other languages use the enum name.
		if(in_info._property == AnimalProperty.CHERRY) {
			strProperty = "チェリー";
		}else
		if(in_info._property == AnimalProperty.BOMB) {
			strProperty = "爆彈";
		}else
		if(in_info._property == AnimalProperty.POISON) {
			strProperty = "ポイズン";
		}else
		{
			strProperty = "一般";
		}
		}

		if(in_dark) {
			if(Global.systemLanguage == SystemLanguage.Japanese) {
			str = "[CC8800]パワー[CCCCCC] " + (int)Global.GetAnimalPower(in_info);
			}else{
			str = "[CC8800]POWER[CCCCCC] " + (int)Global.GetAnimalPower(in_info);
			}
			// The property line is added only when the property's underlying value is above 0. A
			// CHERRY power is multiplied by 10, so 3 shows as 30.
			if(in_info._property > 0) {
				if(in_info._property == AnimalProperty.CHERRY) {
					str += "\n[CC8800]" + strProperty + "  [CCCCCC]" + (in_info._propertyPower)*10;
				}else{
					str += "\n[CC8800]" + strProperty + "  [CCCCCC]" + (in_info._propertyPower);
				}
			}
		}else{
			if(Global.systemLanguage == SystemLanguage.Japanese) {
			str = "[FFBB00]パワー[FFFFFF] " + (int)Global.GetAnimalPower(in_info);
			}else{
			str = "[FFBB00]POWER[FFFFFF] " + (int)Global.GetAnimalPower(in_info);
			}
			if(in_info._property > 0) {
				if(in_info._property == AnimalProperty.CHERRY) {
					str += "\n[FFBB00]" + strProperty + "  [FFFFFF]" + (in_info._propertyPower)*10;
				}else{
					str += "\n[FFBB00]" + strProperty + "  [FFFFFF]" + (in_info._propertyPower);
				}
			}
		}

		return str;
	}

	/// <summary>
	/// Clones the cherry sprite into a free icon at x 0 only while none exists, so repeated calls
	/// do not stack icons. Turning the free summon off destroys the icon and restores the price
	/// text.
	/// </summary>
	public void RefleshEventSummon()
	{
		if(freeSummon) {
			if(_summonsFreeIcon == null) {
				GameObject freeIcon = Instantiate(_summonsCherry.gameObject) as GameObject;
				_summonsFreeIcon = freeIcon.GetComponent<UISprite>();
				_summonsFreeIcon.transform.parent = _summonsCherry.transform.parent;
				Vector3 pos = _summonsCherry.transform.localPosition;
				pos.x = 0;
				_summonsFreeIcon.transform.localPosition = pos;
				if(Global.systemLanguage == SystemLanguage.Japanese) {
				_summonsFreeIcon.spriteName = "free_j";
				}else{
				_summonsFreeIcon.spriteName = "free_e";
				}
				_summonsFreeIcon.MakePixelPerfect();
			}
			_summonsPrice.text = string.Empty;
		}else{
			if(_summonsFreeIcon != null) {
				GameObject.Destroy(_summonsFreeIcon.gameObject);
				_summonsFreeIcon = null;
			}
			_summonsPrice.text = Global._summonsPrice.ToString();
		}
	}

	/// <summary>
	/// Redraws every slot from Global. Each slot's _animalSlotData index is reset to -1 and then
	/// set to the list position of the equipped animal.
	/// </summary>
	public void RefleshAnimal()
	{
		RefleshEventSummon();

		bool canOpenSlot = true;

		if(eventSprite != null) {
			// Destroyed at once so a badge from the previous draw is gone before this pass may
			// clone a new one.
			DestroyImmediate(eventSprite.gameObject);
			eventSprite = null;
		}

		for(int j = 0;j < _animals.Length;j++) {
			Global.instanse._animalSlotData[j]._index = -1;

			// Only the first locked slot stays clickable, because canOpenSlot turns false after
			// it. With _slotCount 1, slot 1 can be bought and slot 2 is greyed with its collider
			// off.
			if(Global._slotCount <= j) {
				if(Global.systemLanguage == SystemLanguage.Japanese) {
				_animalBtnText[j].spriteName = "open_j";
				}else{
				_animalBtnText[j].spriteName = "open_e";
				}

				if(!canOpenSlot) {
					_animalBtnText[j].color = new Color(0.5f, 0.5f, 0.5f);
					_animalBtnText[j].transform.parent.FindChild("Background").GetComponent<UISprite>().color = new Color(0.5f, 0.5f, 0.5f);
					_animalBtnText[j].transform.parent.parent.collider.enabled = false;
				}else{
					_animalBtnText[j].color = Color.white;
					_animalBtnText[j].transform.parent.FindChild("Background").GetComponent<UISprite>().color = Color.white;
					_animalBtnText[j].transform.parent.parent.collider.enabled = true;

					// イベントロック解放（1つ前のロックと値段が違う場合、値段が違うので値段が低いロック部分に表示）
					if(j>0) {
						// Slot j is compared with price entry j-1. The badge appears only on the
						// buyable slot, and only when its old price is above its current price.
						if(Global._slotPriceOld[j-1]>Global._slotPrice[j-1]) {
							eventSprite = (Instantiate(_animalBtnText[j].gameObject) as GameObject).GetComponent<UISprite>();
							eventSprite.transform.parent = _animalBtnText[j].transform.parent;
							Vector3 pos = _animalBtnText[j].transform.localPosition;
							pos.x = 0;
							pos.y = 40;
							eventSprite.transform.localPosition = pos;
							eventSprite.spriteName = "event2";
							eventSprite.MakePixelPerfect();
						}
					}
				}
				_animals[j].SetActiveRecursively(false);
				canOpenSlot = false;
			}else
			{
				_animals[j].SetActiveRecursively(true);
				UITexture tex = _animals[j].transform.FindChild("animal").GetComponent<UITexture>();
				GameObject shadow = _animals[j].transform.FindChild("shadow").gameObject;
				int index = 0;
				bool foundAnimal = false;
				// index counts positions in _animalLevelData. The first owned animal whose _slot
				// matches wins, and the loop breaks there.
				foreach(AnimalInfo info in Global.instanse._animalLevelData) {
					if(info._upgrade > 0 && info._slot == j) {
						shadow.active = true;
						tex.material = null;
						tex.mainTexture = Resources.Load("Texture/Animal/" + info._type.ToString()) as Texture;
						tex.MakePixelPerfect();
						tex.cachedTransform.localScale *= 0.8f;
						tex.cachedTransform.localPosition = new Vector3(info._offsetX, 20, -5.0f);
						TweenPosition tp = tex.GetComponent<TweenPosition>();
						// When the type is new, the animal drops from y 100 to y 20. Otherwise the
						// tween is disabled, so the animal stays at its final place.
						if(blockType[j] != info._type) {
							blockType[j] = info._type;
							tp.to = new Vector3(info._offsetX, 20, -5.0f);
							tp.from = new Vector3(info._offsetX, 100, -5.0f);
							tp.Reset();
							tp.Play(true);
						}else
						{
							tp.enabled = false;
						}
						Global.instanse._animalSlotData[j]._index = index;
						foundAnimal = true;
						break;
					}
					index++;
				}

				if(!foundAnimal) {
					// Resetting to eNone means that equipping the same type later still plays the
					// drop-in.
					blockType[j] = BlockType.eNone;
					shadow.active = false;
					tex.gameObject.active = false;
				}

				if(Global.systemLanguage == SystemLanguage.Japanese) {
				_animalBtnText[j].spriteName = "equip_j";
				}else{
				_animalBtnText[j].spriteName = "equip_e";
				}

				// A slot that opened since the last draw fades its tree in from clear and plays a
				// fanfare, then is marked open.
				if(!slotOpen[j]) {
					slotOpen[j] = true;
					_trees[j].color = Color.clear;
					_trees[j].GetComponent<TweenColor>().Play(true);

					AudioClip sound = Resources.Load("Audio/fanfare_S") as AudioClip;
					Global.AudioPlay(sound);
				}
			}
			_animalBtnText[j].MakePixelPerfect();
		}
	}

	void Update()
	{
		if(curBlock != null) {
			// Spins at 210 degrees a second around z with a fixed 20 degree tilt.
			curBlock.transform.localRotation = Quaternion.Euler(new Vector3(20, 0, Time.time * 210.0f));
		}

		if(nextBlock != null) {
			if(Global._userUpgrade < Global.maxBlockLevel) {
				// The timer uses Global._deltaTime while the sway phase uses Time.time. Clamped to
				// 1, it scales the sway amplitude of 45 in x and 20 in y around (-60, 160). At the
				// maximum level the lock does not move.
				blockRotateTimer += Global._deltaTime;
				if(blockRotateTimer > 0.0f) {
					if(blockRotateTimer > 1.0f)blockRotateTimer = 1.0f;
					nextBlock.transform.localPosition = new Vector3(-60 + Mathf.Sin(Time.time * 2.0f) * 45.0f * blockRotateTimer / 1.0f, 160 + Mathf.Sin(Time.time) * 20.0f * blockRotateTimer / 1.0f, -10.0f);
				}
				nextBlock.transform.localRotation = Quaternion.Euler(new Vector3(20, 0, Time.time * 220.0f));
			}
		}

		if(_summonsFreeIcon != null) {
			Vector3 pos = _summonsFreeIcon.cachedTransform.localPosition;
			// Wobbles the free icon by up to 3 units in x.
			pos.x = Mathf.Sin(Time.time * 10.0f) * 3.0f;
			_summonsFreeIcon.cachedTransform.localPosition = pos;
		}
	}
	
	public void BtnClose()
	{
		if(ViewRank._instance != null)
		{
		ViewRank._instance.transform.localPosition = new Vector3(0 ,-38.0f,0.0f);
		}
		PopupBaseDestroy(false);
	}

	void BtnBlockUpgradeQuestion()
	{
		PopupHelp popup = TopUIManager.instance.OpenPopupHelp().GetComponent<PopupHelp>();
		popup._textData = EString.eHelp_BlockUpgrade;
		popup._imageData = "Texture/helpBlock";
	}

	/// <summary>
	/// Runs when the server answers upatkb.php. Nothing changes unless the result is 1.
	/// </summary>
	IEnumerator CommandDelegate_UpgradeBlock(int in_result, string in_data)
	{
		// The cost is read before _userUpgrade is incremented, the same order that BtnBlockUpgrade
		// used when it checked and posted the price.
		if(in_result == (int)Result.COMMAND_END) {
			int price = Global.instanse.GetBlockCost();

			Global._allCherryCount -= price;
			Global._userUpgrade++;
			RefleshUpgrade();
			Global.AudioPlay(_audioUpgrade);
			// The new next block waits two seconds before it starts to sway.
			blockRotateTimer = -2.0f;

			{
			// The old current block shrinks almost to zero and is destroyed after 0.5 seconds,
			// which matches the message delay below.
			TweenScale tScale = curBlock.GetComponent<TweenScale>();
			tScale.from = Vector3.one * blockAttackSizeCur;
			tScale.to = new Vector3(0.01f, 0.01f, 0.01f);
			tScale.Reset();
			tScale.Play(true);
			}

			GameObject.Destroy(curBlock, 0.5f);

			// The former next block slides from wherever its sway left it to the current position
			// and scales from 125 to 100.
			curBlock = nextBlock;
			TweenPosition tPos = curBlock.GetComponent<TweenPosition>();
			tPos.from = curBlock.transform.localPosition;
			tPos.to = blockAttackePosCur;
			tPos.Reset();
			tPos.Play(true);

			{
			TweenScale tScale = curBlock.GetComponent<TweenScale>();
			tScale.from = Vector3.one * blockAttackSizeNext;
			tScale.to = Vector3.one * blockAttackSizeCur;
			tScale.Reset();
			tScale.Play(true);
			}

			curBlock.transform.GetChild(0).gameObject.SetActiveRecursively(false);

			// Built the same way as in ActionLoad for the new level. If no level remains, it
			// becomes the hidden-child lock.
			nextBlock = NGUITools.AddChild(_window, _blockAttackItem);
			nextBlock.transform.localPosition = blockAttackePosNext;
			UITexture tex = nextBlock.GetComponent<UITexture>();
			tex.material = null;

			if(Global._userUpgrade+1 > Global.maxBlockLevel) {
				tex.mainTexture = Resources.Load("Texture/lock") as Texture;
				nextBlock.GetComponent<TweenScale>().to = new Vector3(71, 88, 1.0f) * 1.2f;
				nextBlock.transform.localPosition = blockAttackePosLock;
				nextBlock.transform.GetChild(0).gameObject.SetActiveRecursively(false);
			}
			else
			{
				tex.mainTexture = Resources.Load("Texture/ThrowShop/" + string.Format("{0:D3}", Global._userUpgrade+1)) as Texture;
				TweenScale tScale = nextBlock.GetComponent<TweenScale>();
				tScale.to = Vector3.one * blockAttackSizeNext;
			}

			Invoke("MessageBosBlockUpgrade", 0.5f);

		}
		yield return null;
	}

	/// <summary>
	/// Fills [0] with the old power, [1] with the new power and [2] with the gain. For example, 120
	/// to 150 gives 120, 150 and 30. This reads index _userUpgrade-2, which needs at least one
	/// upgrade to have happened.
	/// </summary>
	void MessageBosBlockUpgrade()
	{
		string str;
		str = Global.instanse.GetString(EString.eMessageBox_BlockUpgrade);
		int curPow = Mathf.FloorToInt(Global.instanse._blockAttackData[Global._userUpgrade-1]._power);
		int oldPow = Mathf.FloorToInt(Global.instanse._blockAttackData[Global._userUpgrade-2]._power);
		str = str.Replace("[0]", (oldPow).ToString());
		str = str.Replace("[1]", (curPow).ToString());
		str = str.Replace("[2]", (curPow - oldPow).ToString());

		PopupMessage popup = TopUIManager.instance.OpenPopupMessage("SHOP", str, BoxType.eImageText_OK, string.Format("{0:D3}", Global._userUpgrade), false);
		popup._imageDir = "Texture/ThrowShop/";
		popup._imageScale = 1.7f;
	}

	void BtnBlockUpgrade()
	{
		int blockCost = Global.instanse.GetBlockCost();

		if(Global._userUpgrade >= Global.maxBlockLevel) {
			// ここには来ない
		}else
		if(blockCost <= Global._allCherryCount) {
			string post = string.Empty;
			// Posts the price as ",<cost>", for example ",500".
			post += "," + blockCost;
			CommandManager.instanse.AddCommend("upatkb.php", post, CommandDelegate_UpgradeBlock, true);
		}else{
			TopUIManager.instance.OpenCherryEmpty();
		}
	}

	void BtnAnimalUpgradeQuestion()
	{
		PopupHelp popup = TopUIManager.instance.OpenPopupHelp().GetComponent<PopupHelp>();
		popup._textData = EString.eHelp_Animal;
		popup._imageData = "Texture/helpAnimal";
	}

	void BtnSummons()
	{
		// Opens the summon window if the player can afford it, is in the animal-buy tutorial, or
		// has a free summon.
		if(Global._allCherryCount >= Global._summonsPrice || Global.instanse._tutorialAnimalBuy || freeSummon) {
			TopUIManager.instance.OpenAniSummWindow();
		}else{
			TopUIManager.instance.OpenCherryEmpty();
		}
	}

	void BtnList()
	{
		TopUIManager.instance.OpenAnimalListWindow();
	}


	
	void Btn1()
	{
		Btn(0);
	}

	void Btn2()
	{
		Btn(1);
	}

	void Btn3()
	{
		Btn(2);
	}

	void Btn4()
	{
		Btn(3);
	}

	void Btn5()
	{
		Btn(4);
	}

	/// <summary>
	/// Set by Btn before any window opens. CommandDelegate_Out reads it later to know which slot to
	/// empty.
	/// </summary>
	static public int _slotIndex;

	void Btn(int in_index)
	{
		_slotIndex = in_index;
		// An open slot opens the animal select window, but only if some animal in
		// _animalLevelDataOrder has _upgrade > 0.
		if(Global._slotCount > in_index) {

			bool anyAnimalOwned = false;
			foreach(AnimalInfo info in Global.instanse._animalLevelDataOrder) {
				if(info._upgrade > 0) {
					anyAnimalOwned = true;
					break;
				}
			}
			if(anyAnimalOwned) {
				TopUIManager.instance.OpenAnimalListSelectWindow();
			}else{
				TopUIManager.instance.OpenPopupMessage(
						"INFO",
						Global.instanse.GetString(EString.eDontHaveAnimal),
						BoxType.eAllText_OK
				);
			}
		}else{
			_popup = TopUIManager.instance.OpenPopupMessage(
				"OPEN SLOT",
				Global.instanse.GetString(EString.eMessageBox_SlotOpen),
				BoxType.eImageText_Buy, "SlotOpen"
			);
			// The buy popup stays open after Yes until ActionEnd is called. Yes calls
			// PopupSlotOpen on this object.
			_popup._autoYesDestroy	= false;
			_popup.receiveObj		= this.gameObject;
			_popup.functionYes		= "PopupSlotOpen";
			_popup._textPrice.text	= Global.GetSlotPrice().ToString();
		}
	}

	IEnumerator CommandDelegate_Out(int in_result, string in_data)
	{
		if(in_result == (int)Result.COMMAND_END) {
			// Uses the slot's stored list index to unassign that animal, so the slot must hold an
			// animal, with an index of at least 0.
			Global.instanse._animalLevelData[Global.instanse._animalSlotData[_slotIndex]._index]._slot = -1;
			Global.instanse._animalSlotData[_slotIndex]._index = -1;
			RefleshAnimal();
		}
		yield return null;
	}

	void PopupSlotOpen()
	{
		if(Global._gemCount >= Global.GetSlotPrice()) {
			string post = string.Empty;

			// The post is a platform marker followed by the slot price, with the price read before
			// _slotCount changes.
			if(Application.platform == RuntimePlatform.IPhonePlayer) {
				post += ",J0";
			}
			else
			{
				post += ",J1";
			}
			post += ","+Global.GetSlotPrice().ToString();
			CommandManager.instanse.AddCommend("addslot.php",post, CommandDelegate_OpenSlot,true);

		}else{
			// Without enough gems, the gem-empty popup opens and the buy popup is closed.
			TopUIManager.instance.OpenGemEmpty();
			_popup.ActionEnd();
		}
	}

	IEnumerator CommandDelegate_OpenSlot(int in_result, string in_data)
	{
		// The buy popup is closed whatever the result.
		_popup.ActionEnd();
		if(in_result == (int)Result.COMMAND_END) {
			// The price is subtracted before _slotCount grows, so it matches the price that was
			// posted. The redraw then finds the new slot unopened in slotOpen and plays its unlock
			// effect.
			Global._gemCount -= Global.GetSlotPrice();
			Global._slotCount++;
			_instance.RefleshAnimal();
		}else{
			TopUIManager.instance.OpenPopupMessage("INFO",Global.instanse.GetString(EString.eMessageBox_SlotOpenFail),BoxType.eAllText_OK);
		}
		yield return null;
	}
}
