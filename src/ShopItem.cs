/*
 * Shows one power-up in the item shop and toggles whether it is taken into the next game. Start
 * sets the icons, price text and description for the item's _type, then keeps a choice remembered
 * in PopupItemShop._select if the item is still free or affordable. BtnSelect flips bSelect after
 * an affordability check. SetState then sets the matching Global item flag, moves the price
 * between the balance and a spent total, and swaps sprites. Reflesh ends both paths by showing
 * either the price or the remaining free uses.
 */
using UnityEngine;

public class ShopItem : MonoBehaviour {

	/// <summary>
	/// Index into the shared per-item arrays (Global._freeItem, the use-temp arrays,
	/// PopupItemShop._select) and offset for the description string; not serialized, so it must be
	/// assigned before Start.
	/// </summary>
	[System.NonSerialized]
	public int	_itemIdx;
	public UISprite _imgEvent;
	public UISprite _imgIcon;
	public UISprite _imgPrice;
	public UILabel _price;
	public UISysFontLabel _description;	
	[System.NonSerialized]
	public ItemType _type;
	public UISlicedSprite _imgBg;
	public UISprite _btnBg;
	public GameObject _button;
	
	/// <summary>
	/// SetState reads this to choose between charging and refunding, so it must be set first.
	/// </summary>
	[System.NonSerialized]
	public bool bSelect;
	public UILabel _freeCount;
	public UISprite _freeImg;
	/// <summary>
	/// Cached by Start for the item's type and reused by BtnSelect and SetState; stays 0 for a type
	/// Start does not handle.
	/// </summary>
	private int price;
	
	/// <summary>
	/// While selected, the free count shown is one less because this selection uses one, so 3 free
	/// uses show 2. It also records the selection in _freeItemUseTemp or _ItemUseTemp, depending on
	/// whether the item would be used for free.
	/// </summary>
	private void Reflesh() {
		if(Global._freeItem[_itemIdx]>0) {
			_imgPrice.gameObject.SetActiveRecursively(false);
			_price.gameObject.SetActiveRecursively(false);
			_freeImg.gameObject.SetActiveRecursively(true);
			_freeCount.gameObject.SetActiveRecursively(true);
			if(Global.systemLanguage == SystemLanguage.Japanese) {
				_freeImg.spriteName = "free_j";
				_freeImg.MakePixelPerfect();
			}
			if(bSelect)
				_freeCount.text = (Global._freeItem[_itemIdx]-1).ToString();
			else
				_freeCount.text = Global._freeItem[_itemIdx].ToString();
            if(bSelect) {
                Global._freeItemUseTemp[_itemIdx] = true;
            } else {
                Global._freeItemUseTemp[_itemIdx] = false;
            }
				
		} else {
			_imgPrice.gameObject.SetActiveRecursively(true);
			_price.gameObject.SetActiveRecursively(true);
			_freeImg.gameObject.SetActiveRecursively(false);
			_freeCount.gameObject.SetActiveRecursively(false);
            if(bSelect) {
                Global._ItemUseTemp[_itemIdx] = true;
            } else {
                Global._ItemUseTemp[_itemIdx] = false;
            }
		}
	}	
	
	void Start () {
		
		string str = string.Empty;
		if(_type == ItemType.eChargeFP) {
			_btnBg.spriteName = "btnChkNor";
			_imgBg.spriteName = "pt2";
			_imgIcon.spriteName = "feverFP";
			_imgPrice.spriteName ="fp";
			
			
			price = Global.powerUpCost_FP;
			str = price.ToString();
			// With no price event the event badge is destroyed; with one, NGUI color tags grey out
			// the old price before the new one, so old 20 and new 15 give "[CCCCCC]20[FFFFFF] ->
			// 15".
			if(Global.powerUpCost_FP_event ==false)
			{
				Destroy(_imgEvent.gameObject);
			}
			else
			{
				str = "[CCCCCC]"+Global.powerUpCost_FP_old.ToString()+"[FFFFFF] -> "+price.ToString();
			}
			
		} else if(_type == ItemType.eRainbow) {
			_btnBg.spriteName = "btnChkNor";
			_imgBg.spriteName = "pt2";
			_imgIcon.spriteName = "rainbowBlockIcon";
			_imgPrice.spriteName ="cherrySmall";

			price = Global.powerUpCost_Rainbow;
			str = price.ToString();
			
			if(Global.powerUpCost_Rainbow_event ==false)
			{
				Destroy(_imgEvent.gameObject);
			}
			else
			{
				str = "[CCCCCC]"+Global.powerUpCost_Rainbow_old.ToString()+"[FFFFFF] -> "+price.ToString();
			}
			
		} else if(_type == ItemType.eTime) {
			_btnBg.spriteName = "btnChkNor";
			_imgBg.spriteName = "pt2";
			_imgIcon.spriteName = "clock";
			_imgPrice.spriteName ="cherrySmall";

			price = Global.powerUpCost_Time;
			str = price.ToString();

			if(Global.powerUpCost_Time_event ==false)
			{
				Destroy(_imgEvent.gameObject);
			}
			else
			{
				str = "[CCCCCC]"+Global.powerUpCost_Time_old.ToString()+"[FFFFFF] -> "+price.ToString();
			}



		} else if(_type == ItemType.eSkipBlock) {
			_btnBg.spriteName = "btnChkNor";
			_imgBg.spriteName = "pt2";
			_imgIcon.spriteName = "fever";
			_imgPrice.spriteName ="cherrySmall";
			
			price = Global.powerUpCost_SkipBlock;
			str = price.ToString();

			if(Global.powerUpCost_SkipBlock_event ==false)
			{
				Destroy(_imgEvent.gameObject);
			}
			else
			{
				str = "[CCCCCC]"+Global.powerUpCost_SkipBlock_old.ToString()+"[FFFFFF] -> "+price.ToString();
			}

		} else if(_type == ItemType.eSuperBomb) {
			_btnBg.spriteName = "btnChkNor";
			_imgBg.spriteName = "pt2";
			_imgIcon.spriteName = "superBomb";
			_imgPrice.spriteName ="cherrySmall";

			price = Global.powerUpCost_SuperBomb;
			str = price.ToString();
			if(Global.powerUpCost_SuperBomb_event ==false)
			{
				Destroy(_imgEvent.gameObject);
			}
			else
			{
				str = "[CCCCCC]"+Global.powerUpCost_SuperBomb_old.ToString()+"[FFFFFF] -> "+price.ToString();
			}


		}
		
		_price.text = str;
		// Relies on each item's description string following eItem1_Cost_Description in _itemIdx
		// order.
		_description.Text = Global.instanse.GetString(EString.eItem1_Cost_Description+_itemIdx);

		_btnBg.MakePixelPerfect();
		_imgIcon.MakePixelPerfect();
		_imgPrice.MakePixelPerfect();
		
		// A remembered selection is kept only if the item is free or the balance covers the price
		// (Global._FPoint for FP, Global._allCherryCount otherwise); if not, the remembered flag
		// is cleared.
		if(PopupItemShop._select[_itemIdx])
		{
			if(_type == ItemType.eChargeFP) {
				
				if(Global._freeItem[_itemIdx]>0)  {	
					bSelect = true;
				} else if(price <= Global._FPoint) {	
					bSelect = true;
				} else {
					PopupItemShop._select[_itemIdx] = false;
				}
				
			}	else {
				
				if(Global._freeItem[_itemIdx]>0) {	
					bSelect = true;
				} else if(price <= Global._allCherryCount) {	
					bSelect = true;
				} else {
					PopupItemShop._select[_itemIdx] = false;
				}
			}

			if(bSelect)
				SetState();
		}
		else
		{
			bSelect = false;  
			Reflesh();
		}
	}
	
	void SetState() {
		if(_type == ItemType.eChargeFP) {
			Global._itemFriendPower = bSelect;
			if(bSelect) {
				// Scanning starts at a random index and wraps once around the list, skipping the
				// player's own entry. A blockRabbit1 entry is taken only on a one-in-ten roll
				// (Random.Range(0,10) gives 0 to 9), any other entry at once. An empty list skips
				// the loop.
				int idx = Random.Range(0,DataManager._instance._gameScoreListAll.Count);				
				int cnt=0;
				while(cnt<DataManager._instance._gameScoreListAll.Count) {
					if(DataManager._instance._gameScoreListAll[idx]._user._memberNo != DataManager._instance._myProfile._memberNo)
					{
						if(DataManager._instance._gameScoreListAll[idx]._bestAnimal == BlockType.blockRabbit1) {
							if(Random.Range(0,10) == 2) {
								PopupItemShop._selectFriend = DataManager._instance._gameScoreListAll[idx];
								break;
							}
						} else {
							PopupItemShop._selectFriend = DataManager._instance._gameScoreListAll[idx];
							break;
						}
					}
					cnt++;
					idx++;
					if(idx>=DataManager._instance._gameScoreListAll.Count)
						idx=0;
				}
				// With no friend picked and none set before, a placeholder score with a fixed name
				// and no animal is used.
				if(PopupItemShop._selectFriend == null) {
					PopupItemShop._selectFriend = new GameScore();
					UserProfile user = new UserProfile();
					user._displayName = "poko";
					PopupItemShop._selectFriend._user = user;
					PopupItemShop._selectFriend._bestAnimal = BlockType.eNone;
				}
			} else {
				PopupItemShop._selectFriend = null;
			}
            
		} else if(_type == ItemType.eRainbow) {
			Global._itemAddRainbow = bSelect;
		} else if(_type == ItemType.eTime) {
			Global._itemGameTime = bSelect;
		} else if(_type == ItemType.eSkipBlock) {
			Global._itemRemoveColor = bSelect;
		} else if(_type == ItemType.eSuperBomb) {
			Global._itemSuperBomb = bSelect;
		}
		
		
		// Selecting moves the price from the balance to _itemFPoint or _itemCoin and deselecting
		// moves it back, so two toggles leave both unchanged; free items move nothing.
		if(_type == ItemType.eChargeFP) {
			if(bSelect) {
				if(Global._freeItem[_itemIdx]>0)
					;//무료
				else {
					Global._FPoint -= price;
					Global._itemFPoint += price;
				}
				_imgBg.spriteName = "blockBg";
			} else {
				if(Global._freeItem[_itemIdx]>0)
					;//무료
				else {
					Global._FPoint += price;
					Global._itemFPoint -= price;
				}
				_imgBg.spriteName = "pt2";
			}
		} else {
			if(bSelect) {
				if(Global._freeItem[_itemIdx]>0)
					;//무료
				else {
					Global._allCherryCount -= price;
					Global._itemCoin += price;
				}
				_imgBg.spriteName = "blockBg";
			} else {
				if(Global._freeItem[_itemIdx]>0)
					;//무료
				else {
					Global._allCherryCount += price;
					Global._itemCoin -= price;
				}
				_imgBg.spriteName = "pt2";
			}
		}
		if(bSelect) {
			_btnBg.spriteName = "btnChkSel";
		} else {
			_btnBg.spriteName = "btnChkNor";
		} 
        Reflesh();
	}
	
	/// <summary>
	/// Deselecting is always allowed; selecting a paid item it cannot afford opens a message and
	/// returns without toggling.
	/// </summary>
	void BtnSelect() {
        if(!bSelect) {
			if(Global._freeItem[_itemIdx]>0)
				;
			else {
				if(_type == ItemType.eChargeFP) {
					if(price>Global._FPoint) {
						TopUIManager.instance.OpenPopupMessage("INFO",Global.instanse.GetString(EString.eMessageBox_EmptyFP),BoxType.eImageText_OK,"FPoint",false);
						return;
					}
					
				} else {
					if(price>Global._allCherryCount) {
						TopUIManager.instance.OpenCherryEmpty();
						return;
					}
				}
			}
			
        }
        bSelect = !bSelect;
		if(bSelect && _type == ItemType.eChargeFP)
		{
			// The key is written before the popup opens, so the FP help shows only once.
			if(!PlayerPrefs.HasKey("HelpFp"))
			{
				PlayerPrefs.SetInt("HelpFp",1);

				PopupHelp hp = TopUIManager.instance.OpenPopupHelp().GetComponent<PopupHelp>();
				hp._textData = EString.eHelp_FP;
				hp._imageData = "Texture/helpFP";
			}
		}
        PopupItemShop._select[_itemIdx] = bSelect;
        SetState();
	}
	void OnDestroy() {
	} 
}
