/*
 * Shows one notice from _notice with a "don't show again" checkbox. After waiting a frame, Start
 * adds an optional title image, then a body that is either an image or localized text. When the
 * box is checked, BtnClose saves a value under "notice_" plus the notice id before closing.
 */
using UnityEngine;
using System.Collections;

public class PopupNotice : PopupBase 
{
	public UISysFontLabel _description;
	public UIGrid _grid;
	public GameObject _textureItem;
	public GameObject _textItem;
	public UILabel _loading;
	public UISprite _checkSprite;

	public XML_Notice _notice;
	/// <summary>
	/// Toggled by BtnCheck, which also swaps the check sprite between its selected and normal
	/// names.
	/// </summary>
	private bool _isCheck;

	public static PopupNotice instance  = null;

	void Awake()
	{
		base.Awake();
		instance = this;
	}

	IEnumerator Start()
	{
		PopupBaseStart(false);

		_description.Text = Global.instanse.GetString(EString.eNotice_DontShow);
		_loading.gameObject.SetActiveRecursively(false);

		yield return null;

		// A titleImage of "00" means no title item; any other value also pushes the body item down
		// 195 units.
		if(_notice.titleImage != "00")
		{
			NoticeItem item = NGUITools.AddChild(_grid.gameObject,_textureItem).GetComponent<NoticeItem>();

			item.imagePath = "Texture/Notice/" + _notice.titleImage;
			item.titleImage = true;
		}

		bool itemImage = false;
		// A null or empty image path selects the text body.
		if(_notice.image != null && _notice.image.Length >0)
		{
			itemImage = true;
		}
		if(itemImage)
		{
			NoticeItem item = NGUITools.AddChild(_grid.gameObject,_textureItem).GetComponent<NoticeItem>();

			if(_notice.titleImage != "00")
			{
				item.transform.localPosition += Vector3.down * 195;
			}
			item.imagePath = _notice.image;

		}
		else
		{

			NoticeItem item = NGUITools.AddChild(_grid.gameObject,_textItem).GetComponent<NoticeItem>();
			if(_notice.titleImage != "00")
			{
				item.transform.localPosition += Vector3.down * 195;
			}
			if(Global.systemLanguage == SystemLanguage.Japanese)
			{
				item._text.Text = _notice.textJ;
				item._text_.Text = _notice.textJ;
				item._title.Text = _notice.titleJ;
				item._title_.Text = _notice.titleJ;
			}
			else
			{
				item._text.Text = _notice.text;
				item._text_.Text = _notice.text;

				item._title.Text = _notice.title;
				item._title_.Text = _notice.title;
			}
		}
	}

	void OnDestroy()
	{
		instance = null;
	}
	private void BtnCheck()
	{
		if(!_isCheck)
		{
			_checkSprite.spriteName = "btnChkSel";
			_isCheck = true;
		}
		else
		{
			_checkSprite.spriteName = "btnChkNor";
			_isCheck = false;
		}
	}

	private void BtnClose()
	{
		if(_isCheck)
		{
			// Rounds GetTime9 down to a multiple of 86400 and adds 277200: for example, 100000
			// becomes 86400, then 363600.
			int dayS = (Global.GetTime9() - (Global.GetTime9() % 86400)) + 259200 + 18000;
			Debug.Log("dayS " + dayS);
			SaveManager.SetInt("notice_" + _notice.id,dayS);
		}
		PopupBaseDestroy();
	}
}
