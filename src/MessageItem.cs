/*
 * Handles one clover gift or request row in the gift list. Start downloads the sender's photo, and
 * Update hides the row after it has stayed more than 2 units above or below centre for over 0.5 s.
 * BtnAccept builds a yes/no popup. The popup's yes and no handlers post a server command chosen by
 * _data.type and Global.fpEnable. Each command delegate closes the popup and, on success, updates
 * the global clover state and removes the row from PopupGift. One delegate may first send an
 * app-link message and wait for OnMessageSend.
 */
using UnityEngine;
using System.Collections;
using JsonFx.Json;
using System.Collections.Generic;

public class MessageItem : MonoBehaviour, HSPLine.HSPSendAppLinkMessageCB
{
    public UITexture _imgPhoto; // 写真
    public UISysFontLabel _nickName; // 名前
    public UISprite _btnSprite; // 受け取りのスプライト
    public UISprite _btnName; // 受け取りの文字スプライト

    [System.NonSerialized]
    public UserProfile _user;
    /// <summary>
    /// Read by BtnAccept: a value at or below 3600 while Global.fpEnable is on selects the
    /// free-send message text.
    /// </summary>
    [System.NonSerialized]
    public int _time; // クローバー贈答時間
    private Texture _photoTexture;
    [System.NonSerialized]
    public Protocol_CloverList_ _data;
    public UISprite _btnState;
    /// <summary>
    /// Counts how long the row has stayed outside the -2..2 vertical band, and resets to zero once
    /// the row is back inside it.
    /// </summary>
    float hideTimer = 0.0f;
    PopupMessage _popup;
    /// <summary>
    /// 0 means no reply yet, 1 means the message was sent and -1 means it failed. OnMessageSend
    /// sets it, and CommandDelegate_CloverGetSend polls it.
    /// </summary>
    int lineMessage = 0;


    /// <summary>
    /// Steps the loader enumerator by hand and passes each value up. The last Current is the
    /// result, and the photo is applied only when that result is not null.
    /// </summary>
    IEnumerator Start()
    {
        if(_user != null)
        {
            //写真取得
            IEnumerator ie = DataManager.WWW_LoadImage(_user._photoURL);
            while(ie.MoveNext())
                yield return ie.Current;
            if(ie.Current != null)
            {
                _photoTexture = ie.Current as Texture;
                _imgPhoto.material = null;
                _imgPhoto.mainTexture = _photoTexture as Texture2D;
                _imgPhoto.color = Color.white;
            }
        }
    }

    void OnDestroy()
    {
        if(_photoTexture != null)
            Destroy(_photoTexture);
    }

    void Update()
    {
        if(transform.position.y > 2.0f)
        {
            hideTimer += Time.deltaTime;
            if(hideTimer > 0.500f)
            {
                // The returned bool gates the call, so a row that is already in the set is not
                // deactivated a second time.
                if(PopupGift.instance._itemHideSet.Add(gameObject))
                    gameObject.SetActiveRecursively(false);
            }
        }
        else if(transform.position.y < -2.0f)
        {
            hideTimer += Time.deltaTime;
            if(hideTimer > 0.500f)
            {
                if(PopupGift.instance._itemHideSet.Add(gameObject))
                    gameObject.SetActiveRecursively(false);
            }
        }
        else
        {
            hideTimer = 0.0f;
        }
    }

	/// <summary>
	/// Type 10 is a request and anything else is a present. Neither popup button destroys the popup
	/// itself; each routes to this object, so the command delegates decide when it ends. A second
	/// button is cloned from yes and placed at -130, with yes moved to +130. The clone calls
	/// PopupSendNo, which posts a decline, while closing the popup through functionClose only ends
	/// it.
	/// </summary>
	void BtnAccept()
	{
        if(_data.type == 10)
        {
            //お願い

            _popup = TopUIManager.instance.OpenPopupMessage("INFO", Global.instanse.GetString(EString.eMessageBox_GiftRequestSend), BoxType.eAllText_OK, string.Empty, false);
        }
        else
        {
            //プレゼント

            if(_time <= 3600 && Global.fpEnable)
            {
                //無料で貰えます
                _popup = TopUIManager.instance.OpenPopupMessage("INFO", Global.instanse.GetString(EString.eMessageBox_GiftCloverFPSend), BoxType.eAllText_OK, string.Empty, false);
            }
            else
            {
                //送りますか
                _popup = TopUIManager.instance.OpenPopupMessage("INFO", Global.instanse.GetString(EString.eMessageBox_GiftCloverSend), BoxType.eAllText_OK, string.Empty, false);
            }
        }
        
        _popup._autoYesDestroy = false;
        _popup._autoNoDestroy = false;
        _popup.receiveObj = gameObject;
        _popup.functionYes = "PopupSendYes";
        _popup.functionClose = "PopupSendNoNew";
        _popup._okToYes = true;
        Vector3 pos = _popup._btnYes.transform.localPosition;
        pos.x = 130.0f;
        _popup._btnYes.transform.localPosition = pos;
        GameObject btnNo = Object.Instantiate(_popup._btnYes.gameObject) as GameObject;
        btnNo.transform.parent = _popup._btnYes.transform.parent;
        pos.x = -130.0f;
        btnNo.transform.localPosition = pos;
        btnNo.transform.localScale = Vector3.one;
        btnNo.GetComponent<UIButtonPoko>().target = gameObject;
        btnNo.GetComponent<UIButtonPoko>().functionName = "PopupSendNo";
        // The clone keeps the yes button's child names, so the search by the "Sprite (yes_e)" name
        // finds the clone's own label sprite.
        UISprite noSprite = GetChildUISprite(btnNo);
        if(Global.systemLanguage == SystemLanguage.Japanese)
        {
            _popup._buttonYes.spriteName = "yes_j";
            noSprite.spriteName = "no_j";
        }
        else
        {
            _popup._buttonYes.spriteName = "yes_e";
            noSprite.spriteName = "no_e";
        }
        noSprite.MakePixelPerfect();
	}

    /// <summary>
    /// First checks each direct child for the exact name. Only then does it recurse into the
    /// children in order, so a shallower match wins. It returns null when no descendant matches.
    /// </summary>
    UISprite GetChildUISprite(GameObject in_obj)
    {
        for(int i = 0;i < in_obj.transform.GetChildCount();++i)
        {
            if(in_obj.transform.GetChild(i).name == "Sprite (yes_e)")
                return in_obj.transform.GetChild(i).GetComponent<UISprite>();
        }
        for(int i = 0;i < in_obj.transform.GetChildCount();++i)
        {
            UISprite _sprite = GetChildUISprite(in_obj.transform.GetChild(i).gameObject);
            if(_sprite != null)
                return _sprite;
        }
        return null;
    }

    /// <summary>
    /// Builds a comma-prefixed post of id and fsno; id 42 and fsno 7 give ",42,7". Type 10 posts a
    /// request reply. Presents use the endpoint with or without the trailing underscore, depending
    /// on Global.fpEnable.
    /// </summary>
    void PopupSendYes() 
    {
        if(_data.type == 10)
        {
            //お願い

            //クローバー贈答返信
            string data = string.Empty;
            data += "," + _data.id.ToString();
            data += "," + _data.fsno;
            CommandManager.instanse.AddCommend("sendrequestback.php", data, new CommandDelegate(CommandDelegate_RequestBack), true);
        }
        else
        {
            //プレゼント

            //クローバー贈答返信
            string data = string.Empty;
            data += "," + _data.id.ToString();
            data += "," + _data.fsno;
            
            if(Global.fpEnable)
            {
                //クローバー贈答返信
                CommandManager.instanse.AddCommend("getsendclover.php", data, new CommandDelegate(CommandDelegate_CloverGetSend), true);  
            }
            else
            {
                //クローバー贈答返信
                CommandManager.instanse.AddCommend("getsendclover_.php", data, new CommandDelegate(CommandDelegate_CloverGetSend), true);
            }
        }
	}

    void PopupSendNoNew()
    {
        _popup.ActionEnd();
    }

    /// <summary>
    /// The decline post carries only the id, for example ",42". For presents, the endpoint again
    /// depends on Global.fpEnable.
    /// </summary>
    void PopupSendNo() 
    {
        if(_data.type == 10)
        {
            //お願い

            string data = "," + _data.id.ToString();
            CommandManager.instanse.AddCommend("sendrequestnoback.php", data, new CommandDelegate(CommandDelegate_RequestNoBack), true);
        }
        else
        {
            //プレゼント

            //クローバー贈答返信
            string data = string.Empty;
            data += "," + _data.id.ToString();
            
            if(Global.fpEnable)
            {
                //クローバー贈答返信
                CommandManager.instanse.AddCommend("getclover.php", data, new CommandDelegate(CommandDelegate_JustGet), true);
            }
            else
            {
                //クローバー贈答返信
                CommandManager.instanse.AddCommend("getclover_.php", data, new CommandDelegate(CommandDelegate_JustGet), true);
            }
        }
    }

    /// <summary>
    /// Each delegate ends the popup before checking the result, so a failed command still closes
    /// it. On COMMAND_END the delegate applies the returned fp and clover values, decrements the
    /// message count and drops the row.
    /// </summary>
    IEnumerator CommandDelegate_RequestBack(int in_result, string in_data)
    {
        _popup.ActionEnd();
        if(in_result == (int)Result.COMMAND_END)
        {
            Protocol_Clover data = JsonReader.Deserialize<Protocol_Clover>(in_data);
            Global._FPoint = data.fp;
            Global.instanse.CloverSet(data.clover);

            Global._messagCount--;

            PopupGift.instance.RemoveItem(this);
        }
        yield return null;
    }
    /// <summary>
    /// Unlike the other delegates, this one parses no response and leaves fp and clovers unchanged.
    /// </summary>
    IEnumerator CommandDelegate_RequestNoBack(int in_result, string in_data)
    {
        _popup.ActionEnd();
        if(in_result == (int)Result.COMMAND_END)
        {
            Global._messagCount--;

            PopupGift.instance.RemoveItem(this);
        }
        yield return null;
    }
    IEnumerator CommandDelegate_JustGet(int in_result, string in_data)
    {
        _popup.ActionEnd();
        if(in_result == (int)Result.COMMAND_END)
        {
            Protocol_Clover data = JsonReader.Deserialize<Protocol_Clover>(in_data);
            Global._FPoint = data.fp;
            Global.instanse.CloverSet(data.clover);

            Global._messagCount--;

            PopupGift.instance.RemoveItem(this);
        }
        yield return null;
    }

    // LINEのコールバック
    public void OnMessageSend(HSPResult result)
    {
        if(result.IsSuccess())
        {
            lineMessage = 1;
        }
        else
        {
            lineMessage = -1;
        }
    }


    /// <summary>
    /// On success, an fp change of any size other than 5 takes the cooldown branch, while no change
    /// or a change of exactly 5 skips it. For example, 10 to 12 takes it, but 10 to 15 does not.
    /// The branch stores now + 3600 under "Clover_" plus fsno. If the user can receive messages, it
    /// also sends the app-link message with "[0]" replaced by the own display name, then waits for
    /// the callback. The globals are updated only after that wait.
    /// </summary>
    IEnumerator CommandDelegate_CloverGetSend(int in_result, string in_data)
    {
        _popup.ActionEnd();
        if(in_result == (int)Result.COMMAND_END)
        {
            Protocol_Clover data = JsonReader.Deserialize<Protocol_Clover>(in_data);
			
			//クローバー贈答相手のLINEにメッセージ送信

            //１時間制限チェック
            if(Global._FPoint != data.fp && Mathf.Abs(Global._FPoint - data.fp) != 5)
            {
                //１時間制限
                SaveManager.SetInt("Clover_" + _data.fsno.ToString(), Global.GetTime() + 3600);
                if(_user != null && DataManager._instance.CanSendMessage(_user._mid))
                {
                    List<string> receiverMidList = new List<string>();
                    receiverMidList.Add(_user._mid);

                    EString _messageEnum = EString.eLineMessage_SendClover;
                    if(Global.fpEnable)
                        _messageEnum = EString.eLineMessage_SendClover_vFP;

                    string _message = Global.instanse.GetString(_messageEnum);
                    _message = _message.Replace("[0]", DataManager._instance._myProfile._displayName);
                    string _subMessage = Global.instanse.GetString(EString.eLineMessageSub_SendClover);
                    string _altMessage = Global.instanse.GetString(EString.eLineMessageAlt_SendClover);
                    _altMessage = _altMessage.Replace("[0]", DataManager._instance._myProfile._displayName);
                    HSPLine.SendAppLinkMessageWithMid(receiverMidList,/*SNSに通信するMIDリスト*/
                                                      _message, /* 送信BOXに表示する文字*/
                                                      string.Empty, /*部位指定 BaseType*/
                                                      _subMessage, /* Subデータ*/
                                                      _altMessage, /*alt表示*/
                                                      string.Empty, /* 起動インテントでのユーザーへのメッセージ*/
                                                      string.Empty, /*各種データベース登録ID リザルト戻りで受け取れます*/
                                                      string.Empty, /* メッセージコンテンツの言語設定 */
                                                      this);
                    // Holds the coroutine until OnMessageSend sets a non-zero value, whether the
                    // send succeeded or failed.
                    while(lineMessage == 0)
                        yield return null;
                }
            }

            Global._FPoint = data.fp;
            Global.instanse.CloverSet(data.clover);

            ViewRank._instance.RefleshCloverButtonState();
            Global._messagCount--;

            PopupGift.instance.RemoveItem(this);
        }
        yield return null;
    }
}
