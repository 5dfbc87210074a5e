/*
 * Announces a newly unlocked boss, grants one gem and offers to share it to a timeline. Start
 * fills texts and art from _index, plays sounds, and shows the "new" badge after a 1.5-second
 * delay. Sharing goes through a PopupMessage that stays open and calls PopupSendYes. PopupSendYes
 * registers the activity with this object as the callback. OnLineTimelineActivityRegistered then
 * reports the result and hides the loading screen.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PopupMonsterNew : PopupBase,HSPLine.HSPRegisterLineTimelineActivityCB 
{
	public UISysFontLabel _description;
	public UITexture _texture;
	public UITexture _textureNew;
	public UILabel _title;
	public UILabel _name;
	public UITexture _textureBg;
	public UISprite _share;
	public UISprite _close;
	public UISlicedSprite _btnShare;
	public AudioClip _audioNew;

	/// <summary>
	/// Zero-based boss index set by the opener before Start; lookups use _index + 1 for file
	/// numbers and eBossName00 + _index for names.
	/// </summary>
	[System.NonSerialized]
	public int _index;
	
	private Texture _bg1;
	private Texture _bg2;
	private PopupMessage _popup;

	void Awake()
	{
		
	}
	
	IEnumerator Start () 
	{
		_bg1 = Resources.Load("Texture/Public/MonsterBg") as Texture;
		_bg2 = Resources.Load("Texture/Public/bossNew") as Texture;

		PopupBaseStart();

		if(Global.systemLanguage == SystemLanguage.Japanese)
		{
			_title.font = Global.instanse._titleFont_j;
			_title.text = "モンスター";
			_title.SpacingX = -5;
			_title.transform.localPosition = new Vector3(-20,236,-2);
			_name.font = Global.instanse._shadowFont_j;
			_close.spriteName = "close_j";
			_share.spriteName = "share_j";
			_close.MakePixelPerfect();
			_share.MakePixelPerfect();
		}

		
		if(Global.instanse._soundEffect)
			audio.Play();
		
		string indexString = string.Format("{0:D3}", _index+1);
		_description.Text =  Global.instanse.GetString(EString.eMessageBox_NewMonster);
		_texture.mainTexture = Resources.Load("Texture/Boss/" + indexString) as Texture;
		_name.text = Global.instanse.GetString( EString.eBossName00+_index);
		// Runs each time this popup starts, so every opening adds one gem.
		Global._gemCount ++;

		yield return null;

		// After one frame the badge is hidden, then shown together with its sound 1.5 seconds
		// later.
		_textureNew.gameObject.SetActiveRecursively(false);
		yield return new WaitForSeconds(1.5f);
		Global.AudioPlay(_audioNew);
		_textureNew.gameObject.SetActiveRecursively(true);
	}
	
	private void BtnShare()
	{
		if(DataManager._instance._isGuestLogin)
		{
			TopUIManager.instance.OpenLoginLine();
		}
		else
		{
			_popup = TopUIManager.instance.OpenPopupMessage("INFO",Global.instanse.GetString(EString.eTimeLine_Send),BoxType.eImageText_OK,"Happy");
			// Keeping the message open lets PopupSendYes close it through ActionEnd after it
			// starts the request.
			_popup._autoYesDestroy = false;
			_popup.receiveObj = gameObject;
			_popup.functionYes = "PopupSendYes";
		}
	}

	void PopupSendYes()
	{
		DataManager._instance.ShowLoading(1);
		List<long> receiverIds = new List<long>();
		Dictionary<string, string> templateParams = new Dictionary<string, string>();
		
		string objectS = Global.instanse.GetString(EString.eTimeLine_Boss);
		// The placeholders are 1-based: _index 4 puts "5" into [0] and that boss's name into [1].
		objectS = objectS.Replace("[0]", (_index+1).ToString());
		objectS = objectS.Replace("[1]", Global.instanse.GetString( EString.eBossName00+_index));

		templateParams.Add("object", objectS);
		
		// The same three-digit number names the image, so _index 4 gives a file ending in _005.png
		// after timeLineAddress.
		string address = Global.timeLineAddress + "Pokopang_" + string.Format("{0:D3}",_index+1) + ".png";
		HSPLine.RegisterLineTimelineActivity(7000066L, receiverIds, templateParams, Global.instanse.GetString(EString.eLineTitle),Global.instanse.GetString(EString.eLineText),Global.instanse.GetString(EString.eLineSubText) ,string.Empty ,string.Empty ,string.Empty ,string.Empty,address,200,200, this);
		_popup.ActionEnd();
	}

	public void OnLineTimelineActivityRegistered (HSPResult result)
	{
		if(result.IsSuccess()){
			TopUIManager.instance.OpenPopupMessage("INFO",Global.instanse.GetString(EString.eTimeLine_SendSuccess),BoxType.eImageText_OK,"Ok");
			// On success, the collider two parents above the share sprite is disabled and both
			// share sprites are greyed, so sharing cannot be repeated from this popup.
			_btnShare.cachedTransform.parent.parent.collider.enabled = false;
			_share.color = new Color(0.8f,0.8f,0.8f);
			_btnShare.color = new Color(0.8f,0.8f,0.8f);
		}
		else{
			TopUIManager.instance.OpenPopupMessage("INFO",Global.instanse.GetString(EString.eTimeLine_SendFail),BoxType.eImageText_OK,"Error");
		}
		DataManager._instance.HideLoading();
	}
	
	
	private void BtnClose()
	{
		// Clears the waiting flag on the result popup; PopupResult.instanse must exist when this
		// button is pressed.
		PopupResult.instanse._waitNewBossPopup = false;
		PopupBaseDestroy();
	}
	void OnDestroy()
	{
		// Unloads the two textures that Start loaded.
		Resources.UnloadAsset(_bg1);
		Resources.UnloadAsset(_bg2);
	}
}
