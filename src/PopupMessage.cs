/*
 * Configurable message box: the opener sets the non-serialized fields, and Start lays out text,
 * image and buttons from _type before calling PopupBaseStart. The yes and close buttons either
 * close the popup or freeze their colliders. They then send the message named in functionYes or
 * functionClose to receiveObj, passing this popup's GameObject. When auto-destroy is off, the
 * caller must end the popup itself, either through ActionEnd or by calling ResetButtonFreeze to
 * reopen input. The static instance points at the most recently awakened popup.
 */
using UnityEngine;

/// <summary>
/// ポップアップメッセージ
/// </summary>
public class PopupMessage : PopupBase {
	public static PopupMessage instance;
	
	[System.NonSerialized]
	public string _message = string.Empty;
	[System.NonSerialized]
	public string _title = string.Empty;
	
	public UISysFontLabel _text;
	public UILabel _textTitle;
	public UITexture _imgInfo;
	[System.NonSerialized]
	public BoxType _type;
	public UILabel _textPrice;
	[System.NonSerialized]
	public bool _okToYes;
	[System.NonSerialized]
	public string _imgName;
	
	/// <summary>
	/// 自動終了（はい）
	/// </summary>
	[System.NonSerialized]
	public bool _autoYesDestroy = true;

	/// <summary>
	/// 自動終了（いいえ）
	/// </summary>
	[System.NonSerialized]
	public bool _autoNoDestroy = true;
	
	/// <summary>
	/// メッセージを返してくるオブジェクト
	/// </summary>
	[System.NonSerialized]
	public GameObject receiveObj;
	
	/// <summary>
	/// 確認ボタンデリゲート
	/// </summary>
	[System.NonSerialized]
	public string functionYes;
	
	/// <summary>
	/// キャンセルボタンデリゲート
	/// </summary>
	[System.NonSerialized]
	public string functionClose;

	[System.NonSerialized]
	public string buttonSptiteName = null;

	[System.NonSerialized]
	public string _imageDir = "Help/";

	[System.NonSerialized]
	public float _imageScale =1.0f;
	
	public UISprite _buttonYes;
	public UISprite _buttonYesBg;
	
	public UIButtonPoko _btnYes;
	public UIButtonPoko _btnClose;
	public UIButtonPoko _btnPrice;

	[System.NonSerialized]
	public bool _firstDepth = false;

	[System.NonSerialized]
	public bool _leftAlignment = false;

	/// <summary>
	/// Awake reads index 1, so the array needs at least two entries.
	/// </summary>
	public UISprite[] _btnText;
	
	void Awake()
	{
		instance = this;
		if(Global.systemLanguage == SystemLanguage.Japanese)
		{
			_btnText[1].spriteName = "yes_j";
			_btnText[1].MakePixelPerfect();
		}
	}
	
	void OnDestroy()
	{
		// The reference is cleared only while it still points here, so destroying an older popup
		// does not drop a newer one's reference.
		if(instance == this) instance = null;
	}
	
	void Start()
	{
		if(_leftAlignment)
		{
			_text.Alignment = SysFont.Alignment.Left;
		}
		
		// The buy layout keeps the price button and drops the yes button; every other type drops
		// the price button instead.
		if(_type == BoxType.eImageText_Buy)
		{
			// The path is _imageDir followed directly by _imgName with no separator added, so
			// _imageDir must end in a slash, as its default does.
			_imgInfo.mainTexture = Resources.Load(_imageDir + _imgName) as Texture;
			_imgInfo.MakePixelPerfect();
			
			_text.transform.localPosition = new Vector3(73,9.5f,-10);
			_text.MaxWidthPixels = 350;
			_text.MaxHeightPixels = 200;
			
			Destroy(_btnYes.gameObject);
		}
		else
		{
			Destroy(_btnPrice.gameObject);
			
			if(_type == BoxType.eImageText_OK)
			{
				_text.transform.localPosition = new Vector3(73,9.5f,-10);
				_text.MaxWidthPixels = 350;
				_text.MaxHeightPixels = 200;
				
				_imgInfo.mainTexture = Resources.Load(_imageDir + _imgName) as Texture;
				_imgInfo.MakePixelPerfect();

				// _imageScale multiplies the size that MakePixelPerfect just set, so the scaling
				// has to come after that call.
				_imgInfo.cachedTransform.localScale *= _imageScale;
			}
			else
			{
				// Without an image, the text moves left and gets the wider 512-pixel limit.
				_text.transform.localPosition = new Vector3(-3.5f,9.5f,-10);
				_text.MaxWidthPixels = 512;
				_text.MaxHeightPixels = 200;
			}
			
			if(_type == BoxType.eMessageBox || _type == BoxType.eImageText_OK)
			{
				Vector3 itemPos = _buttonYes.transform.parent.localPosition;
				// Only the x of the yes button's parent is zeroed, which centres the button while
				// y and z stay.
				itemPos.x = 0;
				_buttonYes.transform.parent.localPosition = itemPos;
				
				// A non-null buttonSptiteName overrides the sprite that would otherwise be chosen
				// from the language and _okToYes.
				if(buttonSptiteName == null)
				{
					if(Global.systemLanguage == SystemLanguage.Japanese)
					{
						if(_okToYes)
							_buttonYes.spriteName = "yes_j";
						else
							_buttonYes.spriteName = "ok_j";
						_buttonYes.MakePixelPerfect();
					}
					else
					{
						if(_okToYes)
							_buttonYes.spriteName = "yes_e";
						else
							_buttonYes.spriteName = "ok_e";
						_buttonYes.MakePixelPerfect();
					}
				}
				else
				{
					_buttonYes.spriteName = buttonSptiteName;
					_buttonYes.MakePixelPerfect();
				}
			}
		}
		
		if(Global.systemLanguage == SystemLanguage.Japanese)
		{
			_textTitle.font = Global.instanse._titleFont_j;
			_textTitle.SpacingX = -4;
		}
		
		_textTitle.text = _title;
		_text.Text = _message;

		// With _firstDepth, the popup sits at z -600 and PopupBaseStart gets true instead of its
		// default argument.
		if(_firstDepth)
		{
			transform.localPosition = new Vector3(0,0,-600);
			PopupBaseStart(true);
		}
		else
		{
			PopupBaseStart();
		}
	}
	
	
	/// <summary>
	/// "はい"ボタン押下
	/// </summary>
	private void BtnYes()
	{
		// The popup is destroyed or frozen before the receiver is messaged, so with auto-destroy
		// off the handler runs while both buttons are already disabled.
		if(_autoYesDestroy)
			PopupBaseDestroy();
		else
			ButtonFreeze();
		
		// DontRequireReceiver means a receiver without the named method causes no error.
		if( functionYes != null)
			receiveObj.SendMessage(functionYes, gameObject, SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>
	/// "いいえ"ボタン押下
	/// </summary>
	private void BtnClose()
	{
		if(_autoNoDestroy)
			PopupBaseDestroy();
		else
			ButtonFreeze();

		if( functionClose != null)
			receiveObj.SendMessage(functionClose, gameObject, SendMessageOptions.DontRequireReceiver);
	}
	
	/// <summary>
	/// ボタン解凍
	/// </summary>
	public void ResetButtonFreeze()
	{
		// Re-enables the same colliders ButtonFreeze disabled, picking the price or the yes button
		// from _type.
		if(_type == BoxType.eImageText_Buy)
		{
			_btnPrice.collider.enabled = true;
			_btnClose.collider.enabled = true;
		}
		else if(_type == BoxType.eMessageBox || _type == BoxType.eImageText_OK)
		{
			_btnYes.collider.enabled = true;
			_btnClose.collider.enabled = true;
		}
		else
		{
			_btnYes.collider.enabled = true;
			_btnClose.collider.enabled = true;
		}
	}
	
	/// <summary>
	/// ボタン冷凍
	/// </summary>
	private void ButtonFreeze()
	{
		if(_type == BoxType.eImageText_Buy)
		{
			_btnPrice.collider.enabled = false;
			_btnClose.collider.enabled = false;
		}
		else if(_type == BoxType.eMessageBox || _type == BoxType.eImageText_OK)
		{
			_btnYes.collider.enabled = false;
			_btnClose.collider.enabled = false;
		}
		else
		{
			
			_btnYes.collider.enabled = false;
			_btnClose.collider.enabled = false;
		}
	}

	/// <summary>
	/// Lets a receiver close the popup after it turned _autoYesDestroy off and handled the yes
	/// message.
	/// </summary>
	public void ActionEnd()
	{
		PopupBaseDestroy();
	}
}
