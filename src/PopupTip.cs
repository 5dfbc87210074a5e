/*
 * Shows a tip popup whose window slides up from below and fills in a picture and a text according
 * to its tip type. _type has to be set before Start runs. Start reads it once to choose the
 * picture, the text, the scale and whether the shop button stays. Closing, with or without opening
 * the upgrade shop, goes through PopupBaseDestroy, which slides the window back down and destroys
 * the popup. OnDestroy unloads the picture only for tip types other than block upgrade and animal
 * block.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PopupTip : MonoBehaviour 
{
	// 윈도우를 자체 구성할 수 없으므로 여기서 하나 만들어 놓는다.
	public GameObject		_clipping;		// 창이동시 사라지는 오브젝트
	public GameObject		_window;
	public UITexture		_img;
	public UISysFontLabel	_text;
	[System.NonSerialized] public TipType _type;
	
	TweenPosition tweenPos;
	public UIButtonPoko _btnClose;

	public UISprite      _btnShopText;
	public UIButtonPoko  _btnShop;

	Texture _textureIcon;
	
	public UISprite      _textBg;

	void Start() 
	{
		if(Global.systemLanguage == SystemLanguage.Japanese)
		{
			_textBg.spriteName = "shop_j";
		}

		// 팝업 윈도우 동적생성이므로 윈도우이동에 필요한 요소를 받아온다
		tweenPos = _window.GetComponent<TweenPosition>();

		_btnClose._scale = 0.08f;
		_btnClose._scaleSpeed = 10.0f;
		
		transform.localPosition = new Vector3(0,0,-50);
		// The window starts 900 units below its resting place, so the move to zero slides it up
		// into view.
		_window.transform.localPosition = new Vector3(0,-900,0);
		
		Hashtable param = new Hashtable();
		
		param.Add("time"			, 0.4f);
		
		param.Add("position"		, Vector3.zero); // 도착지
		param.Add("delay"			, 0.01f);
		param.Add("islocal"			, true);
		param.Add("easetype"		, iTween.EaseType.easeOutBack);
		iTween.MoveTo(_window, param);

		if(_type == TipType.BlockUpgrade)
		{
			// The picture name is the next upgrade level padded to three digits, so _userUpgrade 4
			// loads "Texture/ThrowShop/005".
			_textureIcon = Resources.Load("Texture/ThrowShop/" + string.Format("{0:D3}", Global._userUpgrade + 1)) as Texture;
			if(Global.instanse._tutorialBlockUpgrade)
			{
				// 튜토리얼 한번이라도 보았으면 강화버튼 없앤다.
				Destroy(_btnShop.gameObject);
			}
			else
			{
				// Only when the shop button is kept is the text re-anchored by its top-left corner
				// to (-98, -284).
				_text.pivot = UIWidget.Pivot.TopLeft;
				_text.cachedTransform.localPosition = new Vector3(-98, -284, 0);
			}
			_text.Text = Global.instanse.GetString(EString.eTip_BlockUpgrade);
		}
		else if(_type == TipType.AnimalBlock)
		{
			// The first pass takes open animals that are not yet upgraded. Each pass stops once
			// the list holds more than 10 entries, so at most 11 candidates are collected.
			List<BlockType> OpenAnimal = new List<BlockType>();
			foreach (AnimalInfo ai in Global.instanse._animalLevelDataOrder)
			{
				if (ai._open)
				{
					if(ai._upgrade <= 0)
						OpenAnimal.Add(ai._type);
				}
				
				if (OpenAnimal.Count > 10)
					break;
			}
			// 동물강화 블럭이 적으면 기존에 해금한 블럭을 추가해본다.
			if(OpenAnimal.Count == 0)
			{
				foreach (AnimalInfo ai in Global.instanse._animalLevelDataOrder)
				{
					if (ai._open)
					{
						OpenAnimal.Add(ai._type);
					}
				
					if (OpenAnimal.Count > 10)
						break;
				}
			}
			
			// With no animal open both passes leave the list empty, and the tip shows no picture.
			if(OpenAnimal.Count > 0)
				_textureIcon = Resources.Load("AnimalIcon/" + OpenAnimal[Random.Range(0,OpenAnimal.Count)]) as Texture;

			if(Global.instanse._tutorialAnimalBuy)
			{
				// 튜토리얼 한번이라도 보았으면 강화버튼 없앤다.
				Destroy(_btnShop.gameObject);
			}
			else
			{
				_text.pivot = UIWidget.Pivot.TopLeft;
				_text.cachedTransform.localPosition = new Vector3(-98, -284, 0);
			}
			_text.Text = Global.instanse.GetString(EString.eTip_AnimalBlock);

		}
		else if(_type == TipType.ItemShopOpen)
		{
			_textureIcon = Resources.Load("Help/TipItemShop") as Texture;
			_text.Text = Global.instanse.GetString(EString.eTip_ItemShopOpen);

			// The item shop tip drops the shop button whatever the tutorial flags say.
			Destroy(_btnShop.gameObject);
		}


		_img.mainTexture = _textureIcon;
		// MakePixelPerfect sizes the image to its texture first, and the 1.4 or 1.6 factor below
		// scales up from that size.
		_img.MakePixelPerfect();

		if(_type == TipType.BlockUpgrade)
		{
			_img.cachedTransform.localScale *= 1.4f;
		}
		else if(_type == TipType.AnimalBlock)
		{
			_img.cachedTransform.localScale *= 1.6f;
		}
	}

	void OnDestroy()
	{
		if(_textureIcon != null)
		{
			if(_type != TipType.BlockUpgrade && _type != TipType.AnimalBlock)
			{
				Resources.UnloadAsset(_textureIcon);
			}
		}
	}

	void Update()
	{
		if(_type == TipType.BlockUpgrade)
		{
			// Spins the upgrade picture about its facing axis by 200 degrees per unit of
			// Global._deltaTime.
			_img.cachedTransform.Rotate(Vector3.forward * Global._deltaTime * 200);
		}
	}

	void PopupBaseDestroy()
	{
		Hashtable param = new Hashtable();
		param.Add("time"			, 0.3f);
		param.Add("position"		, Vector3.down * 900); // 도착지
		param.Add("islocal"			, true);
		param.Add("easetype"		, iTween.EaseType.easeInBack);
		iTween.MoveTo(_window, param);

		// The clipping collider's center is pushed to z -100 while the window slides away. The
		// popup is destroyed after 0.3 seconds, the same length as the slide.
		_clipping.GetComponent<BoxCollider>().center = new Vector3(0, 0, -100);
		Destroy(gameObject, 0.3f);
		
	}

	void BtnClose()
	{
		PopupBaseDestroy();

	}

	void BtnShop()
	{
		// 업그레이드 상점 열기
		TopUIManager.instance.OpenUpgradeShopWindow();

		// The upgrade shop is opened first, then this tip slides away.
		PopupBaseDestroy();
		
	}

}
