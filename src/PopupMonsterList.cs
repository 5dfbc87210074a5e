/*
 * Lists every boss entry in a scrollable table and shows portraits only for bosses already
 * defeated. Start waits one frame after PopupBaseStart, adds one item per _bossData entry, then
 * repositions the table. ActionLoad moves the rank view and the result popup out to x 3000, and
 * BtnClose moves them back.
 */
using UnityEngine;
using System.Collections;

public class PopupMonsterList : PopupBase {

	public UITable _grid;
	public UIDraggablePanel _clippedPanel;
	public GameObject _objItem;
	
	public UILabel _title;

	void Awake()
	{
		if(Global.systemLanguage == SystemLanguage.Japanese)
		{
			_title.font = Global.instanse._titleFont_j;
			_title.text = "モンスターリスト";
		}
	}

	IEnumerator Start () 
	{
		PopupBaseStart();

		yield return null;
		

		for(int i=0;i<Global.instanse._bossData.Count;i++)
		{
			MonsterItem item = NGUITools.AddChild(_grid.gameObject,_objItem).GetComponent<MonsterItem>();
			
			if(Global.systemLanguage == SystemLanguage.Japanese)
			{
				item._animalName.font = Global.instanse._shadowFont_j;
			}
			// The number is 1-based and three digits wide: i = 0 gives "001", which names the
			// texture under Texture/Boss/.
			string indexString = string.Format("{0:D3}", i+1);
			item._animalName.text = Global.instanse.GetString( EString.eBossName00+i);

			item._index = i;
			
			// With _bossKillLevel 3, indexes 0 to 2 load portraits and every later item keeps
			// _index -1.
			if(Global._bossKillLevel > i)
			{
				item._textureUp.mainTexture = Resources.Load("Texture/Boss/" + indexString) as Texture;
				item._textureUp.color = Color.white;
				item._textureUp.transform.localScale = Vector3.one * 128;
			}
			else
			{
				item._index = -1;
			}
		}

		// Called once after all children exist, so the table lays them out in one pass.
		_grid.Reposition();
	}
	
	private void ActionLoad()
	{
		if(ViewRank._instance != null)
			ViewRank._instance.transform.localPosition = new Vector3(3000,-38,0);
		
		if(PopupResult.instanse != null)
			PopupResult.instanse.transform.localPosition = new Vector3(3000,0,900);
	}	
	
	void Update () 
	{
	
	}
	
	private void BtnClose()
	{
		PopupBaseDestroy();
		
		if(ViewRank._instance != null)
		{
			ViewRank._instance.transform.localPosition = new Vector3(0,-38,0);
		}
		if(PopupResult.instanse != null)
		{
			PopupResult.instanse.transform.localPosition = new Vector3(0,0,900);
		}
	}
}
