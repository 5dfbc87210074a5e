/*
 * Shows a help popup whose text comes from the EString in _textData, which must be set before
 * Start runs. Awake switches the title and button art for Japanese and then calls base.Awake.
 * OnDestroy resumes the game unless it has ended.
 */
using UnityEngine;

public class PopupItemSpin : PopupBase
{
	static public PopupItemSpin instance = null;
	
	public UISysFontLabel	_text;
	public UILabel _title;
	[System.NonSerialized]
	public EString	_textData;

	//フィーバートライアル用テクスチャ
	public UISprite _texture;
	[System.NonSerialized]
	public string		_imageData = string.Empty;
	
	void Awake()
	{
		instance = this;
		
		if(Global.systemLanguage == SystemLanguage.Japanese)
		{
            if (_title != null)
			{
				_title.font = Global.instanse._titleFont_j;
				_title.text = "ヘルプ";
			    _title.SpacingX = -5;
            }
			
			_texture.spriteName = "ok_j";
			
            if (_text != null)
            {
                _text.MakePixelPerfect();
            }

		}

		base.Awake();
	}
	
	// Use this for initialization
	void Start ()
	{
		//ボードの場合は入らない。
		if(_text != null)
			_text.Text = Global.instanse.GetString (_textData);
		PopupBaseStart(false);
	}
	
	private void BtnSpin()
	{
	}
	
	private void BtnClose()
	{
		PopupBaseDestroy(false);
	}
	
	void OnDestroy()
	{
		instance = null;
		
		//ゲームを再開する
		if(GameManager.instanse != null && GameManager.instanse._state != GameState.eEnd)
		{
			// Whatever closes the popup, destroying it resumes play and hides the top UI, but only
			// while a GameManager exists and its state is not eEnd.
			GameManager.instanse.GamePlay();
			TopUIManager.instance.HideAll();
		}
	}
}
