/*
 * Runs the animal upgrade shop popup. Awake clones the centre animal stand and its slot button 175
 * units to each side, making three slots whose buttons call Btn1 to Btn3. Start records which
 * slots are already open and draws them with RefleshAnimal. RefleshAnimal puts in each open slot
 * the animal whose _slot matches it, and shows an open button on locked slots. A slot press goes
 * to Btn, which stores the static _slotIndex and opens either the animal selection window or a
 * buy-slot message. That message's Yes calls PopupSlotOpen, which sends addslot.php; its callback
 * charges gems, raises Global._slotCount and redraws. ActionLoad builds the grid of owned animals,
 * and Reflesh tints it.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/*
 * PopupUpgradeShopNは、元のPopupUpgradeShopをベースにした（動物編）
 */
public class PopupUpgradeShopN : PopupBase
{
    /// <summary>
    /// Static handle to the open shop, set in Awake and cleared in OnDestroy; it is null whenever
    /// no shop popup exists.
    /// </summary>
    public static PopupUpgradeShopN _instance = null;

  
    public UILabel  _title;
    public UISprite[] _btnText;
    /// <summary>
    /// Static flag read in Awake, RefleshEventSummon and BtnSummons, so it must be set before those
    /// run to change the banner, the price label or the summon check.
    /// </summary>
    public static bool freeSummon = false;
    private UISprite[] _animalBtnText;
    public UILabel _summonsPrice;
    public UISprite _summonsCherry;
    public UISprite _summonsEvent;
	
    public GameObject _animal;
    public GameObject _blockAttackItem;
    public GameObject _btnAnimal;

    public UIGrid _grid;
    public UITexture _bgAnimal;
    public AudioClip _audioUpgrade;
    public AudioClip _audioEquip;
    public TweenPosition _objSlotAnimal;
	
    /// <summary>
    /// These three arrays are sized by Global._maxSlotCount, but Awake fills only indices 0 to 2.
    /// </summary>
    private UITexture[] _trees = new UITexture[Global._maxSlotCount];
    private GameObject[] _animals = new GameObject[Global._maxSlotCount];
    /// <summary>
    /// Remembers which slots were open at the last draw, so RefleshAnimal can spot a slot opened
    /// since then and play its unlock effect just once.
    /// </summary>
    private bool[] slotOpen = new bool[Global._maxSlotCount];

    [NonSerialized]
    public int  selectSlotIndex = 0;
    [NonSerialized]
    public List<AnimalListItem> _itemList_ = new List<AnimalListItem>();
    /// <summary>
    /// Cloned "free" badge. It exists only while freeSummon is set, and Update wiggles it.
    /// </summary>
    private UISprite _summonsFreeIcon = null;
    /// <summary>
    /// Discount badge over the one purchasable slot; RefleshAnimal destroys it and builds it again
    /// on each call.
    /// </summary>
    private UISprite eventSprite = null;
    /// <summary>
    /// Last animal type drawn per slot, so the drop-in tween plays only when a slot's animal
    /// changes.
    /// </summary>
    private BlockType[] blockType = new BlockType[5];

    private PopupMessage _popup;
    /// <summary>
    /// Slot last pressed. Btn sets it, and CommandDelegate_Out reads it to know which slot to
    /// clear.
    /// </summary>
    public static int _slotIndex;

    private float blockRotateTimer = -2.0f;
	
	private void Awake(){
		_instance = this;
		
		// Japanese gets its own title font, text, spacing and position, plus a Japanese summon
		// sprite. In both languages the event banner is destroyed unless a price event or a free
		// summon is active.
		if (Global.systemLanguage == SystemLanguage.Japanese)
		{
			_title.font = Global.instanse._titleFont_j;
			_title.text = "アップグレード";
            _title.SpacingX = -5;
			_title.transform.localPosition = new Vector3(-40,344,0);
				
			_title.font  = Global.instanse._titleFont_j;
		    _btnText[1].spriteName = "summons_j";
			_btnText[1].MakePixelPerfect();
			
			if(Global._summonsPriceEvent  ||  freeSummon)
			{
			}
			else
			{
                Destroy(_summonsEvent.gameObject);
			}
		}
		else
		{
		    if(Global._summonsPriceEvent  ||  freeSummon)
			{
			}
			else
			{
				Destroy(_summonsEvent.gameObject);
			}
		}

		// Horizontal gap between slots: the side slots sit 175 units left and right of the centre
		// one.
		float spaceX = 175;
		
		// The scene instance is the centre slot (index 1). Its clones become slots 0 and 2, and
		// only their trees get their own textures.
		_animals[1] = _animal;
		_trees[1] = _animal.transform.FindChild("tree").GetComponent<UITexture>();
		
		GameObject leftAnimal = Instantiate(_animal) as GameObject;
		leftAnimal.transform.parent = _animal.transform.parent;
		leftAnimal.transform.localPosition = _animal.transform.localPosition + (Vector3.left*spaceX);
		_animals[0] = leftAnimal;
		_trees[0] = leftAnimal.transform.FindChild("tree").GetComponent<UITexture>();
		_trees[0].mainTexture =Resources.Load("Texture/UpgradeShop/tree1") as Texture;


		GameObject rightAnimal = Instantiate(_animal) as GameObject;
		rightAnimal.transform.parent = _animal.transform.parent;
		rightAnimal.transform.localPosition = _animal.transform.localPosition + (Vector3.right*spaceX);
		_animals[2] = rightAnimal;
		_trees[2] = rightAnimal.transform.FindChild("tree").GetComponent<UITexture>();
		_trees[2].mainTexture =Resources.Load("Texture/UpgradeShop/tree3") as Texture;

		
		// Each entry is the label sprite under a slot button, later switched between open and
		// equip sprites.
		_animalBtnText = new UISprite[_animals.Length];
		_animalBtnText[1] = _btnAnimal.transform.GetChild(0).FindChild("Sprite").GetComponent<UISprite>();
		// functionName sends each press to Btn1, Btn2 or Btn3, and so to Btn(0..2). The clones
		// copy the centre button's value, so each clone's value is overwritten below.
		_btnAnimal.GetComponent<UIButtonPoko>().functionName = "Btn2";
		
		GameObject leftBtn = Instantiate(_btnAnimal) as GameObject;
		leftBtn.transform.parent = _btnAnimal.transform.parent;
		leftBtn.transform.localPosition = _btnAnimal.transform.localPosition + (Vector3.left*spaceX);
		_animalBtnText[0] = leftBtn.transform.GetChild(0).FindChild("Sprite").GetComponent<UISprite>();
		leftBtn.GetComponent<UIButtonPoko>().functionName = "Btn1";



		GameObject rightBtn = Instantiate(_btnAnimal) as GameObject;
		rightBtn.transform.parent = _btnAnimal.transform.parent;
		rightBtn.transform.localPosition = _btnAnimal.transform.localPosition + (Vector3.right*spaceX);
		_animalBtnText[2] = rightBtn.transform.GetChild(0).FindChild("Sprite").GetComponent<UISprite>();
		rightBtn.GetComponent<UIButtonPoko>().functionName = "Btn3";
		
	}
	
	private void OnDestroy(){
		_instance = null;
	}
	
	private void Start () {
        // The popup's z depth depends on whether the item shop popup is open: 750 when it is, 800
        // when it is not.
        if (PopupItemShop._instance == null)
        {
            transform.localPosition = new Vector3(0.0f, 0.0f, 800.0f);
        }
        else
        {
            transform.localPosition = new Vector3(0.0f, 0.0f, 750.0f);

        }
        PopupBaseStart(true);
		
		_summonsPrice.text = Global._summonsPrice.ToString();


        // Slots below Global._slotCount count as open; with _slotCount 2 and three slots this
        // gives [true, true, false]. The snapshot is taken before the first RefleshAnimal, so
        // slots already open play no unlock effect.
        for (int i = 0; i < Global._maxSlotCount; i++)
        {
            if (Global._slotCount <= i)
            {
                slotOpen[i] = false;
            }
            else
            {
                slotOpen[i] = true;
            }
        }

        RefleshAnimal();
        _bgAnimal.transform.localScale = new Vector3(550,238,1);
	}
	
	private void ActionLoad()
	{
		// ViewRank is moved off to x 3000 while the list is shown, and BtnClose moves it back to x
		// 0.
		if(ViewRank._instance != null)
		    ViewRank._instance.transform.localPosition = new Vector3(3000,-38,0);
		
		GameObject itemPrefab = (GameObject)Resources.Load("Prefab/AnimalListItemN");
		
        //------------------------
        //実際に生成する個数調整
        int openNum = 0;
        // Animals that are open or upgraded decide how many list items get built.
        foreach (AnimalInfo i_info in Global.instanse._animalLevelDataOrder)
        {
            if (i_info._open || i_info._upgrade > 0)
            {
                openNum += 1;
            }
        }
        int createNum = openNum;
        //------------------------
        for (int j = 0; j < 5; j++)
        {
            if (createNum <= 0)
            {
                break;
            }
            GameObject clone = NGUITools.AddChild(_grid.gameObject, itemPrefab);
            AnimalListItem item = clone.transform.FindChild("Line" + 1).GetComponent<AnimalListItem>();
            item._waitFrame = j;
            _itemList_.Add(item);
            createNum--;
            for (int i = 1; i < 8; i++)
            {
                if (createNum <= 0)
                {
                    break;
                }
                AnimalListItem item2 = NGUITools.AddChild(clone.gameObject, item.gameObject).GetComponent<AnimalListItem>();
                _itemList_.Add(item2);

                // i % 4 picks the column and i / 4 the row. For example, i = 5 gives column 1 and
                // row 1, so the item lands at (-70, -286.75667). Item 0 keeps the prefab's own
                // position.
                item2.transform.localPosition = new Vector3(-210 + 140 * (i % 4), -90.75667f - 196 * (i / 4));
                item2._waitFrame = j;
                createNum--;
            }

        }
        int count = 0;
		// count follows the creation order, so the n-th qualifying animal fills the n-th list
		// item.
		foreach(AnimalInfo info in Global.instanse._animalLevelDataOrder)
		{
            if (info._open || info._upgrade > 0)
            {
                // Reflesh reads _animalLevelData with this _index, so it must hold
                // _orderHelpIndex.
                _itemList_[count]._index = info._orderHelpIndex;


                if (info._class == 4)
                {
                    _itemList_[count]._bg.spriteName = "animalListBg" + info._class;
                }
                else
                {
                    _itemList_[count]._bg.spriteName = "animalListBg" + info._class;
                }
                _itemList_[count]._bg.MakePixelPerfect();

                _itemList_[count]._animalName.text = Global.instanse.GetString(EString.eList_Animal + info._orderHelpIndex);
                // The gem icon is removed for free animals. Only bear types keep the gift box:
                // bear2 and bear3 swap in their own box textures, and bear1 keeps the prefab's.
                if (info._cost <= 0)
                {
                    DestroyImmediate(_itemList_[count]._gem);
                }
                if (info._type == BlockType.blockBear1 || info._type == BlockType.blockBear2 || info._type == BlockType.blockBear3)
                {
                    if (info._type == BlockType.blockBear2)
                    {
                        _itemList_[count]._gift.material = null;
                        _itemList_[count]._gift.mainTexture = Resources.Load("Texture/giftBox2") as Texture2D;

                    }
                    else if (info._type == BlockType.blockBear3)
                    {
                        _itemList_[count]._gift.material = null;
                        _itemList_[count]._gift.mainTexture = Resources.Load("Texture/giftBox3") as Texture2D;

                    }
                   
                }
                else
                {
                    DestroyImmediate(_itemList_[count]._gift);
                }


                count++;
            }
		}
        // Tints are applied before the grid is laid out again.
        Reflesh();
        _grid.Reposition();
	}
    /// <summary>
    /// Tints each list item from its animal's upgrade level. Level 0 or below shows a
    /// half-transparent black silhouette. Level 1 shows white with no label. Level 3, for example,
    /// shows white with the label "3".
    /// </summary>
    public void Reflesh()
    {
        foreach (AnimalListItem i_item in _itemList_)
        {
            AnimalInfo info = Global.instanse._animalLevelData[i_item._index];
            if (info._upgrade <= 0)
            {
                i_item._animalTexture.color = new Color(0f, 0f, 0f, .5f);
            }
            else
            {
                i_item._animalTexture.color = Color.white;
            }
            if (info._upgrade > 1)
            {
                i_item._upgrade.active=true;
                i_item._upgrade.text = info._upgrade.ToString();
                
            }
            else
            {
                i_item._upgrade.active = false;
            }
           
        }
    }
    /// <summary>
    /// Builds NGUI colour-tagged text: a power line, then a property line when the property value
    /// is above 0. in_dark picks dimmer tag colours. CHERRY power is shown times 10, so
    /// _propertyPower 3 reads 30. In Japanese the property names are translated, and every property
    /// other than CHERRY, BOMB and POISON gets the general label; other languages show the enum
    /// name.
    /// </summary>
    public static string GetAnimalInfoString(AnimalInfo in_info,bool in_dark = false)
    {
        string baseInfo = null;
        string strProperty = in_info._property.ToString();

        if (Global.systemLanguage == SystemLanguage.Japanese)
        {
            if (in_info._property == AnimalProperty.CHERRY)
            {
                strProperty = "チェリー";
            }
            else if (in_info._property == AnimalProperty.BOMB)
            {
                strProperty = "爆彈";
            }
            else if (in_info._property == AnimalProperty.POISON)
            {
                strProperty = "ポイズン";
            }
            else
            {
                strProperty = "一般";
            }
        }

        if (in_dark)
        {
            if (Global.systemLanguage == SystemLanguage.Japanese)
            {
                baseInfo = "[CC8800]パワー[CCCCCC] " + (int)Global.GetAnimalPower(in_info);
            }
            else
            {
                baseInfo = "[CC8800]POWER[CCCCCC] " + (int)Global.GetAnimalPower(in_info);
            }

            if ((int)in_info._property > 0)
            {
                if (in_info._property == AnimalProperty.CHERRY)
                {
                    baseInfo += "\n[CC8800]" + strProperty + "  [CCCCCC]" + in_info._propertyPower*10;
                }
                else
                {
                    baseInfo += "\n[CC8800]" + strProperty + "  [CCCCCC]" + in_info._propertyPower;
                }
            }
        }
        else
        {
            if (Global.systemLanguage == SystemLanguage.Japanese)
            {
                baseInfo = "[FFBB00]パワー[FFFFFF] " + (int)Global.GetAnimalPower(in_info);
            }
            else
            {
                baseInfo = "[FFBB00]POWER[FFFFFF] " + (int)Global.GetAnimalPower(in_info);
            }

            if ((int)in_info._property > 0)
            {
                if (in_info._property == AnimalProperty.CHERRY)
                {
                    baseInfo += "\n[FFBB00]" + strProperty + "  [FFFFFF]" + in_info._propertyPower * 10;
                }
                else
                {
                    baseInfo += "\n[FFBB00]" + strProperty + "  [FFFFFF]" + in_info._propertyPower;
                }
            }
        }
        return baseInfo;
    }

    /// <summary>
    /// Safe to call again and again: the badge is cloned from the cherry icon only when it is
    /// missing, centred at x 0, and the price text is cleared. With the flag off, the badge is
    /// destroyed and the price comes back.
    /// </summary>
    public void RefleshEventSummon()
    {
        if (freeSummon)
        {
            if (_summonsFreeIcon == null)
            {
                GameObject freeIcon = Instantiate(_summonsCherry.gameObject) as GameObject;
                _summonsFreeIcon = freeIcon.GetComponent<UISprite>();
                _summonsFreeIcon.transform.parent = _summonsCherry.transform.parent;
                Vector3 pos = _summonsCherry.transform.localPosition;
                pos.x = 0;
                _summonsFreeIcon.transform.localPosition = pos;
                if (Global.systemLanguage == SystemLanguage.Japanese)
                {
                    _summonsFreeIcon.spriteName = "free_j";
                }
                else
                {
                    _summonsFreeIcon.spriteName = "free_e";
                }
                _summonsFreeIcon.MakePixelPerfect();
            }
            _summonsPrice.text = string.Empty;
        }
        else
        {
            if (_summonsFreeIcon != null)
            {
                Destroy(_summonsFreeIcon.gameObject);
                _summonsFreeIcon = null;
            }
            _summonsPrice.text = Global._summonsPrice.ToString();
        }
    }

	/// <summary>
	/// Redraws every slot from Global data and clears each slot's _index before searching again, so
	/// an empty slot reads -1.
	/// </summary>
	public void RefleshAnimal()
	{
        RefleshEventSummon();

		// Only the first locked slot can be bought. After it, this becomes false, so later locked
		// slots are greyed and their colliders turned off. With _slotCount 1, slot 1 can be bought
		// and slot 2 is greyed.
		bool canOpenSlot = true;

        if (eventSprite != null)
        {
            DestroyImmediate(eventSprite.gameObject);
            eventSprite = null;
        }
		for(int i = 0; i < _animals.Length; i++)
		{
		    Global.instanse._animalSlotData[i]._index = -1;
            if (Global._slotCount <= i)
            {  // オープンできる
                if (Global.systemLanguage == SystemLanguage.Japanese)
                {
                    _animalBtnText[i].spriteName = "open_j";
                }
                else
                {
                    _animalBtnText[i].spriteName = "open_e";
                }
                if (!canOpenSlot)
                {  // オープンできない
                    _animalBtnText[i].color = new Color(.5f, .5f, .5f);
                    _animalBtnText[i].transform.parent.FindChild("Background").
                        GetComponent<UISprite>().color = new Color(.5f, .5f, .5f);
                    _animalBtnText[i].transform.parent.parent.
                        collider.enabled = false;
                }
                else
                {  // オープンできる
                    _animalBtnText[i].color = Color.white;
                    _animalBtnText[i].transform.parent.FindChild("Background").
                        GetComponent<UISprite>().color = Color.white;
                    _animalBtnText[i].transform.parent.parent.
                        collider.enabled = true;
                    // The badge shows when the price at i-1 is below its old price. The i > 0
                    // guard keeps the index from reaching -1.
                    if(i>0&&Global._slotPriceOld[i-1] > Global._slotPrice[i-1])
                    {
                        eventSprite = (Instantiate(_animalBtnText[i].gameObject) as GameObject).GetComponent<UISprite>();
                        eventSprite.transform.parent = _animalBtnText[i].transform.parent;
                        Vector3 pos = _animalBtnText[i].transform.localPosition;
                        pos.x = 0;
                        pos.y = 40;
                        eventSprite.transform.localPosition = pos;
                        eventSprite.spriteName = "event2";
                        eventSprite.MakePixelPerfect();
                        
                    }
                }
                // A locked slot hides its whole animal stand.
                _animals[i].SetActiveRecursively(false);
                canOpenSlot = false;
                
            }
            else
            {
                _animals[i].SetActiveRecursively(true);
                UITexture tex = _animals[i].transform.FindChild("animal").GetComponent<UITexture>();
                GameObject texShadow = _animals[i].transform.FindChild("shadow").gameObject;
                int index = 0;
                bool foundAnimal = false;
                // index is the position in _animalLevelData, not in the ordered list.
                // CommandDelegate_Out indexes _animalLevelData with this value.
                foreach (AnimalInfo info in Global.instanse._animalLevelData)
                {
                    // The first animal that is upgraded and assigned to this slot fills it, and
                    // the search stops there.
                    if (info._upgrade > 0 && info._slot == i)
                    {
                        texShadow.active = true;
                        tex.material = null;
                        tex.mainTexture = Resources.Load("Texture/Animal/" + info._type.ToString()) as Texture;
                        tex.MakePixelPerfect();
                        // The scale is shrunk to 0.8 after MakePixelPerfect sets the native size;
                        // doing it before would be undone.
                        tex.cachedTransform.localScale *= 0.8f;
                        tex.cachedTransform.localPosition = new Vector3(info._offsetX, 20, -5);
                        TweenPosition tp = tex.GetComponent<TweenPosition>();
                        // A new type drops in from y 100 to 20. The same type disables the tween,
                        // so the animal stays still.
                        if (blockType[i] != info._type)
                        {
                            blockType[i] = info._type;
                            tp.to = new Vector3(info._offsetX, 20, -5);
                            tp.from = new Vector3(info._offsetX, 100, -5);
                            tp.Reset();
                            tp.Play(true);
                        }
                        else
                        {
                            tp.enabled = false;
                        }
                        Global.instanse._animalSlotData[i]._index = index;
                        foundAnimal = true;
                        break;
                    }
                    index++;
                }
                // An empty slot clears its remembered type, so the next animal put in it animates.
                if (!foundAnimal)
                {
                    blockType[i] = BlockType.eNone;
                    texShadow.active = false;
                    tex.gameObject.active = false;
                }
                if (Global.systemLanguage == SystemLanguage.Japanese)
                {
                    _animalBtnText[i].spriteName = "equip_j";
                }
                else
                {
                    _animalBtnText[i].spriteName = "equip_e";
                }

                // A slot opened since the last draw fades its tree in from clear and plays a
                // fanfare, then is marked open so this happens once.
                if (!slotOpen[i])
                {
                    slotOpen[i] = true;
                    _trees[i].color = Color.clear;
                    _trees[i].GetComponent<TweenColor>().Play(true);
                    AudioClip sound = Resources.Load("Audio/fanfare_S") as AudioClip;
                    Global.AudioPlay(sound);
                }
            }
            _animalBtnText[i].MakePixelPerfect();
		}
	}
	
	private void Update () {	
	    if(_summonsFreeIcon != null)
	    {
	        Vector3 pos = _summonsFreeIcon.cachedTransform.localPosition;
	        // Moves the badge side to side by up to 3 units, at 10 radians per second.
	        pos.x = Mathf.Sin(Time.time*10)*3;
	        _summonsFreeIcon.cachedTransform.localPosition = pos;
	    }
	}

	public void BtnClose()
	{
        if(ViewRank._instance != null)
		    ViewRank._instance.transform.localPosition = new Vector3(0,-38,0);
        PopupBaseDestroy(false);
	}
	private void BtnBlockUpgradeQuestion()
	{
	    PopupHelp popup = TopUIManager.instance.OpenPopupHelp().GetComponent<PopupHelp>();
	    popup._textData = EString.eHelp_BlockUpgrade;
	    popup._imageData = "Texture/helpBlock";
	}
	private void BtnAnimalUpgradeQuestion()
	{
		
	    PopupHelp popup = TopUIManager.instance.OpenPopupHelp().GetComponent<PopupHelp>();
	    popup._textData = EString.eHelp_Animal;
	    popup._imageData = "Texture/helpAnimal";
	}
    private void BtnSummons()
    {
        // Summoning is allowed with enough cherries, during the tutorial purchase, or when free;
        // otherwise the cherry-empty popup opens.
        if (Global._allCherryCount >= Global._summonsPrice || Global.instanse._tutorialAnimalBuy == true || freeSummon)
        {
            TopUIManager.instance.OpenAniSummWindow();
        }
        else
        {

            TopUIManager.instance.OpenCherryEmpty();
        }
    }
   
    private void BtnList()
    {
    	TopUIManager.instance.OpenAnimalListWindow();
    }
    /// <summary>
    /// Btn1 to Btn5 map to slot indices 0 to 4.
    /// </summary>
    private void Btn1()
    {
        Btn(0);
    }
    private void Btn2()
    {
        Btn(1);
    }
    private void Btn3()
    {
        Btn(2);
    }
    private void Btn4()
    {
        Btn(3);
    }
    private void Btn5()
    {
        Btn(4);
    }
	/// <summary>
	/// Stores the slot, then handles an open slot by opening the select window if any animal is
	/// owned, or an info message if none is. A locked slot opens a buy message instead.
	/// </summary>
	private void Btn(int in_index)
	{
        _slotIndex = in_index;
		if(Global._slotCount > in_index)
		{
			bool anyAnimalOwned = false;
			foreach(AnimalInfo i_info in Global.instanse._animalLevelDataOrder)
			{
                if (i_info._upgrade > 0)
				{
                    anyAnimalOwned = true;
					break;
				}
			}
			if(anyAnimalOwned)
			{
			    TopUIManager.instance.OpenAnimalListSelectWindow();
			}
			else
			{
			    TopUIManager.instance.OpenPopupMessage("INFO", Global.instanse.GetString(EString.eDontHaveAnimal),BoxType.eAllText_OK,string.Empty,false);
			}
		}
		else
		{
				_popup = TopUIManager.instance.OpenPopupMessage("OPEN SLOT", Global.instanse.GetString(EString.eMessageBox_SlotOpen),BoxType.eImageText_Buy,"SlotOpen",false);
				// With auto-close off, the message stays up until PopupSlotOpen or its callback
				// calls ActionEnd; a Yes press calls PopupSlotOpen on this object.
				_popup._autoYesDestroy = false;
				_popup.receiveObj = gameObject;
				_popup.functionYes = "PopupSlotOpen";

				_popup._textPrice.text = Global.GetSlotPrice().ToString();
		}
	}

	/// <summary>
	/// On COMMAND_END this unassigns the animal found in slot _slotIndex, using the index
	/// RefleshAnimal stored, and redraws. It relies on neither value having changed since the
	/// press.
	/// </summary>
	private IEnumerator CommandDelegate_Out(int in_result, string in_data)
	{
		if(in_result == (int)Result.COMMAND_END)
		{
			// サーバーで終了したコマンドの結果処理
            Global.instanse._animalLevelData[Global.instanse._animalSlotData[_slotIndex]._index]._slot = -1;
            Global.instanse._animalSlotData[_slotIndex]._index = -1;
			RefleshAnimal();
		}
		yield return null;
	}
	/// <summary>
	/// Checks gems, then posts the platform code and the price; an iPhone with price 30 sends
	/// ",J0,30". Without enough gems it opens the gem-empty popup and closes the message.
	/// </summary>
	private void PopupSlotOpen()
	{
        if (Global._gemCount >= Global.GetSlotPrice())
		{
			string post = string.Empty;
	        if (Application.platform == RuntimePlatform.IPhonePlayer)
			{
				post += ",J0";
			}
			else
			{
				post += ",J1";
			}
				
            post += "," + Global.GetSlotPrice().ToString();
            CommandManager.instanse.AddCommend("addslot.php",post, new CommandDelegate(CommandDelegate_OpenSlot), true);
				
		}
		else
		{
            TopUIManager.instance.OpenGemEmpty();
			
			_popup.ActionEnd();
		}
	}

    /// <summary>
    /// The message is closed first on every result. The price is read before _slotCount++, in the
    /// same order as when Btn showed it.
    /// </summary>
    private IEnumerator CommandDelegate_OpenSlot(int in_result, string in_data)
    {
        _popup.ActionEnd();
        
        if (in_result == (int)Result.COMMAND_END)
        {
            // サーバーで終了したコマンドの結果処理
            Global._gemCount -= Global.GetSlotPrice();
            Global._slotCount++;
            RefleshAnimal();
        }
        else
        {
            TopUIManager.instance.OpenPopupMessage("INFO", Global.instanse.GetString(EString.eMessageBox_SlotOpenFail), BoxType.eAllText_OK, string.Empty, false);
        }
        yield return null;
    }
  
	
}
