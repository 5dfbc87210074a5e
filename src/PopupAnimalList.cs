/*
 * Builds the scrolling grid of animals that are open or owned, in display order, and handles
 * summoning. _instance is set in Awake and cleared in OnDestroy, so the detail card can call
 * Reflesh after a purchase. Start localizes the popup and removes the event button unless a price
 * event or a free summon is active. ActionLoad runs when the base fade ends: it builds pages of up
 * to 12 items each, at most 5 pages, binds each item to its data, and moves the upgrade shop
 * off-screen until BtnClose puts it back.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using JsonFx.Json;

public class PopupAnimalList : PopupBase {
	public UIGrid			_grid;							//グリッド
	public UILabel			_title;							//タイトル
	
	public UILabel			_cherryPrice;					

	public UISprite			_btnText;						//OK

	public UISprite			_btnEvent;						//イベントボタン
	public UISprite			_summonsCherry;					//サモンアイコン

	/// <summary>
	/// Cloned from the cherry icon. It exists only while a free summon is shown.
	/// </summary>
	UISprite				_summonsFreeIcon;				//無料アイコン

	[NonSerialized]
	public List<AnimalListItem>	_itemList_ = new List<AnimalListItem>();		



	Vector3		shopPosition = Vector3.zero;					//一時データ入れ用

	public static PopupAnimalList _instance = null;			//インスタンス

	void Awake(){
		_instance = this;
	
		_cherryPrice.text = Global._summonsPrice.ToString();
	}
	void OnDestroy(){
		_instance = null;
	}

	/// <summary>
	/// Safe to call more than once: the free icon is cloned only the first time and removed when
	/// the free summon ends, which also brings back the price text.
	/// </summary>
	public void RefleshEventSummon(){
		if( PopupUpgradeShop.freeSummon ){
			if(_summonsFreeIcon == null){
				GameObject freeIcon = Instantiate(_summonsCherry.gameObject) as GameObject;
				_summonsFreeIcon = freeIcon.GetComponent<UISprite>();
				_summonsFreeIcon.transform.parent = _summonsCherry.transform.parent;
				// Same height as the cherry icon, centred horizontally. Update then wobbles it
				// around x = 0.
				Vector3 v = _summonsCherry.transform.localPosition;
				v.x = 0;
				_summonsFreeIcon.transform.localPosition = v;
				
				if(Global.systemLanguage == SystemLanguage.Japanese){
					_summonsFreeIcon.spriteName = "free_j";						
				}else{
					_summonsFreeIcon.spriteName = "free_e";
				}
				_summonsFreeIcon.MakePixelPerfect();
			}
			_cherryPrice.text = string.Empty;
		}else{
			if(_summonsFreeIcon != null ){
				Destroy(_summonsFreeIcon.gameObject);	
				_summonsFreeIcon = null;
			}
			_cherryPrice.text = Global._summonsPrice.ToString();	
		}
	}


	
	// Use this for initialization
	void Start () {
		#region setText
		if(Global.systemLanguage == SystemLanguage.Japanese){
			_btnText.spriteName = "summons_j";
			_btnText.MakePixelPerfect();

			_title.font = Global.instanse._titleFont_j;
			_title.text = "アニマルリスト";
			_title.SpacingX = -5;

			_title.transform.localPosition = new Vector3(0f, 346f, -24f);

			// Both languages remove the event button under the same condition.
			if(!Global._summonsPriceEvent && PopupUpgradeShop.freeSummon == false ){
				Destroy(_btnEvent.gameObject);
			}
		}else{
			if(!Global._summonsPriceEvent && PopupUpgradeShop.freeSummon == false ){
				Destroy(_btnEvent.gameObject);
			}
		}
		#endregion
		
		RefleshEventSummon();

		transform.localPosition = new Vector3(0, 0, 700);
		PopupBaseStart(true);
	}
	
	public void Reflesh(){
		// Each item's _index points into _animalLevelData and is set in ActionLoad.
		foreach(AnimalListItem pItem in _itemList_){
			
			AnimalInfo data = Global.instanse._animalLevelData[pItem._index];
			if(data._upgrade <= 0){
				pItem._animalTexture.color = new Color(0f, 0f, 0f, 0.5f);
			}else{
				pItem._animalTexture.color = Color.white;
			}

			if(data._upgrade > 1){
				pItem._upgrade.active = true;
				pItem._upgrade.text = data._upgrade.ToString();
			}else{
				pItem._upgrade.active = false;
			}			
		}
	}
	void ActionLoad(){
		GameObject itemPrefab = (GameObject)Resources.Load("Prefab/AnimalListItem");

		//イベント用の情報をスキップ
		int dataMax = 0;
		// Animals that are neither open nor owned are skipped. The binding loop below uses the
		// same filter, so the counts match _itemList_.
		foreach (AnimalInfo data in Global.instanse._animalLevelDataOrder) {
			if(data._open || data._upgrade > 0 ){
				dataMax++;
			}
		}

		int adjustCount = dataMax;

		for(int i = 0;i < 5;i++){
		
			if(adjustCount <= 0 ){
				break;
			}

			
			GameObject page = NGUITools.AddChild(_grid.gameObject, itemPrefab);
			// Each page's first item is the prefab's "Line1" child, and the rest are clones of it.
			// _waitFrame is the page number.
			AnimalListItem firstItem = page.transform.FindChild("Line" + 1).GetComponent<AnimalListItem>();
			firstItem._waitFrame = i;
			_itemList_.Add(firstItem);

			adjustCount--;
			
			
			
			for(int n = 1;n < 12;n++){
				
				if(adjustCount <= 0 ){
					break;
				}
				
				AnimalListItem item = NGUITools.AddChild(page.gameObject, firstItem.gameObject).GetComponent<AnimalListItem>();
				_itemList_.Add(item);

				// Four columns 140 apart from x = -210, rows 196 apart from y = 240. For example,
				// n = 5 gives x = -70 and y = 44. Item 0 keeps the prefab position.
				item.transform.localPosition = new Vector3(-210 + 140 * (n % 4), 240 - 196 * (n / 4), 0 );

				item._waitFrame = i;
				
				adjustCount--;
			}
		}

		int count = 0;
		foreach (AnimalInfo data in Global.instanse._animalLevelDataOrder) {

			if(data._open || data._upgrade > 0 ){
			
				// _orderHelpIndex maps the display order back to the level data index, which is
				// also the offset of the eList_Animal string.
				_itemList_[count]._index = data._orderHelpIndex;
				if(data._class == 4){
					_itemList_[count]._bg.spriteName = "animalListBg" + data._class.ToString();
				}else{
					_itemList_[count]._bg.spriteName = "animalListBg" + data._class.ToString();
				}
				_itemList_[count]._bg.MakePixelPerfect();

				_itemList_[count]._animalName.text = 
					Global.instanse.GetString(EString.eList_Animal + data._orderHelpIndex);


				// Free animals lose the gem icon. The gift box follows the same bear rule as the
				// detail card.
				if(data._cost <= 0){
					DestroyImmediate(_itemList_[count]._gem);
				}

				if(		data._type == BlockType.blockBear1 ||
						data._type == BlockType.blockBear2 ||
						data._type == BlockType.blockBear3){

					if(data._type == BlockType.blockBear2){
						_itemList_[count]._gift.material = null;
						_itemList_[count]._gift.mainTexture = (Texture2D)Resources.Load("Texture/giftBox2");
					}else if(data._type == BlockType.blockBear3){
						_itemList_[count]._gift.material = null;
						_itemList_[count]._gift.mainTexture = (Texture2D)Resources.Load("Texture/giftBox3");
					}

				}else{
					DestroyImmediate(_itemList_[count]._gift);
				}

				count++;
			}
		}
		
		Reflesh();
		_grid.Reposition();

		// The shop's position is saved so BtnClose can restore it. Until then the shop is moved to
		// x = 3000 with its z kept. This needs PopupUpgradeShop._instance to be set.
		shopPosition = PopupUpgradeShop._instance.transform.localPosition;
		PopupUpgradeShop._instance.transform.localPosition = new Vector3(3000, 0, shopPosition.z);
		
	}
	
	// Update is called once per frame
	void Update () {
		if(_summonsFreeIcon != null ){
			Vector3 v = _summonsFreeIcon.cachedTransform.localPosition;
			// Swings the free icon ±3 units horizontally, about 1.6 times a second.
			v.x = Mathf.Sin(Time.time * 10f) * 3f;
			_summonsFreeIcon.cachedTransform.localPosition = v;
		}
	}
	public void BtnClose(){
		PopupUpgradeShop._instance.transform.localPosition = shopPosition;
		PopupBaseDestroy();
	}

	void BtnSummons(){
		// The summon window opens only with enough cherries or a free summon. Otherwise the
		// cherry-shortage popup opens.
		if(Global._allCherryCount >= Global._summonsPrice || PopupUpgradeShop.freeSummon == true){
			TopUIManager.instance.OpenAniSummWindow();
		}else{
			TopUIManager.instance.OpenCherryEmpty();
		}
	}

}
