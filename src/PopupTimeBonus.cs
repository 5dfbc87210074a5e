/*
 * Offers the time-bonus random item, either free when the static _free flag is set or for
 * Global._randomItemCost gems. Buying sends a useitem command; only a COMMAND_END result deducts
 * the gems, applies the item through BlockManager and closes the popup. The free path applies the
 * item at once. Every button path that closes the popup clears GameManager.bShowRandomItem, and
 * OnDestroy unloads both textures and resets _free.
 */
using UnityEngine;
using System.Collections;

public class PopupTimeBonus : PopupBase
{
	public UILabel _title;
	public UISysFontLabel _description;
	public UILabel _price;
	public UISprite _event;
	/// <summary>
	/// Read in Start and reset to false in OnDestroy, so it affects only a single popup.
	/// </summary>
	public static bool _free = false;

	public UISprite _btnBackground;
	public UISlicedSprite _btnBg;
	public UITexture[] _texture;
	Texture _texture1;
	Texture _texture2;

	public UIButtonPoko _closeButton;
	public UIButtonPoko _buyButton;

	void Start()
	{
		_texture1 = Resources.Load("Texture/Public/light") as Texture;
		_texture2 = Resources.Load("Texture/TimeBonus/bonusRabbit") as Texture;
		_texture[0].mainTexture = _texture1;
		_texture[1].mainTexture = _texture2;
		if( Global.systemLanguage == SystemLanguage.Japanese ){
			_btnBackground.spriteName = "close_j";
			_btnBackground.MakePixelPerfect();
		}

		transform.localPosition = new Vector3(0,0,600);

		_price.text = Global._randomItemCost.ToString();
		_description.Text = Global.instanse.GetString(EString.eRandomItem_TimeBonus);

		// Free mode removes the buy button, centres the close button and rewires it to BtnFree, so
		// pressing it takes the item.
		if(_free){
			Destroy(_buyButton.gameObject);

			if( Global.systemLanguage == SystemLanguage.Japanese ){
				_btnBackground.spriteName = "freetrial_j";
				_btnBackground.MakePixelPerfect();
			} else {
				_btnBackground.spriteName = "freetrial_e";
				_btnBackground.MakePixelPerfect();
			}

		_btnBg.spriteName = "nemo2";


			Vector3 pos = _closeButton.transform.localPosition;
			pos.x = 0;
			_closeButton.transform.localPosition = pos;

			_closeButton.functionName = "BtnFree";
			Destroy(_event.gameObject);
		} else if(Global._randomItemCost >= 5){
			Destroy(_event.gameObject);
		}
		PopupBaseStart(true);
	}

	void OnDestroy()
	{
		if(_texture1 != null){
			Resources.UnloadAsset(_texture1);
		}
		if(_texture2 != null){
			Resources.UnloadAsset(_texture2);
		}

		TopUIManager.instance.HideAll();

		_free = false;
	}

	void BtnFree()
	{
		GameManager.bShowRandomItem = false;

		BlockManager.instanse.SetTimeBonusItem();
		PopupBaseDestroy(false);
	}

	void BtnBuy()
	{
		if(Global._gemCount >= Global._randomItemCost){
			// The parameter string is the cost followed by a platform marker, each with a leading
			// comma, for example ",3,J0" on iPhone.
			string param = string.Empty;
			
			param += "," + Global._randomItemCost;

			if(Application.platform == RuntimePlatform.IPhonePlayer)
			{
				param += ",J0";
			}else{
				param += ",J1";
			}
			
			CommandManager.instanse.AddCommend("useitem.php", param, CommandDelegate_UseItem, true);
		} else {
			TopUIManager.instance.OpenGemEmpty();
		}
	}
	
	/// <summary>
	/// Gems are deducted locally only after the server returns COMMAND_END; any other result leaves
	/// the popup open.
	/// </summary>
	IEnumerator CommandDelegate_UseItem(int in_result, string in_data)
	{
		if(in_result == (int)Result.COMMAND_END)
		{
			GameManager.bShowRandomItem = false;
			Global._gemCount -= Global._randomItemCost;
			
			BlockManager.instanse.SetTimeBonusItem();
			PopupBaseDestroy(false);
		}
		
		yield return null;
	}
	
	void BtnClose()
	{
		GameManager.bShowRandomItem = false;
		PopupBaseDestroy(false);
	}
}
