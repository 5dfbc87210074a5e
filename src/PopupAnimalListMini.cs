/*
 * Lets the player pick which owned animal goes into slot PopupUpgradeShop._slotIndex. ActionLoad
 * collects the owned animals in display order and lays them out 8 per page. It marks animals
 * equipped elsewhere with a used badge, and greys and flags with _select the one already in this
 * slot. When allowed, it adds a trailing "NONE" item whose _indexAnimal is -1. Each item's _index
 * is its position among the owned animals.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using JsonFx.Json;

public class PopupAnimalListMini : PopupBase {
	public UIGrid		_grid;							//グリッド
	public UILabel		_title;							//タイトル
	
	[NonSerialized]
	public 	AnimalListMiniItem[]	_itemList;	
	
	/// <summary>
	/// Owned animals in display order. ActionLoad adds to this list and never clears it.
	/// </summary>
	List<AnimalInfo> haveData = new List<AnimalInfo>();

	public static PopupAnimalListMini _instance = null;	

	void Awake(){
		_instance = this;
	}
	
	// Use this for initialization
	void Start () {
		PopupBaseStart();

		if(Global.systemLanguage == SystemLanguage.Japanese){
			_title.font = Global.instanse._titleFont_j;
			_title.text = "選択";
		}
	}
	void ActionLoad(){
		GameObject itemPrefab = (GameObject)Resources.Load("Prefab/AnimalListMiniItem");

		BlockType slotAnimal = BlockType.eNone;
		// A slot _index below zero means the slot is empty, so slotAnimal stays eNone.
		if(Global.instanse._animalSlotData[PopupUpgradeShop._slotIndex]._index >= 0 ){
			slotAnimal = Global.instanse._animalLevelData[Global.instanse._animalSlotData[PopupUpgradeShop._slotIndex]._index]._type;
		}
		
		
		
		bool noneEquipActive = false;
		int count = 0;

		//イベント用の情報をスキップ
		foreach (AnimalInfo data in Global.instanse._animalLevelDataOrder) {
			if(data._upgrade > 0 ){
				// temp records the position in the full order array, not among the owned animals.
				data.temp = count;
				haveData.Add(data);
				// "None" is offered only when another owned animal is equipped elsewhere and this
				// slot is filled. The check after the loop clears it for an empty slot.
				if(data._slot >= 0 && data._type != slotAnimal ){
					noneEquipActive = true;	
				}
				
			}
			
			count++;

		}
		if(slotAnimal == BlockType.eNone ){
			noneEquipActive = false;
		}

		
		//持っているアニマルがいなかったら終了
		if(haveData.Count <= 0 ){
			return;
		}

		

		if(haveData.Count > 0 ){
			if( noneEquipActive ){
				// One extra item for the "NONE" choice.
				_itemList = new AnimalListMiniItem[haveData.Count + 1];
			}else{
				_itemList = new AnimalListMiniItem[haveData.Count];
			}
		}


		GameObject page = null;
		if(_itemList.Length > 0 ){
			page = NGUITools.AddChild(_grid.gameObject, itemPrefab);

			_itemList[0] = page.transform.FindChild("Line1").GetComponent<AnimalListMiniItem>();
			
			for(int i = 1 ;i < _itemList.Length ;i++){

				// Every 8th item starts a new page. The others are clones of item 0 placed on the
				// current page, with two rows of four at y 44 and -152. For example, i = 10 gives
				// posInPage 2, so x = 70 and y = 44.
				int posInPage = i % 8;
				if(posInPage == 0){
					page = NGUITools.AddChild(_grid.gameObject, itemPrefab);
					_itemList[i] = page.transform.FindChild("Line1").GetComponent<AnimalListMiniItem>();
					_itemList[i].transform.localPosition = new Vector3(-210 + 140 * (posInPage % 4), 44 - 196 * (posInPage / 4), 0 );
				}else{
					_itemList[i] = NGUITools.AddChild(page.gameObject, _itemList[0].gameObject).GetComponent<AnimalListMiniItem>();
					_itemList[i].transform.localPosition = new Vector3(-210 + 140 * (posInPage % 4),  44 - 196 * (posInPage / 4), 0 );

				}
			}
		}



		count = 0;
		for(int i = 0 ;i < haveData.Count ;i++){
			// The "NONE" item, if there is one, is not covered by this loop.
			_itemList[i]._index = i;
			_itemList[i]._indexAnimal = haveData[i]._orderHelpIndex;
		}

		Color grayColor = new Color(0.7f, 0.7f, 0.7f);
		// The trailing "NONE" item is left out of the animal setup below.
		int loop = _itemList.Length;
		if(noneEquipActive){
			loop = _itemList.Length - 1;
		}
		for(int i = 0 ;i < loop ;i++){

			AnimalInfo data = Global.instanse._animalLevelData[_itemList[i]._indexAnimal];
			// A _slot below zero means the animal is not equipped, so the used badge is removed
			// and its reference is nulled. In Japanese the badge sprite name gets a "j" suffix.
			if(data._slot < 0 ){
				DestroyImmediate(_itemList[i]._used.gameObject);
				_itemList[i]._used = null;
			}else{
				if(Global.systemLanguage == SystemLanguage.Japanese){
					_itemList[i]._used.spriteName = _itemList[i]._used.spriteName + "j";
				}
				if(data._type == slotAnimal ){
					_itemList[i]._used.color = grayColor;
				}
			}

			_itemList[i]._animalTexture.mainTexture =
				Resources.Load("Texture/Animal/" + data._type.ToString()) as Texture;
			_itemList[i]._animalTexture.MakePixelPerfect();
			_itemList[i]._animalTexture.transform.localScale *= 0.6f;
			_itemList[i]._bg.spriteName = "animalListBg" + data._class.ToString();
			_itemList[i]._bg.MakePixelPerfect();
			_itemList[i]._animalName.text = 
				Global.instanse.GetString(EString.eList_Animal + _itemList[i]._indexAnimal);

			_itemList[i]._powerCount.text = 
				PopupUpgradeShop.GetAnimalInfoString(data, false);


			// The animal already in this slot is greyed out and marked _select, and its info
			// string is built with the true flag.
			if(data._type == slotAnimal ){
				_itemList[i]._animalTexture.color = grayColor;
				_itemList[i]._animalName.color = grayColor;
				_itemList[i]._bg.color = grayColor;
				_itemList[i]._powerCount.color = grayColor;

				_itemList[i]._select = true;
				_itemList[i]._powerCount.text = 
					PopupUpgradeShop.GetAnimalInfoString(data, true);
			}

			float adJust = 0f;
			// Animals with a nonzero property get a taller text background, and their power text
			// is lowered by 5.
			if((int)data._property > 0){
				adJust += 5f;
				_itemList[i]._textBg.transform.localScale = new Vector3(120f, 34f, 0f);
			}
			
			_itemList[i]._powerCount.transform.localPosition = new Vector3(-57f, -60f - adJust, -6);
		}
		if(_itemList.Length > 0 && noneEquipActive){
			_itemList[_itemList.Length - 1]._indexAnimal = -1;
			_itemList[_itemList.Length - 1]._animalTexture.mainTexture = 
				Resources.Load("Texture/UI/x") as Texture;
			_itemList[_itemList.Length - 1]._animalTexture.MakePixelPerfect();
			_itemList[_itemList.Length - 1]._animalTexture.MakePixelPerfect();
			
			if(Global.systemLanguage == SystemLanguage.Japanese){
				_itemList[_itemList.Length - 1]._animalName.text = "選択しない";
			}else{
				_itemList[_itemList.Length - 1]._animalName.text = "NONE";
			}
			_itemList[_itemList.Length - 1]._bg.spriteName = "animalListBg";
			_itemList[_itemList.Length - 1]._bg.MakePixelPerfect();
			
			Destroy(_itemList[_itemList.Length - 1]._powerCount.gameObject);
			Destroy(_itemList[_itemList.Length - 1]._textBg.gameObject);
			
			// The "NONE" item still has its used badge, because the loop above skipped it.
			if(_itemList[_itemList.Length - 1]._used != null ){
				DestroyImmediate(_itemList[_itemList.Length - 1]._used.gameObject);
			}
		}


		_grid.Reposition();


	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	public void BtnClose(){
		PopupBaseDestroy();
	}
}
