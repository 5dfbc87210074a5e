/*
 * Runs the in-game pause popup. Start pauses the game and picks which handler the retry button
 * calls, based on credit mode, tutorial, level and bonus stage. Continue resumes play and closes
 * the popup. Exit returns to the Menu scene, behind a confirmation message on bonus stages.
 * OnDestroy restores Time.timeScale to 1 whichever path closed the popup.
 */
using UnityEngine;

public class PopupPause : PopupBase
{
	public UIButtonPoko btnRetry;

	public UISprite[] _btnBackground;
	public UILabel _title;


	void Awake()
	{
		if(Global.systemLanguage == SystemLanguage.Japanese)
		{
			_title.font		=	Global.instanse._titleFont_j;
			_title.text 	=	"ポーズ";
			_btnBackground[0].spriteName 	=	"c_j";
			_btnBackground[1].spriteName 	=	"r_j";
			_btnBackground[2].spriteName 	=	"m_j";
			_btnBackground[0].MakePixelPerfect();
			_btnBackground[1].MakePixelPerfect();
			_btnBackground[2].MakePixelPerfect();
		}
	}
	
	// Use this for initialization
	void Start ()
	{
		transform.localPosition = new Vector3(0f , 0f , 1000f);
		PopupBaseStart(true);

		GameManager.instanse.GamePause();

		// The retry target is the first match in this order: credit game, then tutorial, then
		// levels below the item shop level (direct play), else the item shop via BtnReady. For
		// example, level 3 with a shop level of 5 gives BtnPlay.
		if(Global.craditGame)
		{
			btnRetry.functionName = "BtnPlayCr";
		}
		else if(LevelManager._tutorial)
		{
			btnRetry.functionName = "BtnPlayTu";
		}
		else if(Global._level < Global._itemShopOpenlevel)
		{
			btnRetry.functionName = "BtnPlay";
		}
		else
		{
			btnRetry.functionName = "BtnReady";
		}

		// On bonus stages the retry button is disabled outright, overriding the choice above, and
		// its two child sprites are greyed to 0.8.
		if(Global.instanse._bonusStage)
		{
			btnRetry.bLoopAnimation = false;
			btnRetry.functionName = string.Empty;
			btnRetry.collider.enabled = false;
			btnRetry.transform.GetChild(0).transform.GetChild(0).GetComponent<UISprite>().color = new Color(0.8f , 0.8f , 0.8f);
			btnRetry.transform.GetChild(0).transform.GetChild(1).GetComponent<UISprite>().color = new Color(0.8f , 0.8f , 0.8f);
		}
	}


	void OnDestroy()
	{

		if(LevelManager._tutorial == false)
			TopUIManager.instance.HideAll();
		// Reset on every destroy, including a close through OnContinue.
		Time.timeScale = 1.0f;

	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

	void OnContinue()
	{
		GameManager.instanse.GamePlay();
		PopupBaseDestroy(false);
	}

	void BtnPlayCr()
	{
		Global.LoadingScene("Game");
		TopUIManager.instance.HideAll();
	}	

	void BtnPlayTu()
	{
		Global.LoadingScene("Game");
		TopUIManager.instance.HideAll();
	}

	void BtnPlay()
	{
				
		// With clovers left, a fly-item effect is spawned whose start and target are both the
		// retry button; no clover count is changed here.
		if(Global._cloverCount > 0)
		{
			FlyItem fly		=	NGUITools.AddChild(transform.parent.gameObject , TopUIManager.instance._objFlyItem.gameObject).GetComponent<FlyItem>();
			fly._type 			= 	FlyItem.FlyItemType.eClover;
			fly._startPos		=	btnRetry.transform;
			fly._targetPos		=	btnRetry.transform;
		}
		else
		{
			TopUIManager.instance.OpenCloverEmpty();
		}
	}
	
	void BtnReady()
	{
		TopUIManager.instance.OpenItemShopWindow();
		PopupItemShop._instance.topMenuHide	=	true;
	}
	
	void RunExit()
	{
		Time.timeScale = 1.0f;
		Global.LoadingScene("Menu");
		PopupBaseDestroy(true);
	}

	void OnExit()
	{
		// ボーナスステージの場合
		if(Global.instanse._bonusStage)
		{
			// Exiting a bonus stage asks for confirmation first; accepting the message calls
			// RunExit on this object through functionYes.
			PopupMessage popupMessage = TopUIManager.instance.OpenPopupMessage("INFO", Global.instanse.GetString(EString.eMissionCompleteExit), BoxType.eAllText_OK, string.Empty, true);
			popupMessage.receiveObj = gameObject;
			popupMessage.functionYes = "RunExit";
		}
		else
		{
			RunExit();
		}
	}
}
