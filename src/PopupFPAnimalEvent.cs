/*
 * Sells one event animal for FPoint. When Global._summerEventRabbit is positive it is the rabbit,
 * otherwise the bear, and that same test picks the textures, price, request code and result
 * message. Start loads and scales the images and shows the price from GetFpAnimalPrice. BtnBuy
 * checks points and sends the purchase command. CommandDelegate_UseItem then raises the animal's
 * _upgrade, deducts the points and shows a result message with a particle effect. It also stores
 * the animal's index, which BtnEventYes hands to the detail window.
 */
using UnityEngine;
using System.Collections;

public class PopupFPAnimalEvent : PopupBase {
	
	public UILabel _title;
	public UISysFontLabel _description;
	public UILabel _price;
	public UISprite _btnBackground;
	public UISlicedSprite _btnBg;
	public UITexture[] _texture;
	
	private Texture _texture1;
	private Texture _texture2;
	private Texture _texture3;
	public UIButtonPoko _closeButton;
	public UIButtonPoko _buyButton;
	
	private int price;
	private int _index;
	
	private GameObject particle = null;//パーティクル
	
	void Start () {
		_texture1 = Resources.Load("Texture/Public/light") as Texture;
		if (Global._summerEventRabbit > 0) {
			_texture2 = Resources.Load("Texture/Animal/blockEventRabbit1") as Texture;
		} else {
			_texture2 = Resources.Load("Texture/Animal/blockEventBear1") as Texture;
		}
		_texture3 = Resources.Load("Texture/5.Loading/bottomBg") as Texture;
		_texture[0].mainTexture = _texture1;
		_texture[1].mainTexture = _texture2;
		_texture[2].mainTexture = _texture2;
		_texture[3].mainTexture = _texture3;
		_texture[1].MakePixelPerfect();
		Vector3 assetScale = _texture[1].cachedTransform.localScale;
		if (Global._summerEventRabbit > 0) {
			// Both images take _texture[1]'s native size: the rabbit is doubled and the bear is
			// 1.5 times larger.
			_texture[1].cachedTransform.localScale = assetScale * 2;
			_texture[2].cachedTransform.localScale = assetScale * 2;
		} else {
			_texture[1].cachedTransform.localScale = assetScale * 1.5f;
			_texture[2].cachedTransform.localScale = assetScale * 1.5f;
		}
		_texture[3].MakePixelPerfect();
		_texture[3].cachedTransform.localScale *= 1.3f;
		
		if (Global.systemLanguage == SystemLanguage.Japanese) {
			_btnBackground.spriteName = "close_j";
			_btnBackground.MakePixelPerfect();
		}
		
		transform.localPosition = new Vector3(0, 0, -45);
		PopupBaseStart(true);

		// The price is fixed here, and BtnBuy both checks and sends this value.
		price = GetFpAnimalPrice();
		_price.text = price.ToString();
		
		_description.Text = Global.instanse.GetString(EString.eEventSummer_Info);
	}//Start
	
	/// <summary>
	/// Multiplies the event animal's _upgrade by 50 and adds the matching event counter. For
	/// example, _upgrade 2 with _summerEventRabbit 3 gives 103. If no entry matches, only the
	/// counter is returned.
	/// </summary>
	public static int GetFpAnimalPrice () {
		int price = 0;
		for (int i = 0; i < Global.instanse._animalLevelData.Length; i++) {
			if (Global._summerEventRabbit > 0) {
				if (Global.instanse._animalLevelData[i]._type == BlockType.blockEventRabbit1) {
					price = Global.instanse._animalLevelData[i]._upgrade * 50;
					break;
				}//if
			} else {
				if (Global.instanse._animalLevelData[i]._type == BlockType.blockEventBear1) {
					price = Global.instanse._animalLevelData[i]._upgrade * 50;
					break;
				}//if
			}//if
		}//if
		if (Global._summerEventRabbit > 0) {
			price += Global._summerEventRabbit;
		} else {
			price += Global._summerEventBear;
		}//if
		return price;
	}//GetFpAnimalPrice
	
	/// <summary>
	/// Unloads the light and background textures loaded in Start.
	/// </summary>
	void OnDestroy () {
		
		if (_texture1 != null)Resources.UnloadAsset(_texture1);
		if (_texture3 != null)Resources.UnloadAsset(_texture3);

		// パーティクルを消しておく消し忘れると今後ずっと残る
		if (particle != null) {
			Destroy(particle);
			particle = null;
		}//if
	}//OnDestroy
	

	
	/// <summary>
	/// [1]ポイントアイテムの交換ボタンを押した時の処理
	/// </summary>
	void BtnBuy () {
		
		if (Global._FPoint >= price) {																	// ポイントが足りている場合
			string data = string.Empty;
			if (Global._summerEventRabbit > 0) {
				// The rabbit sends ",300" and the bear ",301", followed by the price, for example
				// ",300,103".
				data += ",300";
			} else {
				data += ",301";
			}
			data += "," + price;
			CommandManager.instanse.AddCommend("addanibss.php", data, CommandDelegate_UseItem, true);

		} else {																						// ポイントが足りてない場合
			// ポイントが足りないポップアップ
			TopUIManager.instance.OpenPopupMessage("INFO", Global.instanse.GetString(EString.eMessageBox_EmptyFP), BoxType.eImageText_OK, "FPoint", false);
		}//if
		
	}//BtnBuy
	

	IEnumerator CommandDelegate_UseItem (int in_result, string in_data) {
		
		// 成功した場合
		if (in_result == (int)Result.COMMAND_END) {
			
			//同じ動物が出てきたら追加
			for (int i = 0; i < Global.instanse._animalLevelData.Length; i++) {
				if (Global._summerEventRabbit > 0) {
					if (Global.instanse._animalLevelData[i]._type == BlockType.blockEventRabbit1) {
						// Stores the matched entry's index for BtnEventYes and counts the purchase
						// by raising _upgrade, which also raises the next GetFpAnimalPrice.
						_index = i;
						Global.instanse._animalLevelData[i]._upgrade++;
						break;
					}
				} else {
					if (Global.instanse._animalLevelData[i]._type == BlockType.blockEventBear1) {
						_index = i;
						Global.instanse._animalLevelData[i]._upgrade++;
						break;
					}
				}//if
			}//for
			
			Global._FPoint -= price;
			
			string message = Global.instanse.GetString(EString.eEventSummer_Result);
			PopupMessage popup = null;
			if (Global._summerEventRabbit > 0) {
				// The "[0]" placeholder in the result text becomes the animal's name.
				message = message.Replace("[0]", Global.instanse.GetString(EString.eAnimalNameEvent01));
				popup = TopUIManager.instance.OpenPopupMessage("INFO", message, BoxType.eImageText_OK, "blockEventRabbit1", false);
			} else {
				message = message.Replace("[0]", Global.instanse.GetString(EString.eAnimalNameEvent02));
				popup = TopUIManager.instance.OpenPopupMessage("INFO", message, BoxType.eImageText_OK, "blockEventBear1", false);
			}//if
			// Yes and close both lead to BtnEventYes, so the detail window opens either way.
			popup.receiveObj = gameObject;
			popup.functionYes = "BtnEventYes";
			popup.functionClose = "BtnEventYes";
			popup._imageDir = "Texture/Animal/";
			AudioClip fan = Resources.Load("Audio/fanfare_S") as AudioClip;
			Global.AudioPlay(fan);

			GameObject prefab = Resources.Load("Prefab/Particle") as GameObject;
			particle = null;
			// Kept in a field so OnDestroy can destroy it.
			particle = Instantiate(prefab) as GameObject;
			particle.transform.position = new Vector3(0, 2.5f, 1.8f);
		}//if
		yield return null;
	}//CommandDelegate_UseItem
	
	/// <summary>
	/// Selects the bought animal, opens its detail window and closes this popup.
	/// </summary>
	void BtnEventYes () {
		PopupAnimalDetail._selectIndex = _index;
		TopUIManager.instance.OpenAnimalDetailWindow();
		PopupBaseDestroy(false);
	}//BtnEventYes
	
	
	/// <summary>
	/// 動物のアイテムウィンドウを閉じる
	/// </summary>
	void BtnClose () {
		PopupBaseDestroy(false);
	}//BtnClose
	
}//PopupFPAnimalEvent
