using UnityEngine;

/// <summary>
/// Purchase information (Japanese builds): gems, cherries and clovers held, paid amounts in one
/// column and free amounts in the other. The opener fills both columns.
/// </summary>
public class PopupBuyInfo : PopupBase {

	[System.NonSerialized]
	public string _title = string.Empty;

	public UILabel _textTitle;
	public UISysFontLabel _textName;		// row names: gems, cherries, clovers
	public UISysFontLabel _textCount;		// paid
	public UISysFontLabel _textCountFree;	// free

	void Start()
	{
		if(Global.systemLanguage == SystemLanguage.Japanese)
		{
			_textTitle.font = Global.instanse._titleFont_j;
		}
		_textTitle.text = _title;
		_textName.Text = Global.instanse.GetString(EString.eUserBuyProperty);
		PopupBaseStart();
	}

	void ActionLoad()
	{
	}

	void BtnOk()
	{
		PopupBaseDestroy();
	}

	void BtnClose()
	{
		PopupBaseDestroy();
	}
}
