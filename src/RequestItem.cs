using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// One friend in PopupRequest's list. Asking sends the friend a LINE message asking for a clover;
/// once it is sent the friend leaves the list until the hour's wait (Request_<memberNo>) is over.
/// </summary>
public class RequestItem : MonoBehaviour, HSPLine.HSPSendAppLinkMessageCB {
	public UITexture _photo;
	public UISysFontLabel _nickName;

	[System.NonSerialized] public string _url;
	[System.NonSerialized] public long _fsno;		// the friend's member number
	[System.NonSerialized] public string _mid;		// the friend's LINE MID

	// seconds before the same friend can be asked again: the hour a clover gift waits too
	public int _requestDelta = 3600;

	Texture _photoTexture;
	float hideTimer;
	PopupMessage _popup;

	IEnumerator Start()
	{
		// Rows start their photo downloads a little apart.
		yield return new WaitForSeconds(Random.Range(1f, 1.2f));
		IEnumerator loadImage = DataManager.WWW_LoadImage(_url);
		while(loadImage.MoveNext())
			yield return loadImage.Current;
		if(loadImage.Current != null)
		{
			_photoTexture = loadImage.Current as Texture;
			_photo.material = null;
			_photo.mainTexture = _photoTexture;
			_photo.color = Color.white;
		}
	}

	void Update()
	{
		// A row more than 0.5 s outside the list's view is hidden; PopupRequest shows it again.
		if(transform.position.y > 2f || transform.position.y < -2f)
		{
			hideTimer += Time.deltaTime;
			if(hideTimer > 0.5f && PopupRequest.instance._itemHideSet.Add(gameObject))
				gameObject.SetActiveRecursively(false);
		}
		else
		{
			hideTimer = 0f;
		}
	}

	void OnDestroy()
	{
		if(_photoTexture != null)
			Destroy(_photoTexture);
	}

	void BtnRequest()
	{
		_popup = TopUIManager.instance.OpenPopupMessage("INFO", Global.instanse.GetString(EString.eMessageBox_RequestSendSuccess), BoxType.eImageText_OK, "Clover", false);
		_popup.receiveObj = gameObject;
		_popup.functionYes = "PopupSendRequest";
	}

	void PopupSendRequest()
	{
		// No message to a friend who turned LINE messages off.
		if(!DataManager._instance.CanSendMessage(_mid))
		{
			SendFail();
			return;
		}

		List<string> receiverMidList = new List<string>();
		receiverMidList.Add(_mid);
		string name = DataManager._instance._myProfile._displayName;
		string message = Global.instanse.GetString(EString.eLineMessage_Request).Replace("[0]", name);
		string sub = Global.instanse.GetString(EString.eLineMessageSub_Request);
		string alt = Global.instanse.GetString(EString.eLineMessageAlt_Request).Replace("[0]", name);
		HSPLine.SendAppLinkMessageWithMid(receiverMidList, message, string.Empty, sub, alt, string.Empty, string.Empty, string.Empty, this);
	}

	public void OnMessageSend(HSPResult result)
	{
		if(!result.IsSuccess())
		{
			SendFail();
			return;
		}
		SaveManager.SetInt("Request_" + _fsno, Global.GetTime() + _requestDelta);
		SaveManager.Save();
		PopupRequest.instance.RemoveItem(gameObject);
	}

	void SendFail()
	{
		TopUIManager.instance.OpenPopupMessage("INFO", Global.instanse.GetString(EString.eMessageBox_RequestSendFail), BoxType.eAllText_OK, string.Empty, false);
	}
}
