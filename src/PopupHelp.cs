/*
 * Shows a help popup with an image loaded from the Resources path in _imageData and the localized
 * text for _textData, both set by the opener before Start runs. Awake registers the static
 * instance and localizes the title and button. OnDestroy clears the instance, unloads the image
 * and resumes play unless the game has ended.
 */
using UnityEngine;

/// <summary>
/// ポップアップヘルプ
/// </summary>
public class PopupHelp : PopupBase
{
	public static PopupHelp instance=null;
	public UITexture _sprite;
	public UISysFontLabel _text;

	[System.NonSerialized]
	public EString _textData;
	[System.NonSerialized]
	public string _imageData = string.Empty;

	private Texture _textureInfo;
	public UILabel _title;
	public UISprite _texture;
	void Awake()
	{
		instance = this;
		
		if(Global.systemLanguage == SystemLanguage.Japanese)
		{
			if(_title!=null)
			{
				_title.font = Global.instanse._titleFont_j;
				_title.text = "ヘルプ";
				_title.SpacingX = -5;
			}
			_texture.spriteName = "ok_j";
			if(_text!=null)_text.MakePixelPerfect();
		}

		// The base Awake runs after the localization.
		base.Awake();
	}


	void Start()
	{
		_textureInfo = Resources.Load(_imageData) as Texture;
		_sprite.mainTexture = _textureInfo;
		if(_title!=null)
			_sprite.transform.localScale = new Vector3(564, 431, 1);
		if(_text!=null)_text.Text = Global.instanse.GetString( _textData);
		PopupBaseStart(false);
	}
	void BtnClose()
	{
		PopupBaseDestroy(false);
	}

	void OnDestroy()
	{
		instance = null;
		Resources.UnloadAsset(_textureInfo);
		// Play resumes only when a GameManager exists and its state is not eEnd.
		if(GameManager.instanse!=null
		   && GameManager.instanse._state != GameState.eEnd	)
		{
			//プレイ再開
			GameManager.instanse.GamePlay();
			TopUIManager.instance.HideAll();
		}
	}
}
