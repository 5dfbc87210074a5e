/*
 * Shared open and close behaviour for popups. Awake parks the window below the screen.
 * PopupBaseStart, called from a subclass's Start, raises the static depth counter, can set the z
 * depth, slides the window up with iTween and fades in the backdrop with a TweenColor. When the
 * fade finishes it calls ActionLoad by name on this object. PopupBaseDestroy runs once: it fades
 * out and slides down, then ActionDestroy hands the object to TopUIManager to destroy.
 */
using UnityEngine;
using System.Collections;
using JsonFx.Json;

abstract public class PopupBase : MonoBehaviour {

	public UITexture _clipping;		//ぼかし
	public GameObject _window;		//フレーム

	TweenPosition tweenPos;			//tween

	[System.NonSerialized]
	public bool	_audioEvent = false;	//イベント用のオーディオフラグ

	TweenColor twColorClipping		= null;
	
	
	/// <summary>
	/// Raised on every open. Without skipAutoPos, each new popup is placed 100 units further along
	/// negative z.
	/// </summary>
	public static int sDepthCount	= 0;

	/// <summary>
	/// Set on the first close so later calls do nothing.
	/// </summary>
	bool callPopupBaseDestroy = false;


	// Use this for initialization
	public void Awake () {
		//フレームの位置を下に移動
		_window.transform.localPosition = Vector3.down * 1000;
	}
	
	

	//ポップアップ生成時の処理
	public void PopupBaseStart(bool skipAutoPos = false){
		tweenPos = _window.GetComponent<TweenPosition>();
		
		PopupBase.sDepthCount++;
		
		if(!skipAutoPos){
			// For example, a count of 3 gives z = -310.
			transform.localPosition = new Vector3(0, 0, -10 + (-100 * PopupBase.sDepthCount));
		}
		
		//ポップアップをセンターに来るように移動
		_window.transform.localPosition = new Vector3(0, -900, 0);

		Hashtable args = new Hashtable();
		args.Add("time", 0.4f);
		args.Add("position", Vector3.zero);
		args.Add("delay", 0.01f);
		args.Add("islocal", true);
		args.Add("easetype", iTween.EaseType.easeOutBack);
		iTween.MoveTo(_window, args);

		twColorClipping = _clipping.GetComponent<TweenColor>();
		twColorClipping.eventReceiver = gameObject;
		// Subclasses supply ActionLoad, which runs once the backdrop has faded in.
		twColorClipping.callWhenFinished = "ActionLoad";
		twColorClipping.duration = 0.45f;
		twColorClipping.Reset();
		twColorClipping.Play(true);

		// The sound plays 0.05 s after opening: the cherry sound for event popups, otherwise the
		// popup sound.
		Invoke("AudioPlay", 0.05f);
	}

	void AudioPlay(){
		if(_audioEvent){
			Global.AudioPlay(Global.instanse._audioGetCherry);
		}else{
			Global.AudioPlay(Global.instanse._audioPopup);
		}
	}

	//ポップアップ削除時の処理
	public void PopupBaseDestroy(bool in_AllPopDestroy = false){

		// Repeated close taps cannot restart the close animation.
		if( callPopupBaseDestroy ) return ;
		callPopupBaseDestroy = true;

		//shopの場合だけここに来るようにしている
		if( in_AllPopDestroy ){
			TopUIManager.instance.HideAll();
			return ;
		}
		


		// Fades from the current backdrop color to clear, then calls ActionDestroy by name.
		twColorClipping.from = twColorClipping.to;
		twColorClipping.to = Color.clear;
		twColorClipping.duration = 0.4f;
		twColorClipping.Reset();
		twColorClipping.Play(true);
		twColorClipping.callWhenFinished = "ActionDestroy";
	
		Hashtable args = new Hashtable();
		// The slide uses the fade's duration so both end together.
		args.Add("time", twColorClipping.duration);
		args.Add("position", Vector3.down * 900);
		args.Add("islocal", true);
		args.Add("easetype", iTween.EaseType.easeInBack);
		iTween.MoveTo(_window, args);		


		
		//早押し押し回避用に当たり判定を消しておく
		// Moves the blur collider out of the way so taps during the close animation do not
		// register.
		_clipping.GetComponent<BoxCollider>().center = new Vector3(0,0,-100);

	}

	public void AllButtonFreeze(){
		//早押し押し回避用に当たり判定を消しておく
		_clipping.GetComponent<BoxCollider>().center = new Vector3(0,0,-100);
	}


	public void ActionDestroy(){

		TopUIManager.instance.DestoryWindow(gameObject);
	}
}
