using UnityEngine;

/// <summary>
/// The round's HUD part: scene Game's UIManager (LevelManager keeps its field values), and the
/// prefabs the HUD, the round's end and the in-game items use, as the inspector held them.
/// </summary>
public static class Hud
{
	public static void Register()
	{
		// scene Game's UIManager: the HUD labels on its panel and the pause button
		Engine.RegisterPrefab("Prefab/UIManager", go => {
			UIManager ui = go.GetComponent<UIManager>();
			ui._uiPanel = Build.Child<UIPanel>(go, "UIPanel");
			GameObject panel = ui._uiPanel.gameObject;
			ui._score = Build.Child<UILabel>(panel, "Score");
			ui._time = Build.Child<UILabel>(panel, "Time");
			ui._combo = Build.Child<UILabel>(panel, "Combo");
			ui._fever = Build.Child<UILabel>(panel, "Fever");
			ui._cherry = Build.Child<UILabel>(panel, "Cherry");
			ui._cherry.transform.localPosition = new Vector3(-200f, 560f, 0f);
			ui._hurryUp = Build.Child<UILabel>(panel, "HurryUp");
			ui._btnPause = Button(panel, "BtnPause", "OnPause");
			ui._btnPause.target = go;
		});

		// floating texts: UIManager's scores, damage and lucky, and the result window's boss bonus
		Engine.RegisterPrefab("Prefab/ScoreText", go => {
			go.AddComponent<UILabel>();
			TweenPosition move = go.AddComponent<TweenPosition>();
			move.method = UITweener.Method.EaseOut;
			TweenColor fade = go.AddComponent<TweenColor>();
			fade.to = new Color(1f, 1f, 1f, 0f);
			fade.delay = 0.5f;
			fade.duration = 0.5f;
		});

		// TopUIManager.OpenPopupTimesUp
		Engine.RegisterPrefab("Prefab/TimesUp", go => {
			go.GetComponent<TimesUp>()._text = go.AddComponent<UILabel>();
			go.AddComponent<TweenScale>();
		});

		// UIManager.OnPause; buttons send to the window itself
		Engine.RegisterPrefab("Prefab/PopupPause", go => {
			PopupPause pause = go.GetComponent<PopupPause>();
			pause._title = Build.Child<UILabel>(go, "_title");
			pause._title.text = "PAUSE";
			pause._btnBackground = Build.Children<UISprite>(go, "btnBackground", 3);
			Button(go, "BtnContinue", "OnContinue");
			pause.btnRetry = Button(go, "btnRetry", string.Empty);	// its handler is picked in Start
			Button(go, "BtnExit", "OnExit");
		});

		// BlockManager._objItemCherry / _objItemItem, AnimalManager._effectPoison: the move and the
		// sprite sit on the item itself
		Engine.RegisterPrefab("Prefab/ItemCherry", go => {
			go.GetComponent<ItemCherry>()._sprite = go.AddComponent<UISprite>();
			go.AddComponent<TweenPosition>();
		});
		Engine.RegisterPrefab("Prefab/ItemItem", go => {
			go.AddComponent<UISprite>().spriteName = "itemTime";
		});
		Engine.RegisterPrefab("Scene/EffectPoison", go => go.AddComponent<ItemPoison>());

		// PopupRequest._item: one row of the request list
		Engine.RegisterPrefab("Prefab/RequestItem", go => {
			Button(go, "BtnRequest", "BtnRequest");
		});
	}

	static UIButtonPoko Button(GameObject parent, string name, string function)
	{
		UIButtonPoko button = Build.Child<UIButtonPoko>(parent, name);
		button.target = parent;
		button.functionName = function;
		return button;
	}
}
