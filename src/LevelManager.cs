using UnityEngine;

/// <summary>
/// Settings of the Game scene: the in-game tutorial flag, how fast rainbow blocks change colour
/// and the time the end-of-round item ("Magic Seconds") gives back.
/// </summary>
public class LevelManager : MonoBehaviour {
	public static LevelManager instanse = null;

	// true while the in-game tutorial runs (TopUIManager.OpenPopupTutorial sets and clears it);
	// the clock, the bosses' attacks and the item offers wait for it.
	public static bool _tutorial = false;

	// Rainbow frames a second: 2 frames a colour, so each colour shows 0.5 s and the 10-frame cycle
	// takes 2.5 s.
	public float _rainbowChangeSpeed = 4.0f;

	// Seconds of play the Magic Seconds item gives when the time is up. It costs more gems than
	// the 5-second time bonus and starts above the 5-second hurry-up.
	public float _gameEndTime_ItemSecond = 10.0f;

	void Awake()
	{
		instanse = this;
	}

	void OnDestroy()
	{
		// A tutorial never outlives its round (leaving it through the pause menu included).
		_tutorial = false;
		if(instanse == this)
			instanse = null;
	}
}
