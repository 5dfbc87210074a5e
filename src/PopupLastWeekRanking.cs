using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Last week's ranking, shown once in the lobby: one LastRankItem row a friend of
/// DataManager._gameLastScore. The lobby waits for _end.
/// </summary>
public class PopupLastWeekRanking : PopupBase {

	public static PopupLastWeekRanking instance = null;

	// closed; the lobby goes on
	public static bool _end = false;

	// rows already hidden after scrolling off the view (each row hides once)
	[System.NonSerialized]
	public HashSet<GameObject> _itemHideSet = new HashSet<GameObject>();

	public UILabel _title;
	public UIGrid _grid;

	void Awake()
	{
		instance = this;
		_end = false;
		base.Awake();
	}

	void OnDestroy()
	{
		instance = null;
		_end = true;
	}

	void Start()
	{
		if(Global.systemLanguage == SystemLanguage.Japanese)
		{
			_title.font = Global.instanse._titleFont_j;
		}
		PopupBaseStart();

		GameObject prefab = Resources.Load("Prefab/LastRankItem") as GameObject;
		int index = 0;
		foreach(GameScore score in DataManager._instance._gameLastScore)
		{
			MakeItem(prefab, score, index);
			index++;
		}
	}

	// a row as the weekly ranking makes it (ViewRank.MakeItem)
	void MakeItem(GameObject prefab, GameScore score, int index)
	{
		LastRankItem item = NGUITools.AddChild(_grid.gameObject, prefab).GetComponent<LastRankItem>();
		item.transform.localPosition = Vector3.down * 130 * index;
		item.myRank = score._user._memberNo == DataManager._instance._myProfile._memberNo;
		item.bestAnimal = score._bestAnimal;
		item._userName = score._user._displayName;
		item._userMessage = score._comment;
		item._url = score._user._photoURL;

		// the top three keep the medal; rank 1 uses the prefab's sprite
		if(score._grade == 2)
			item.textureMedal.spriteName = "2nd";
		else if(score._grade == 3)
			item.textureMedal.spriteName = "3rd";
		else if(score._grade != 1)
			Destroy(item.textureMedal.gameObject);
		item.textGrade.text = score._grade.ToString();

		if(score._score > 0)
			item.textScore.text = score._score.ToString("#,#");
		else
			item.textScore.text = "NO SCORE";
	}

	void ActionLoad()
	{
	}

	void BtnClose()
	{
		PopupBaseDestroy();
	}
}
