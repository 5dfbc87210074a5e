/*
 * Lists the friends who can be sent a request. ActionLoad keeps friends whose saved Request_
 * timestamp is absent or expired, and Update creates rows lazily as the grid scrolls, staying five
 * rows ahead of the scroll offset. Rows leave through RemoveItem, which refills from the pending
 * list and switches to the empty state when the grid has no children. ViewRank is moved off screen
 * while the popup is open and restored in BtnClose.
 */
using UnityEngine;
using System.Collections.Generic;

public class PopupRequest : PopupBase
{
	public static PopupRequest	instance	=	null;

	public UISysFontLabel _description;

	public Transform	_gridTransform;
	public GameObject	_item;
	public UIGrid		_grid;

    /// <summary>
    /// Count of rows Update has already aimed for; it starts at 0 and is compared with the target
    /// derived from scrolling.
    /// </summary>
    private int _showItemCount;

	private UIDraggablePanel	dragPanel;

	private List<UserProfile>	_friendList	=	new List<UserProfile>();

	public UILabel _title;
	public GameObject		_yellowBg;
	public GameObject		_noBg;
	int nameCount;

	// ある項目が消えたときに、次を出すのを保留して、アニメーションが終わるまで待つ
	public HashSet<GameObject> _itemHideSet	=	new HashSet<GameObject>();


	void Awake()
	{
		instance = this;

		_yellowBg.SetActiveRecursively(false);
	}
	// Use this for initialization
	void Start ()
	{
		if(Global.systemLanguage == SystemLanguage.Japanese)
		{
			_title.font					=	Global.instanse._titleFont_j;
			_title.text					=	"おねだり";
			_title.MakePixelPerfect();

		}

		_description.gameObject.SetActiveRecursively(false);
		PopupBaseStart(false);
		dragPanel = _grid.transform.parent.GetComponent<UIDraggablePanel>();
	}

	void ActionLoad()
	{
		foreach(UserProfile profile in DataManager._instance._friendsProfileList)
		{
			// A stored value of 0, the default, means no cooldown; an expired cooldown has its key
			// deleted before the friend is listed.
			int nextRequestTime	=	SaveManager.GetInt("Request_" + profile._memberNo , 0);
			if(nextRequestTime == 0)
			{
				_friendList.Add(profile);
			}
			else
			{
				int remainTime	= Global.LeftTime(nextRequestTime);
				if(remainTime	> 0)
				{
					continue;
				}
				else
				{
					SaveManager.DeleteKey("Request_" + profile._memberNo);
					_friendList.Add(profile);
				}
			
			}
		
		}

		if(_friendList.Count > 0)
		{
			// No rows are created here; Update adds them on later frames, since _showItemCount
			// starts at 0.
			_yellowBg.SetActiveRecursively(true);
			_noBg.SetActive(false);
			_grid.Reposition();
		}
		else
		{
			SetStateEmpty();
		}

		if(ViewRank._instance != null)
		{
			// Moved far to the right while this popup is open; BtnClose puts it back at x = 0.
			ViewRank._instance.transform.localPosition	=	new Vector3(3000f , -38f , 0f);
		}
	}

	void SetStateEmpty()
	{
		_yellowBg.SetActiveRecursively(false);
		_noBg.SetActiveRecursively(true);
		_description.Text = Global.instanse.GetString(EString.eRequestNobody);

	}

	public void RemoveItem(GameObject in_item)
	{
		// Hidden rows are switched on around the removal and Reposition, then switched off again.
		foreach(GameObject obj in _itemHideSet)
		{
			obj.active	=	true;
		}
		DestroyImmediate(in_item);
		_grid.Reposition();

		foreach(GameObject obj in _itemHideSet)
		{
			obj.active	=	false;
		}

		if(_friendList.Count > 0)
		{
			AddItem();
		}
		else
		{
			// With nothing left to add, a small scroll nudges the panel after the row is gone.
			dragPanel.Scroll(-0.005f);
			
		}

		if(_grid.transform.GetChildCount() <= 0)
		{
			SetStateEmpty();
		}
	}

	void AddItem()
	{
		RequestItem item			=	NGUITools.AddChild(_grid.gameObject , _item).GetComponent<RequestItem>();
		item._nickName.Text			=	_friendList[0]._displayName;
		item._url					=	_friendList[0]._photoURL;
		item._fsno					=	_friendList[0]._memberNo;
		item._mid					=	_friendList[0]._mid;

		// Rows are placed 120 units apart by child index; for example, the third child sits at y =
		// -240. The same 120 is used in Update's row estimate.
		item.transform.localPosition	=	Vector3.down * 120 * (_grid.transform.GetChildCount()-1);
		_friendList.RemoveAt(0);
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(_friendList.Count > 0)
		{
			// The target is the rows scrolled past plus five. For example, a grid y of 250 gives
			// ceil(250 / 120) = 3, plus 5, so 8 rows.
			int currentCnt = Mathf.CeilToInt(_gridTransform.localPosition.y / (float)120) + 5;	
			if(currentCnt > _showItemCount)
			{
				for(int i = 0 ; i < (currentCnt - _showItemCount) ; i++)
				{
					//新しいアイテムをインスタンス化する
					if(_friendList.Count > 0)
					{
						AddItem();
					}
				}
				_showItemCount = currentCnt;
				
			}
		}

		//非表示セットの中で、表示位置になったものを取り出して表示してやる
		List<GameObject> removeList	=	new List<GameObject>();
		foreach(GameObject go in _itemHideSet)
		{
			// A hidden row is shown again once its world y is within plus or minus 1.9. Removal
			// goes through a second list because the set cannot change while it is being iterated.
			if(go.transform.position.y <= 1.9f)
			{
				if(go.transform.position.y >= -1.9f)
				{
					removeList.Add(go);
				}
			}
		}

		foreach(GameObject go in removeList)
		{
			_itemHideSet.Remove(go);
			go.SetActiveRecursively(true);
		}

	}


	
	#region //닫기 버튼 클릭시,,,
	void BtnClose ()
	{
		if(ViewRank._instance != null)
		{
			ViewRank._instance.transform.localPosition	=	new Vector3(0f , -38f , 0f);
		}

		PopupBaseDestroy(false);
	}
	#endregion
}
