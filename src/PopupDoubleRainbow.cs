/*
 * Shows the double rainbow offer. A free trial or a purchase the server confirms applies it
 * through BlockManager.UseItemDoubleRainbow and clears GameManager.bShowRandomItem. The static
 * _free flag picks the layout in Start. A purchase goes through CommandManager's queue as
 * useitem.php. Whenever the window is destroyed, it hides all TopUIManager windows, unloads the
 * two textures Start loaded and resets _free.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Random double rainbow offer before a round, the fourth of the PopupRainbowParty family. In free
/// mode there is only a centred free trial button; otherwise it can be bought with gems.
/// </summary>
public class PopupDoubleRainbow : PopupBase
{
	/// <summary>
	/// Read only in Start, so the opener must set it before the first frame.
	/// </summary>
	public static bool _free	=	false;
	public UILabel _title;
	public UISprite _event;
	public UISysFontLabel _description;
	public UILabel _price;

	public UISprite _btnBackground;
	public UISlicedSprite _btnBg;
	public UITexture[] _texture;

	Texture _texture1;
	Texture _texture2;

	public UIButtonPoko _closeButton;
	public UIButtonPoko _buyButton;

	void Start ()
	{
		_texture1	=	Resources.Load("Texture/Public/light") 					as Texture;
		// the rainbow offers share the rainbow rabbit picture
		_texture2	=	Resources.Load("Texture/RainbowParty/rainbowRabbit") 	as Texture;

		_texture[0].mainTexture	=	_texture1;
		_texture[1].mainTexture	=	_texture2;

		if(Global.systemLanguage == SystemLanguage.Japanese)
		{
			_btnBackground.spriteName	=	"close_j";
			_btnBackground.MakePixelPerfect();
		}

		transform.localPosition = new Vector3(0f , 0f , 600f);

		// In the free layout the buy button and the event badge are removed, and the close button
		// is centred and calls BtnFree.
		if(_free)
		{
			GameObject.Destroy(_buyButton.gameObject);
			if(Global.systemLanguage == SystemLanguage.Japanese)
			{
				_btnBackground.spriteName	=	"freetrial_j";
			}
			else
			{
				_btnBackground.spriteName	=	"freetrial_e";
			}
			_btnBackground.MakePixelPerfect();

			_btnBg.spriteName	=	"nemo2";
			Vector3 localPos	=	_closeButton.transform.localPosition;
			localPos.x			=	0f;
			_closeButton.transform.localPosition	=	localPos;
			_closeButton.functionName	=	"BtnFree";
			GameObject.Destroy(_event.gameObject);
		}
		else if(Global._randomItemCost	>=	5)
		{
			GameObject.Destroy(_event.gameObject);
		}

		PopupBaseStart(true);

		_price.text = Global._randomItemCost.ToString();
		_description.Text	=	Global.instanse.GetString(EString.eRandomItem_DoubleRainbow);
	}

	void ActionLoad()
	{
	}

	void OnDestroy()
	{
		TopUIManager.instance.HideAll();
		if(_texture1 != null)
			Resources.UnloadAsset(_texture1);
		if(_texture2 != null)
			Resources.UnloadAsset(_texture2);

		_free	=	false;
	}

	void BtnFree()
	{
		GameManager.bShowRandomItem	=	false;
		BlockManager.instanse.UseItemDoubleRainbow();
		PopupBaseDestroy(false);
	}

	void BtnBuy()
	{
		// This is only a local check. Gems are deducted in CommandDelegate_UseItem after the
		// reply. A cost of 3 on iPhone posts ",3,J0".
		if(Global._gemCount >= Global._randomItemCost)
		{
			string protocol = string.Empty;
			protocol	+=	"," + Global._randomItemCost;

			if(Application.platform == RuntimePlatform.IPhonePlayer)
			{
				protocol	+=	",J0";
			}
			else
			{
				protocol	+=	",J1";
			}

			CommandManager.instanse.AddCommend("useitem.php" , protocol , CommandDelegate_UseItem , true);
		}
		else
		{
			TopUIManager.instance.OpenGemEmpty();
		}
	}

	IEnumerator CommandDelegate_UseItem(int in_result, string in_data)
	{
		// On any other result, including -1 from a failed request, the window stays open and no
		// gems are deducted.
		if(in_result == (int)Result.COMMAND_END)
		{
			GameManager.bShowRandomItem	=	false;
			Global._gemCount	-=	Global._randomItemCost;

			BlockManager.instanse.UseItemDoubleRainbow();
			PopupBaseDestroy(false);
		}
		yield return null;
	}

	void BtnClose()
	{
		GameManager.bShowRandomItem	=	false;
		PopupBaseDestroy(false);
	}
}
