using UnityEngine;
using System.Collections;

/// <summary>
/// "Time's up" sign at the end of a round, or "Bonus time" before the sweep of the bombs and
/// rainbows left on the board. It grows in, stays, and removes itself; popupEnd tells GameManager
/// it has finished.
/// </summary>
public class TimesUp : MonoBehaviour {
	// false while a sign is up; true once it has finished
	public static bool popupEnd = false;

	// set by GameManager right after opening it: show the bonus-time sign
	public bool showBonusTime = false;

	public UILabel _text;
	public float _showTime = 2.0f;		// seconds on screen

	void Awake()
	{
		popupEnd = false;
	}

	IEnumerator Start()
	{
		if(Global.systemLanguage == SystemLanguage.Japanese)
			_text.text = showBonusTime ? "ボーナスタイム！" : "タイムアップ！";
		else
			_text.text = showBonusTime ? "BONUS TIME!" : "TIME'S UP!";

		TweenScale tween = GetComponent<TweenScale>();
		tween.from = Vector3.one * 0.1f;
		tween.to = Vector3.one;
		tween.duration = 0.3f;
		tween.Reset();
		tween.Play(true);

		yield return new WaitForSeconds(_showTime);

		popupEnd = true;
		Destroy(gameObject);
	}

	void OnDestroy()
	{
		// Closed early (a scene change or HideAll) counts as finished, so the round's end goes on.
		popupEnd = true;
	}
}
