using UnityEngine;

/// <summary>
/// The daily mission is complete: Yes plays the bonus stage, close keeps the player in the lobby.
/// The lobby waits for one of the two answers.
/// </summary>
public class PopupDailyComplete : PopupBase {

	public UISysFontLabel _text;

	bool _answered = false;

	void Start()
	{
		_audioEvent = true;
		_text.Text = Global.instanse.GetString(EString.eMissionComplete);
		PopupBaseStart();
	}

	void ActionLoad()
	{
	}

	void BtnYes()
	{
		_answered = true;
		PopupBaseDestroy();
		ViewRank._instance.PopupBonusStage();
	}

	void BtnClose()
	{
		_answered = true;
		PopupBaseDestroy();
		ViewRank._instance.PopupBonusStageCancle();
	}

	void OnDestroy()
	{
		// closed without an answer (HideAll): the lobby goes on without the bonus stage
		if(!_answered && ViewRank._instance != null)
			ViewRank._instance.PopupBonusStageCancle();
	}
}
