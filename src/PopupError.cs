/*
 * Shows an error window and restarts the app through CommandManager.ReBoot when OK is pressed.
 * Start fills the text from errorCode, slides the window up from y -900 with iTween, logs out of
 * HSPCore if an instance exists, and plays the popup sound shortly after. The static _show flag is
 * true from Awake until OnDestroy, so other code can see that the window is up.
 */
using UnityEngine;
using System.Collections;

public class PopupError : MonoBehaviour {
	
	public UITexture		_clipping;
	public GameObject	_window;
	TweenPosition		tweenPos;
	public UISysFontLabel		_text;
	public UISprite		_btnText;
	public UILabel		_title;
	
	public GameObject	colliderDefault;
	public GameObject	colliderMenu;
	[System.NonSerialized]
	public EString		errorCode			= EString.eMessageBox_ErrorNetwork;
	
	TweenColor twColorClipping;
	
	// 表示中かどうか
	public static bool	_show = false;
	
	void Awake() {
		
		_show = true;
		
	}//Awake
	
	
	void Start () {
		colliderMenu.layer	 = LayerMask.NameToLayer("Menu");
		colliderDefault.layer = LayerMask.NameToLayer("Default");
		transform.position = -Vector3.forward * 2f;
		
		_text.Text = Global.instanse.GetString(errorCode);
		
		// ウィンドウを動かす
		tweenPos					= _window.GetComponent<TweenPosition>();
		// Starts below the screen and eases back to the origin after 0.01 s, overshooting slightly
		// with easeOutBack.
		_window.transform.localPosition	= new Vector3(0, -900, 0);
		Hashtable table = new Hashtable();
		table.Add("time", 0.4f);
		table.Add("position", Vector3.zero);
		table.Add("delay", 0.01f);
		table.Add("islocal", true);
		table.Add("easetype", iTween.EaseType.easeOutBack);
		iTween.MoveTo(_window, table);

		twColorClipping			= _clipping.GetComponent<TweenColor>();
		twColorClipping.eventReceiver = gameObject;
		twColorClipping.callWhenFinished	= "ActionLoad";
		twColorClipping.duration  = 0.4f;
		
		// Delayed by 0.05 s; AudioPlay skips the sound when Global.instanse is null.
		Invoke("AudioPlay", 0.05f);
		
		// ログイン情報をクリア
		if(HSPCore.GetInstance() != null){
			HSPCore.GetInstance().Logout(null);
		}
		
		colliderMenu.layer	 = LayerMask.NameToLayer("Menu");
		colliderDefault.layer = LayerMask.NameToLayer("Default");
		transform.position = -Vector3.forward * 2f;
		
		if (Global.systemLanguage == SystemLanguage.Japanese) {
			_btnText.spriteName = "ok_j";
			_btnText.MakePixelPerfect();
		}
		
	}//Start
	
	void OnDestroy() {
		_show = false;
		
	}//OnDestroy
	
	
	/// <summary>
	/// ウィンドウ表示時の効果音
	/// </summary>
	void AudioPlay () {
		if(Global.instanse != null)		Global.AudioPlay(Global.instanse._audioPopup);
	}//AudioPlay
	
	
	/// <summary>
	/// OKボタンを押した時
	/// </summary>
	void BtnOk () {
		
		// Sets the flag before ReBoot.
		ViewLoad._buttonStart = true;
		CommandManager.ReBoot ();

	}//BtnOk
	
}//PopupError
