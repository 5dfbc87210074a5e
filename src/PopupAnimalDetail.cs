/*
 * Shows the detail card of one animal, picked by the static _selectIndex, and lets the player buy
 * or equip it. Awake reads the animal's entry from Global's level data and sets or removes the
 * gift box. Start localizes the labels, greys out the equip button, picks a depth from whichever
 * other popups are open, starts the base open animation and sets the class textures. ActionLoad
 * runs when the base fade ends and loads the animal images. BtnBuy asks for confirmation, StartBuy
 * sends the purchase, and CommandDelegate_Buy writes the server result into the shared level data
 * and refreshes this card and the list popup.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using JsonFx.Json;

public class PopupAnimalDetail : PopupBase {
	public UILabel _title;										//タイトル

	public UILabel _animalName;									//アニマルの名前
	public UILabel _info;										//アニマルの詳細
	public UILabel _upgrade;									//アニマルのアップグレード状況
	public UISysFontLabel _description;						//アニマルの説明

	public UITexture _simbol;									//アニマルのシンボル

	public UITexture _animal;									//テクスチャ

	public UITexture _block;									//背景

	public UITexture _level;									//clasのテクスチャ

	public UITexture _ground;									//地面

	[NonSerialized]
	public static int _selectIndex = 0;							//選択中のアニマル番号

	AnimalInfo		_data = null;								//アニマルのデータ

	public UISprite _btnText;									//ボタンの文字
	public UISprite _btnBg;										//ボタンの背景
	public GameObject _btnOk;									//装備ボタン
	public GameObject _btnBuy;									//購入ボタン
	public UILabel _animalPrice;								//アニマルの価格
	public UITexture _spriteGift;								//ギフトボックス

	public static PopupAnimalDetail _instance = null;

	void Awake(){
		_instance = this;
		_data = Global.instanse._animalLevelData[_selectIndex];


		// Only the three bear types keep the gift box. Bear2 and bear3 swap in their own texture,
		// and bear1 keeps the prefab's. For every other type the UITexture component is destroyed,
		// not its GameObject.
		if(		_data._type == BlockType.blockBear1 ||
				_data._type == BlockType.blockBear2 ||
				_data._type == BlockType.blockBear3){

			if(_data._type == BlockType.blockBear2){
				_spriteGift.material = null;
				_spriteGift.mainTexture = (Texture2D)Resources.Load("Texture/giftBox2");
			}else if(_data._type == BlockType.blockBear3){
				_spriteGift.material = null;
				_spriteGift.mainTexture = (Texture2D)Resources.Load("Texture/giftBox3");
			}

		}else{
			DestroyImmediate(_spriteGift);
		}

	}

	void OnDestroy(){

		// Closing this card during the animal buy/use tutorial tells the tutorial that the summon
		// step is over.
		if( Global.instanse._tutorialAnimalBuy_Use ){
			TutorialMenu._endSummons = true;
		}
		
	}

	// Use this for initialization
	void Start () {
		#region text_set
		if(Global.systemLanguage == SystemLanguage.Japanese){
			_title.font = Global.instanse._titleFont_j;
			_animalName.font = Global.instanse._shadowFont_j;
			_info.font = Global.instanse._shadowFont_j;
			_title.text = "アニマル";
			_title.MakePixelPerfect();
			_title.SpacingX = -5;
			
			_btnText.spriteName = "equip_j";
			_btnText.MakePixelPerfect();
			_btnText.transform.localScale *= 1.3f;
		}else{
			_btnText.spriteName = "equip_e";
			_btnText.MakePixelPerfect();
			_btnText.transform.localScale *= 1.2f;
		}
		#endregion


		// The equip button is disabled and greyed out when the animal is not owned (upgrade 0) or
		// an invite popup is open. Turning off its collider is what blocks the taps.
		if(_data._upgrade < 1 || PopupInvite.instance != null ){
			_btnOk.collider.enabled = false;
			_btnBg.color	= new Color(0.7f, 0.7f, 0.7f);
			_btnText.color	= new Color(0.7f, 0.7f, 0.7f);
		}

		// For a free animal (cost 0 or less) the buy button is removed and the equip button is
		// centred at x = 0.
		if( _data._cost <= 0 ){
			Destroy(_btnBuy.gameObject);
			
			Vector3 v = _btnOk.transform.localPosition;
			v.x = 0;
			_btnOk.transform.localPosition = v;
		}else{
			_animalPrice.text = _data._cost.ToString();
		}



		// The first matching case wins, so the order matters. For example, with both a result
		// popup and the animal list open, the card goes to z 620, not 700.
		if(PopupResult.instanse != null && PopupAnimalList._instance != null ){	//リザルトからデータを開いた場合
			transform.localPosition = new Vector3(0, 0, 620);
			
		}else if(TutorialMenu._tutorial){	//チュートリアル時
			transform.localPosition = new Vector3(0, 0, -131);

		}else if(PopupResult.instanse != null ){	//リザルトから直購で買う入った場合
			transform.localPosition = new Vector3(0, 0, 700);

		}else if(PopupInvite.instance == null){

			transform.localPosition = new Vector3(0, 0, 620);

		}else if(PopupItemShop._instance != null){	//ショップから直購で買う入った場合
			transform.localPosition = new Vector3(0, 0, -260);
		}else{
			transform.localPosition = new Vector3(0, 0, -170);
		}
			

		// Passing true keeps the depth chosen above instead of the base class's automatic one.
		PopupBaseStart(true);

		_animalName.text = 
			Global.instanse.GetString(EString.eAnimalName00 + PopupAnimalDetail._selectIndex);

		_block.mainTexture =
			Resources.Load("Texture/Block/blockL" + _data._class.ToString()) as Texture;
		_block.transform.localScale = new Vector3(89, 88, 1) * 1.2f;
		// The badge runs opposite to the class: class 1 shows lv4 and class 4 shows lv1. Only the
		// class 4 badge is resized to pixel size. Any other class keeps the prefab's texture.
		if( _data._class == 1 ){
			_level.mainTexture =
				Resources.Load("Texture/Public/lv4") as Texture;			
		}else if(_data._class == 2 ){
			_level.mainTexture =
				Resources.Load("Texture/Public/lv3") as Texture;						
		}else if(_data._class == 3 ){
			_level.mainTexture =
				Resources.Load("Texture/Public/lv2") as Texture;									
		}else if(_data._class == 4 ){
			_level.mainTexture =
				Resources.Load("Texture/Public/lv1") as Texture;
			_level.MakePixelPerfect();
		}
		Reflesh();

	

	
	}
	
	
	/// <summary>
	/// Rebuilds the stats, upgrade count, description and tint from _data. Start calls it, and it
	/// is called again after a purchase.
	/// </summary>
	void Reflesh(){

		_info.text = PopupUpgradeShop.GetAnimalInfoString(_data, false);		
		

		// The upgrade count is shown only from 2 upward.
		if(_data._upgrade > 1){
			_upgrade.gameObject.SetActiveRecursively(true);
			_upgrade.text = _data._upgrade.ToString();			
		}else{
			_upgrade.gameObject.SetActiveRecursively(false);
		}

		//ここであるとき、次のレベルでアップグレードしたときの差分を入れる

		if(_data._upgrade > 1){
			string text = Global.instanse.GetString(EString.eAnimalPowerInfo);
			// The power is computed at the next level and the level is restored before the current
			// power is computed. If the level were not restored, it would stay one higher. For
			// example, 135 at level 4 and 120 at level 3 puts 15 in place of "[0]". Each power is
			// cut to an int before the subtraction.
			_data._upgrade += 1;
			int powerGain = (int)Global.GetAnimalPower(_data);
			_data._upgrade -= 1;
			powerGain -= (int)Global.GetAnimalPower(_data);
			text = text.Replace("[0]",powerGain.ToString());
			
			_description.Text = Global.GetAnimalInfo(_data) + "\n" + text;
			
		}else{
			_description.Text = Global.GetAnimalInfo(_data);
		}
		
		
		// Animals not owned are drawn as half-transparent black silhouettes, except during the
		// invite flow.
		if(_data._upgrade > 0 || PopupInvite.instance != null){
			_simbol.color = Color.white;
			_animal.color = Color.white;
		}else{
			_simbol.color = new Color(0f, 0f, 0f, 0.5f);
			_animal.color = new Color(0f, 0f, 0f, 0.5f);
		}
	}
	/// <summary>
	/// Called by name when the base fade-in finishes. Clearing the material makes the widget draw
	/// the loaded mainTexture.
	/// </summary>
	void ActionLoad(){

		_simbol.material = null;
		_simbol.mainTexture =
			Resources.Load("AnimalIcon/" + _data._type.ToString()) as Texture;
		_simbol.MakePixelPerfect();
		_simbol.transform.localScale *= 0.8f;
		
		_animal.material = null;
		_animal.mainTexture =
			Resources.Load("Texture/Animal/" + _data._type.ToString()) as Texture;
		_animal.MakePixelPerfect();
	}

	// Update is called once per frame
	void Update () {
	
	}
	PopupMessage _popup;
	void BtnBuy(){
		// With too few gems this card closes and the gem-shortage popup opens instead.
		if(Global._gemCount < _data._cost){
			TopUIManager.instance.OpenGemEmpty();
			PopupBaseDestroy();
			
			return;
		}

		_popup = TopUIManager.instance.OpenPopupMessage(
			"INFO",
			Global.instanse.GetString(EString.eMessageBox_AnimalBuy),
			BoxType.eAllText_OK,
			string.Empty
			);
		// The message stays open after Yes until CommandDelegate_Buy calls ActionEnd. Yes calls
		// StartBuy on this object.
		_popup._autoYesDestroy = false;
		_popup.receiveObj = gameObject;
		_popup.functionYes = "StartBuy";
		
	}
	
	/// <summary>
	/// Builds a comma-separated body: a leading comma, "-1", the animal type as an int, and a
	/// platform flag, J0 on iPhone and J1 elsewhere. For example, type 7 on iPhone gives
	/// ",-1,7,J0".
	/// </summary>
	void StartBuy(){
		
		//POST送信データ
		string post = string.Empty;

		//実行番号
		post += "," + "-1";

		//製品番号
		post += "," + ((int)_data._type);
		if(Application.platform == RuntimePlatform.IPhonePlayer){
			post += ",J0";
		}else{
			post += ",J1";
		}
		
		
		//送信
		CommandManager.instanse.AddCommend("buyanib.php", post, CommandDelegate_Buy, true);
		
	}

	IEnumerator CommandDelegate_Buy(int in_result, string in_data){
		// The confirmation is closed whatever the result, and the data changes only on
		// COMMAND_END.
		_popup.ActionEnd();
		
		if( in_result == (int)Result.COMMAND_END ){
			Protocol_BuyAnimal pro = JsonReader.Deserialize<Protocol_BuyAnimal>(in_data);
			
			int count = 0;
			// Finds the level entry whose type matches the returned animal number, sets its
			// upgrade to the server's value, and stops at the first match.
			while(count < Global.instanse._animalLevelData.Length ){
				if(Global.instanse._animalLevelData[count]._type == (BlockType)pro.ano ){
					Global.instanse._animalLevelData[count]._upgrade = pro.upg;
					break;
				}
				count++;
			}
			
			// The gem count is reduced locally by the listed cost, not by a server value.
			Global._gemCount -= _data._cost;
			Reflesh();

			// Now owned, the animal can be equipped from this card.
			if(PopupInvite.instance == null){
				_btnOk.collider.enabled = true;
				_btnBg.color	= Color.white;
				_btnText.color	= Color.white;
			}

			// The list popup, if it is open, redraws its silhouettes and counts from the updated
			// data.
			if(PopupAnimalList._instance != null){
				PopupAnimalList._instance.Reflesh();
			}
			
			PopupAniSumm.CommitBestAnimal();
			
		}
		yield return null;
	}
	
	
	void BtnOk(){
		// Equipping goes through the mini equip popup.
		TopUIManager.instance.OpenPopupMiniEquip();

	}
	public void BtnClose(){
		
		// Starts the close animation. The object is destroyed once the fade finishes.
		PopupBaseDestroy();
	}
}
