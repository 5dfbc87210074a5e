using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Window manager of the menu and game scenes. Every Open* method loads its window from
/// "Prefab/&lt;PopupClass&gt;", adds it under _panelTop and returns what its caller reads. It also runs
/// the tutorials, closes windows (DestoryWindow, HideAll) and shows or hides the top bar.
/// </summary>
public class TopUIManager : MonoBehaviour {

	public static TopUIManager instance;

	public UIPanel _panelTop;		// windows and flying items are added under this panel
	public FlyItem _objFlyItem;		// prefab of the flying cherry / exp / clover icon
	public TopUI _topUI;			// the top bar: gems, cherries, level and exp

	// windows opened here and not yet destroyed
	List<GameObject> _windows = new List<GameObject>();

	// a tutorial coroutine is running; its flags are cleared if the scene goes first
	bool _tutorialRun = false;

	void Awake()
	{
		instance = this;
		// a new scene starts with no window open
		PopupBase.sDepthCount = 0;
		if(_objFlyItem == null)
			_objFlyItem = (Resources.Load("Prefab/FlyItem") as GameObject).GetComponent<FlyItem>();
	}

	void OnDestroy()
	{
		// The instance is kept: windows destroyed with the scene still call HideAll from their
		// OnDestroy.
		if(_tutorialRun)
		{
			LevelManager._tutorial = false;
			TutorialMenu._tutorial = false;
		}
	}

	#region window

	/// <summary>
	/// Adds a window from Prefab/name under _panelTop.
	/// </summary>
	GameObject OpenWindow(string name)
	{
		GameObject prefab = Resources.Load("Prefab/" + name) as GameObject;
		// PopupItemShop hides the panel when it closes over the pause screen; a new window must
		// still show.
		if(!_panelTop.gameObject.active)
			_panelTop.gameObject.SetActive(true);
		GameObject window = NGUITools.AddChild(_panelTop.gameObject, prefab);
		_windows.RemoveAll(w => w == null);
		_windows.Add(window);
		return window;
	}

	/// <summary>
	/// Destroys a window. counted: the window counted itself in PopupBase.sDepthCount when it
	/// opened, so the count goes down. PopupResult passes false as it leaves the scene, and HideAll
	/// follows.
	/// </summary>
	public void DestoryWindow(GameObject window, bool counted = true)
	{
		if(window == null)
			return;
		_windows.Remove(window);
		if(counted && window.GetComponent<PopupBase>() != null && PopupBase.sDepthCount > 0)
			PopupBase.sDepthCount--;
		Destroy(window);
	}

	/// <summary>
	/// Closes every open window at once, without the closing animation.
	/// </summary>
	public void HideAll()
	{
		// Also called by windows destroyed together with this manager.
		if(this == null)
			return;
		foreach(GameObject window in _windows.ToArray())
		{
			if(window != null)
				Destroy(window);
		}
		_windows.Clear();
		// windows that were added under the panel by other code
		foreach(Transform child in _panelTop.transform)
		{
			if(child.GetComponent<PopupBase>() != null)
				Destroy(child.gameObject);
		}
		PopupBase.sDepthCount = 0;
	}

	/// <summary>
	/// Shows or hides the top bar (gems, cherries, level).
	/// </summary>
	public void ShowAll(bool show)
	{
		_topUI.gameObject.SetActiveRecursively(show);
	}

	#endregion

	#region message

	/// <summary>
	/// Message box. okToYes: a one-button box shows "yes" instead of "ok" (the callers ask a
	/// question).
	/// </summary>
	public PopupMessage OpenPopupMessage(string title, string message, BoxType type, string imageName = "", bool okToYes = false)
	{
		PopupMessage popup = OpenWindow("PopupMessage").GetComponent<PopupMessage>();
		popup._title = title;
		popup._message = message;
		popup._type = type;
		popup._imgName = imageName;
		popup._okToYes = okToYes;
		return popup;
	}

	/// <summary>
	/// Paid and free balances. The box has one layout (three rows and OK), so type, image and
	/// flag, passed as for a message box, change nothing.
	/// </summary>
	public PopupBuyInfo OpenPopupBuyInfo(string title, BoxType type, string imageName, bool flag)
	{
		PopupBuyInfo popup = OpenWindow("PopupBuyInfo").GetComponent<PopupBuyInfo>();
		popup._title = title;
		return popup;
	}

	public void OpenCherryEmpty()
	{
		PopupMessage popup = OpenPopupMessage("INFO", Global.instanse.GetString(EString.eMessageBox_EmptyCherry), BoxType.eImageText_OK, "Cherry");
		popup.receiveObj = gameObject;
		popup.functionYes = "OpenCherryShopWindow";
	}

	public void OpenGemEmpty()
	{
		PopupMessage popup = OpenPopupMessage("INFO", Global.instanse.GetString(EString.eMessageBox_EmptyGem), BoxType.eImageText_OK, "Gem");
		popup.receiveObj = gameObject;
		popup.functionYes = "OpenJewelryShopWindow";
	}

	public void OpenCloverEmpty()
	{
		PopupMessage popup = OpenPopupMessage("INFO", Global.instanse.GetString(EString.eMessageBox_EmptyClover), BoxType.eImageText_OK, "Clover");
		popup.receiveObj = gameObject;
		popup.functionYes = "OpenCloverShopWindow";
	}

	/// <summary>
	/// A guest is asked to log in with LINE; Yes maps the guest account to LINE.
	/// </summary>
	public void OpenLoginLine()
	{
		PopupMessage popup = OpenPopupMessage("INFO", Global.instanse.GetString(EString.eLineLogin), BoxType.eAllText_OK, string.Empty, true);
		popup.receiveObj = gameObject;
		popup.functionYes = "LoginLineYes";
	}

	void LoginLineYes()
	{
		DataManager._instance.RequestMappingToAccount();
	}

	#endregion

	#region shop

	public void OpenOptionWindow()				{ OpenWindow("PopupOption"); }
	public void OpenItemShopWindow()			{ OpenWindow("PopupItemShop"); }
	public void OpenUpgradeShopWindow()			{ OpenWindow("PopupUpgradeShop"); }
	public void OpenCloverShopWindow()			{ OpenWindow("PopupCloverShop"); }
	public void OpenCherryShopWindow()			{ OpenWindow("PopupCherryShop"); }

	/// <summary>
	/// The gem shop (real-money purchase). It closes the clover and cherry shops itself.
	/// </summary>
	public void OpenJewelryShopWindow()			{ OpenWindow("PopupJewelryShop"); }

	#endregion

	#region lobby

	public void OpenGiftWindow()				{ OpenWindow("PopupGift"); }
	public void OpenInviteWindow()				{ OpenWindow("PopupInvite"); }
	public void OpenPopupSummorEvent()			{ OpenWindow("PopupFPAnimalEvent"); }
	public void OpenPopupLastRanking()			{ OpenWindow("PopupLastWeekRanking"); }
	public PopupNotice OpenPopupNotice()		{ return OpenWindow("PopupNotice").GetComponent<PopupNotice>(); }
	public GameObject OpenPopupProfile()		{ return OpenWindow("PopupProfile"); }
	public GameObject OpenPopupMissionComplete()	{ return OpenWindow("PopupDailyComplete"); }

	#endregion

	#region animal

	public void OpenAnimalListWindow()			{ OpenWindow("PopupAnimalList"); }
	public void OpenAnimalListSelectWindow()	{ OpenWindow("PopupAnimalListMini"); }
	public void OpenAnimalDetailWindow()		{ OpenWindow("PopupAnimalDetail"); }
	public void OpenAniSummWindow()				{ OpenWindow("PopupAniSumm"); }
	public void OpenPopupMiniEquip()			{ OpenWindow("PopupEquip"); }
	public void OpenPopupMonsterList()			{ OpenWindow("PopupMonsterList"); }

	/// <summary>
	/// A monster of the book: its index and the picture of its row.
	/// </summary>
	public void OpenMonsterDetailWindow(int index, UITexture texture)
	{
		PopupMonsterDetail popup = OpenWindow("PopupMonsterDetail").GetComponent<PopupMonsterDetail>();
		popup._index = index;
		if(texture != null)
			popup._texture.mainTexture = texture.mainTexture;
	}

	#endregion

	#region game

	public GameObject OpenPopupHelp()			{ return OpenWindow("PopupHelp"); }
	public PopupTip OpenPopupTip()				{ return OpenWindow("PopupTip").GetComponent<PopupTip>(); }
	public GameObject OpenPopupFriendPower()	{ return OpenWindow("PopupFriendPoint"); }
	public void OpenPopupTimePlus()				{ OpenWindow("PopupTimeBonus"); }
	public void OpenPopupRainbowParty()			{ OpenWindow("PopupRainbowParty"); }
	public void OpenPopupImaPainter()			{ OpenWindow("PopupimaPainter"); }
	public void OpenPopupDoubleRainbow()		{ OpenWindow("PopupDoubleRainbow"); }
	public GameObject OpenPopupMagicSeconds()	{ return OpenWindow("PopupMagicSeconds"); }
	public GameObject OpenPopupTimesUp()		{ return OpenWindow("TimesUp"); }
	public void OpenResultWindow()				{ OpenWindow("PopupResult"); }
	public GameObject OpenBestWindow()			{ return OpenWindow("PopupNewBestRecord"); }
	public PopupMonsterNew OpenMonsterNewWindow()	{ return OpenWindow("PopupMonsterNew").GetComponent<PopupMonsterNew>(); }

	/// <summary>
	/// The end of the credits game: a help window with the credits picture.
	/// </summary>
	public GameObject OpenPopupCredit()
	{
		GameObject window = OpenWindow("PopupHelp");
		PopupHelp help = window.GetComponent<PopupHelp>();
		help._imageData = "Texture/helpCredits";
		help._textData = EString.eCreditHelp;
		return window;
	}

	/// <summary>
	/// The prize window at the end of the bonus stage. The round has ended, so closing it goes
	/// back to the menu.
	/// </summary>
	public void OpenSpinWindow()
	{
		PopupItemSpin popup = OpenWindow("PopupItemSpin").GetComponent<PopupItemSpin>();
		popup._textData = EString.eSpinInfo;
		StartCoroutine(CoSpinEnd(popup));
	}

	IEnumerator CoSpinEnd(PopupItemSpin popup)
	{
		while(popup != null)
			yield return null;
		Global.LoadingScene("Menu");
	}

	#endregion

	#region tutorial

	/// <summary>
	/// The tutorial of a round: "Tutorial" (first game or replay), "TutorialFP" (the round after the
	/// tutorial summon) or "TutorialCredit". While its boxes show, LevelManager._tutorial holds the
	/// clock and the monsters.
	/// </summary>
	public void OpenPopupTutorial(string name)
	{
		List<EString> steps = new List<EString>();
		if(name == "Tutorial")
		{
			steps.Add(EString.eToturialGame01);
			steps.Add(EString.eToturialGame02);
			steps.Add(EString.eToturialGame03);
			steps.Add(EString.eToturialGame04);
			steps.Add(EString.eToturialGame05);
			steps.Add(EString.eToturialGame06);
			steps.Add(EString.eToturialGame06_);
			steps.Add(EString.eToturialGame06__);
			// a replay from the options ends with the replay text
			steps.Add(PopupOption.tutorial_play ? EString.eToturialGame07Tu : EString.eToturialGame07);
		}
		else if(name == "TutorialFP")
		{
			steps.Add(EString.eToturialGameFP01);
			steps.Add(EString.eToturialGameFP02);
			steps.Add(EString.eToturialGameFP03);
		}
		else if(name == "TutorialCredit")
		{
			steps.Add(EString.eCreditHelp);
		}
		else
		{
			return;
		}

		LevelManager._tutorial = true;
		_tutorialRun = true;
		StartCoroutine(CoTutorial(steps));
	}

	IEnumerator CoTutorial(List<EString> steps)
	{
		// the boxes start with the play
		while(GameManager.instanse != null && GameManager.instanse.State != GameState.ePlay)
			yield return null;

		foreach(EString step in steps)
		{
			PopupMessage popup = OpenPopupMessage("TUTORIAL", Global.instanse.GetString(step), BoxType.eAllText_OK);
			while(popup != null)
				yield return null;
		}

		LevelManager._tutorial = false;
		_tutorialRun = false;
	}

	/// <summary>
	/// The lobby tutorial that a result screen asked for: the item shop, the block upgrade or the
	/// animal summon. It leads to the window it explains and clears its Global flag at the end.
	/// </summary>
	public void OpenPopupTutorialMenu()
	{
		if(TutorialMenu._tutorial)
			return;
		TutorialMenu._tutorial = true;
		_tutorialRun = true;
		StartCoroutine(CoTutorialMenu());
	}

	IEnumerator CoTutorialMenu()
	{
		if(Global.instanse._tutorialItemShop)
		{
			yield return StartCoroutine(CoTutorialMessage(EString.eToturialMenuItemShop01));
			yield return StartCoroutine(CoTutorialMessage(EString.eToturialMenuItemShop02));
			yield return StartCoroutine(CoTutorialMessage(EString.eToturialMenuItemShop03));
			Global.instanse._tutorialItemShop = false;
		}
		else if(Global.instanse._tutorialBlockUpgrade)
		{
			yield return StartCoroutine(CoTutorialMessage(EString.eToturialMenuBlockUpgrade01));
			yield return StartCoroutine(CoTutorialMessage(EString.eToturialMenuBlockUpgrade02));
			// the upgrade button is in the upgrade shop
			OpenUpgradeShopWindow();
			while(PopupUpgradeShop._instance == null)
				yield return null;
			while(PopupUpgradeShop._instance != null)
				yield return null;
			yield return StartCoroutine(CoTutorialMessage(EString.eToturialMenuBlockUpgrade03));
			Global.instanse._tutorialBlockUpgrade = false;
		}
		else if(Global.instanse._tutorialAnimalBuy)
		{
			// The detail window of the summoned animal sets _endSummons as it closes, and the next
			// round starts with "TutorialFP".
			Global.instanse._tutorialAnimalBuy_Use = true;
			TutorialMenu._endSummons = false;
			yield return StartCoroutine(CoTutorialMessage(EString.eToturialMenuAnimalBuy01));
			yield return StartCoroutine(CoTutorialMessage(EString.eToturialMenuAnimalBuy02));
			// the summon button is in the upgrade shop; the tutorial summon is free
			OpenUpgradeShopWindow();
			while(PopupUpgradeShop._instance == null)
				yield return null;
			while(!TutorialMenu._endSummons && PopupUpgradeShop._instance != null)
				yield return null;
			if(TutorialMenu._endSummons)
				yield return StartCoroutine(CoTutorialMessage(EString.eToturialMenuAnimalBuy03));
			else
				Global.instanse._tutorialAnimalBuy_Use = false;	// closed without a summon
			Global.instanse._tutorialAnimalBuy = false;
		}

		TutorialMenu._tutorial = false;
		_tutorialRun = false;
	}

	IEnumerator CoTutorialMessage(EString text)
	{
		PopupMessage popup = OpenPopupMessage("TUTORIAL", Global.instanse.GetString(text), BoxType.eAllText_OK);
		while(popup != null)
			yield return null;
	}

	#endregion
}
