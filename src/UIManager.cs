using UnityEngine;

/// <summary>
/// The round's HUD: score, time, combo, fever and cherries, read from Global every frame; the
/// "hurry up" sign in the last seconds; the pause button; and texts that float up and fade on
/// _uiPanel (scores, damage, lucky).
/// </summary>
public class UIManager : MonoBehaviour {
	public static UIManager instanse = null;

	public UIPanel _uiPanel;		// parent of the HUD and of the floating texts

	public UILabel _score;
	public UILabel _time;
	public UILabel _combo;
	public UILabel _cherry;			// also where collected cherries fly to
	public UILabel _fever;
	public UILabel _hurryUp;
	public UIButtonPoko _btnPause;	// sends OnPause here

	public float _hurryUpTime = 5.0f;	// seconds left when the sign shows (GameManager's alarm too)
	public float _textTime = 1.0f;		// seconds a floating text lives

	PopupPause _popupPause;

	void Awake()
	{
		instanse = this;
	}

	void OnDestroy()
	{
		if(instanse == this)
			instanse = null;
	}

	void Update()
	{
		_score.text = string.Format("{0:N0}", Global._score);
		_time.text = Mathf.CeilToInt(Global._leftGameTime).ToString();
		_cherry.text = Global._cherryCount.ToString();

		int combo = Global._comboCount;
		_combo.text = combo > 1 ? combo + " COMBO" : string.Empty;
		_fever.text = Global._fever ? "FEVER!" : string.Empty;

		// Only while the clock runs: never in the credits game, the tutorial or at the end.
		bool hurry = GameManager.instanse != null && GameManager.instanse.State == GameState.ePlay
			&& !LevelManager._tutorial && !Global.craditGame && Global._leftGameTime <= _hurryUpTime;
		_hurryUp.text = hurry ? "HURRY UP!" : string.Empty;
	}

	/// <summary>
	/// Adds the score to the round's and floats it up; type is the text size (ice 50, boss 70).
	/// </summary>
	public void AddScore(int score, Vector3 position, int type)
	{
		Global._score += score;
		ShowText(string.Format("{0:N0}", score), position, type, Color.white);
	}

	public void ShowDamage(int damage, Vector3 position)
	{
		ShowText(damage.ToString(), position, 40, new Color(1f, 0.3f, 0.2f));
	}

	public void ShowLucky(Vector3 position)
	{
		ShowText("LUCKY!", position, 70, new Color(1f, 0.9f, 0.2f));
	}

	/// <summary>
	/// A text at a world position that floats up 60 and fades over _textTime, then goes.
	/// </summary>
	public void ShowText(string text, Vector3 position, float size, Color color)
	{
		GameObject prefab = Resources.Load("Prefab/ScoreText") as GameObject;
		GameObject textObj = NGUITools.AddChild(_uiPanel.gameObject, prefab);
		textObj.transform.position = position;
		textObj.transform.localScale = Vector3.one * size;

		UILabel label = textObj.GetComponent<UILabel>();
		label.text = text;
		label.color = color;

		TweenPosition twPos = textObj.GetComponent<TweenPosition>();
		twPos.delay = 0f;
		twPos.duration = _textTime;
		twPos.from = textObj.transform.localPosition;
		twPos.to = twPos.from + Vector3.up * 60f;
		twPos.Reset();
		twPos.Play(true);

		TweenColor twColor = textObj.GetComponent<TweenColor>();
		twColor.delay = _textTime * 0.5f;
		twColor.duration = _textTime * 0.5f;
		twColor.from = color;
		twColor.to = new Color(color.r, color.g, color.b, 0f);
		twColor.Reset();
		twColor.Play(true);

		Destroy(textObj, _textTime);
	}

	/// <summary>
	/// The round's end takes the sign down at once.
	/// </summary>
	public void HideHurryUp()
	{
		_hurryUp.text = string.Empty;
	}

	/// <summary>
	/// The result window covers the round: the HUD panel goes.
	/// </summary>
	public void HideByResultPopup()
	{
		_uiPanel.gameObject.SetActive(false);
	}

	/// <summary>
	/// The pause button, and GameManager when the app comes back: opens the pause window on top,
	/// only while the round is being played and only once.
	/// </summary>
	public void OnPause()
	{
		if(_popupPause != null)
			return;
		if(GameManager.instanse == null || GameManager.instanse.State != GameState.ePlay)
			return;

		GameObject prefab = Resources.Load("Prefab/PopupPause") as GameObject;
		_popupPause = NGUITools.AddChild(TopUIManager.instance._panelTop.gameObject, prefab).GetComponent<PopupPause>();
	}
}
