/*
 * Drives the options popup. Start loads a texture and sets every toggle's on or off sprite from
 * the stored flags. By system language, it also either swaps in Japanese button art and title or
 * destroys the property button. Toggle handlers flip a flag on Global or on the score data and
 * redraw the matching sprite; the sound toggles also persist 0 or 1 through SaveManager. The
 * clover-message toggle flips its flag before reporting to HSPRanking with this popup as the
 * callback, and OnRankingReport flips it back on failure before redrawing and hiding the loading
 * indicator. Other buttons open web views, reload the Game scene for tutorial or credits, or ask
 * the server for a property summary.
 */
using UnityEngine;
using System.Collections;
using System;

/// <summary>
/// Implements the ranking callback interface so that BtnLineMessage can pass itself to
/// HSPRanking.ReportRankingScore and receive OnRankingReport.
/// </summary>
public class PopupOption : PopupBase, HSPRanking.HSPReportRankingCB
{
	public UITexture _rabbit;
	public UISprite _btnEffect;			// SE.
	public UISprite _btnBgm;			// BGM.
	public UISprite btnLineMessage;		//line rabbit
	public UISysFontLabel _textInfo;	// Game Info.
	
	/// <summary>
	/// Cleared in Awake, set by Show and cleared by Hide; no other method here changes it.
	/// </summary>
	[System.NonSerialized] public bool _isVisible = false;

    private TweenRotation _tr;

	public UISprite[] _btnBackground;
	public UILabel _title;

	/// <summary>
	/// Held so that OnDestroy can release the texture Start loaded.
	/// </summary>
	Texture _ttRabbit;

	public UIButtonPoko btnProperty;
	public UISprite textProperty;

	/// <summary>
	/// Static so its value outlives the scene load in BtnTutorial; Start clears it and BtnTutorial
	/// sets it just before loading the Game scene.
	/// </summary>
	public static bool tutorial_play;
	#region//pattern singleton

	public static PopupOption _instance = null;
	
	#endregion
	
	
	#region //기본함수...
	
	void Awake()
	{
		_instance	= this;
		_isVisible 	= false;
	}
	
	void OnDestroy()
	{
		Resources.UnloadAsset(_ttRabbit);
	}

	// Use this for initialization
	void Start ()
	{
		_ttRabbit = Resources.Load ("Texture/Option/optionRabbit") as Texture;
		_rabbit.mainTexture = _ttRabbit;

		PopupBaseStart(false);

		// The version line is written only when the HSP core instance exists; otherwise the label
		// keeps its authored text.
		if(HSPCore.GetInstance() != null)
		{
			_textInfo.Text 	= "Version : " + HSPCore.GetInstance().GetGameVersion();
		}

		tutorial_play 	=	false;

		// For Japanese, all seven background buttons get _j sprite names, and MakePixelPerfect
		// resizes each one to its new sprite's native size.
		if(Global.systemLanguage == SystemLanguage.Japanese)
		{
			_btnBackground[0].spriteName 	= "notice_j";
			_btnBackground[1].spriteName 	= "credit_j";
			_btnBackground[2].spriteName 	= "tutorial_j";
			_btnBackground[3].spriteName 	= "help_j";
			_btnBackground[4].spriteName 	= "soundFx_j";
			_btnBackground[5].spriteName 	= "bgm_j";
			_btnBackground[6].spriteName 	= "lineMessage_j";
			_btnBackground[0].MakePixelPerfect();	//pretty hack sucks
			_btnBackground[1].MakePixelPerfect();	//pretty hack sucks
			_btnBackground[2].MakePixelPerfect();	//pretty hack sucks
			_btnBackground[3].MakePixelPerfect();	//pretty hack sucks
			_btnBackground[4].MakePixelPerfect();	//pretty hack sucks
			_btnBackground[5].MakePixelPerfect();	//pretty hack sucks
			_btnBackground[6].MakePixelPerfect();	//pretty hack sucks
			
			_title.font		=	Global.instanse._titleFont_j;
			_title.text 	=	"せってい";
			_title.SpacingX = -5;
			_title.transform.localPosition = new Vector3(-24f, 320f, -1f);

			// The sprite suffix _ja or _en follows the language. The same choice is repeated in
			// BtnEffect, BtnBgm and OnRankingReport, so a new language must be added in all four
			// places.
			if(Global.instanse._soundEffect)
			{
				_btnEffect.spriteName = "imgOn_ja";
			}
			else
			{
				_btnEffect.spriteName = "imgOff_ja";
			}
			
			if(Global.instanse._soundBgm)
			{
				_btnBgm.spriteName = "imgOn_ja";
			}
			else
			{
				_btnBgm.spriteName = "imgOff_ja";
			}

			if(DataManager._instance._myGameScore._reveiveClover)
			{
				btnLineMessage.spriteName = "imgOn_ja";
			}
			else
			{
				btnLineMessage.spriteName = "imgOff_ja";
			}
		}
		else
		{
			// Outside Japanese, the property button is removed entirely, so BtnProperty can fire
			// only in Japanese.
			MonoBehaviour.Destroy(btnProperty.gameObject);
			
			if(Global.instanse._soundEffect)
			{
				_btnEffect.spriteName = "imgOn_en";
			}
			else
			{
				_btnEffect.spriteName = "imgOff_en";
			}
			
			if(Global.instanse._soundBgm)
			{
				_btnBgm.spriteName = "imgOn_en";
			}
			else
			{
				_btnBgm.spriteName = "imgOff_en";
			}

			if(DataManager._instance._myGameScore._reveiveClover)
			{
				btnLineMessage.spriteName = "imgOn_en";
			}
			else
			{
				btnLineMessage.spriteName = "imgOff_en";
			}
		}
	}
		
	#endregion		
		
	public void Show()
	{
		_isVisible = true;
	}
	
	public void Hide()
	{
		_isVisible = false;
	}
	
	#region //닫기 버튼 클릭시,,,
	void BtnClose ()
	{
		PopupBaseDestroy(false);
	}

	public void AnimationFinish()
	{
		gameObject.SetActiveRecursively(false);
		M_UIManager._instance._isRankViewRotation	= false;
	}
	#endregion
	
	#region //각종버튼 터치
	
	void BtnEffect()
	{
		// Flips first, then redraws and persists from the new value; for example, a new value of
		// true sets imgOn and saves optionEff as 1.
		Global.instanse._soundEffect = !Global.instanse._soundEffect;

		if(Global.systemLanguage == SystemLanguage.Japanese)
		{
			if(Global.instanse._soundEffect)
			{
				_btnEffect.spriteName = "imgOn_ja";
			}
			else
			{
				_btnEffect.spriteName = "imgOff_ja";
			}
		}
		else
		{
			if(Global.instanse._soundEffect)
			{
				_btnEffect.spriteName = "imgOn_en";
			}
			else
			{
				_btnEffect.spriteName = "imgOff_en";
			}
		}



		if(Global.instanse._soundEffect)
		{
			SaveManager.SetInt("optionEff" , 1);
		}
		else
		{
			SaveManager.SetInt("optionEff" , 0);
		}
		
		Global.AudioPlayButton();
	}
	
	void BtnBgm()
	{
		// Unlike BtnEffect, this also starts or stops the AudioSource on M_UIManager at once, then
		// saves optionBgm as 1 or 0.
		Global.instanse._soundBgm = !Global.instanse._soundBgm;

		if(Global.systemLanguage == SystemLanguage.Japanese)
		{
			if(Global.instanse._soundBgm)
			{
				_btnBgm.spriteName = "imgOn_ja";
				M_UIManager._instance.audio.Play();
			}
			else
			{
				_btnBgm.spriteName = "imgOff_ja";
				M_UIManager._instance.audio.Stop();
			}
		}
		else
		{
			if(Global.instanse._soundBgm)
			{
				_btnBgm.spriteName = "imgOn_en";
				M_UIManager._instance.audio.Play();
			}
			else
			{
				_btnBgm.spriteName = "imgOff_en";
				M_UIManager._instance.audio.Stop();
			}
		}
		
		if(Global.instanse._soundBgm)
		{
			SaveManager.SetInt("optionBgm" , 1);
		}
		else
		{
			SaveManager.SetInt("optionBgm" , 0);
		}
		
		Global.AudioPlayButton();
	}
	
	void BtnLineMessage()
	{
		// Flipped before the report is sent, so GetExdataInfo is read after the flip;
		// OnRankingReport undoes the flip if the report fails.
		DataManager._instance._myGameScore._reveiveClover = !DataManager._instance._myGameScore._reveiveClover;
		HSPRanking.ReportRankingScore(0, 1, DataManager._instance._myGameScore.GetExdataInfo(), this);
		// The loading indicator shown here is hidden at the end of OnRankingReport.
		DataManager._instance.ShowLoading(1.0f);
		Global.AudioPlayButton();
	}
	
	/// <summary>
	/// On failure the flag is flipped back, so the sprite ends up showing the value actually
	/// reported or the original one. For example, a change from off to on followed by a failed
	/// report returns the flag to off and shows imgOff.
	/// </summary>
	public void OnRankingReport(HSPResult result)
	{
		if(result.IsSuccess())
		{
			// 成功
		}
		else
		{
			// 失敗
			DataManager._instance._myGameScore._reveiveClover = !DataManager._instance._myGameScore._reveiveClover;
		}
		
		if(Global.systemLanguage == SystemLanguage.Japanese)
		{
			if(DataManager._instance._myGameScore._reveiveClover)
			{
				btnLineMessage.spriteName = "imgOn_ja";
			}
			else
			{
				btnLineMessage.spriteName = "imgOff_ja";
			}
		}
		else
		{
			if(DataManager._instance._myGameScore._reveiveClover)
			{
				btnLineMessage.spriteName = "imgOn_en";
			}
			else
			{
				btnLineMessage.spriteName = "imgOff_en";
			}
		}

		DataManager._instance.HideLoading();
	}
	
	void BtnTutorial()
	{
		// Clears the chosen friend and the power-ups before loading the Game scene as a tutorial
		// run.
		ResetItem();
		tutorial_play = true;
		Global.LoadingScene("Game");
		TopUIManager.instance.HideAll();
	}

	void BtnHelp()
	{
		// The help page depends on language and, for Japanese, on Android versus other platforms;
		// the chosen address is passed as the weburl parameter of a webview UI.
		HSPUiUri uri = HSPUiFactory.GetUiUri("webview");

		if(Global.systemLanguage == SystemLanguage.Japanese)
		{
			if(Application.platform == RuntimePlatform.Android)
				uri.SetParameter("weburl", "http://support.example/help/notice?m=read&bbsid=1889&docid=3945877&fdate=0&fcate=0&ftitle=1");
			else
				uri.SetParameter("weburl", "http://support.example/help/notice?m=read&bbsid=1889&docid=3945872&fdate=0&fcate=0&ftitle=1");
		}
		else
		{
			uri.SetParameter("weburl", "http://support.example/help/notice?m=read&bbsid=1889&docid=3945899&fdate=0&fcate=0&ftitle=1");
		}

		HSPUiLauncher.GetInstance().Launch(uri);
	}

	void BtnNotice()
	{
		// Same webview flow as BtnHelp, but the page is chosen by language only.
		HSPUiUri uri = HSPUiFactory.GetUiUri("webview");

		if(Global.systemLanguage == SystemLanguage.Japanese)
		{
			uri.SetParameter("weburl", "http://support.example/help/notice?m=read&bbsid=2014&docid=4291976&fdate=0&fcate=0&ftitle=1 ");
		}
		else
		{
			uri.SetParameter("weburl", "http://support.example/help/notice?m=read&bbsid=2015&docid=4291992&fdate=0&fcate=0&ftitle=1 ");
		}

		HSPUiLauncher.GetInstance().Launch(uri);
	}

	void BtnCredit()
	{
		ResetItem();
		// Credit mode is signalled through Global.craditGame, which PopupPause also reads to pick
		// its retry handler.
		Global.craditGame	= true;
		Global.LoadingScene("Game");
		TopUIManager.instance.HideAll();
	}

	void ResetItem()
	{
		PopupItemShop._selectFriend = null;
		Global.PowerUpItemReset();
	}

	void BtnProperty()
	{
		// The protocol is a parameter list with a leading comma; here it holds only a platform
		// code, J0 on iPhone and J1 elsewhere.
		string protocol = string.Empty;

		if(Application.platform == RuntimePlatform.IPhonePlayer)
		{
			protocol	+=	",J0";
		}
		else
		{
			protocol	+=	",J1";
		}
		
		// CommandDelegate_Getproperty runs as the callback coroutine with the command result and
		// the response text.
		CommandManager.instanse.AddCommend("getproperty.php" , protocol , CommandDelegate_Getproperty , true);
	}
	
	IEnumerator CommandDelegate_Getproperty(int in_result, string in_data)
	{
		// Only a COMMAND_END result is parsed; any other result ends the coroutine without opening
		// a popup.
		if(in_result == (int)Result.COMMAND_END)
		{

			Protocol_GetProperty data = JsonFx.Json.JsonReader.Deserialize<Protocol_GetProperty>(in_data);
			PopupBuyInfo popBuyInfo 	= TopUIManager.instance.OpenPopupBuyInfo("購入情報", BoxType.eAllText_OK, string.Empty, false);
			// Paid counts go in one label and free counts in the other, each as three
			// newline-separated lines in the order jewel, coin, clover.
			popBuyInfo._textCount.Text 			= 	data.jewel.ToString() + "\n" + data.coin.ToString() + "\n" + data.clover.ToString();
			popBuyInfo._textCountFree.Text		=	data.fjewel.ToString() + "\n" + data.fcoin.ToString() + "\n" + data.fclover.ToString();

		}
		yield return null;
	}

	#endregion
}
