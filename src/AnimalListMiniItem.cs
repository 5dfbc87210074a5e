/*
 * Puts an animal into the slot chosen in PopupUpgradeShop, takes it out, or swaps it for another.
 * A click builds a comma-led post string and queues a server command. On COMMAND_END, the matching
 * callback updates both the animal's _slot and the slot's _index so that each points at the other,
 * then refreshes the shop. Every callback closes the mini list and plays a sound whatever the
 * result.
 */
using UnityEngine;
using System.Collections;

public class AnimalListMiniItem : MonoBehaviour
{
	public UITexture _animalTexture;
	public UISlicedSprite _textBg;
	public UILabel _powerCount;
	public UISprite _bg;
	public UISprite _used;
	public UILabel _animalName;
	[System.NonSerialized]
	public int _index;
	[System.NonSerialized]
	public int _indexAnimal;
	[System.NonSerialized]
	public bool _select;
	private bool selectAnimal;
	private void Start()
	{
		if (Global.systemLanguage == SystemLanguage.Japanese)
		{
			this._animalName.font = Global.instanse._shadowFont_j;
			this._powerCount.font = Global.instanse._shadowFont_j;
		}
	}

	private void Update()
	{
	}

	private void BtnClick()
	{
		// _select blocks repeat clicks once this item has queued a command.
		if (this._select)
		{
			return;
		}
		this._select = true;
		// An _indexAnimal of -1 is the remove entry. The post names the slotted animal's type and
		// slot -1, for example ",7,-1".
		if (this._indexAnimal == -1)
		{
			string post = string.Empty;
			post = post + "," + (int)Global.instanse._animalLevelData[Global.instanse._animalSlotData[PopupUpgradeShop._slotIndex]._index]._type;
			post = post + "," + -1;
			CommandManager.instanse.AddCommend("slotanib.php", post, new CommandDelegate(this.CommandDelegate_Out), true);
		}
		else if (Global.instanse._animalSlotData[PopupUpgradeShop._slotIndex]._index < 0)
		{
			string post = string.Empty;
			post = post + "," + (int)Global.instanse._animalLevelData[this._indexAnimal]._type;
			post = post + "," + PopupUpgradeShop._slotIndex;
			CommandManager.instanse.AddCommend("slotanib.php", post, new CommandDelegate(this.CommandDelegate_In), true);
		}
		else
		{
			string post = string.Empty;
			post = post + "," + (int)Global.instanse._animalLevelData[this._indexAnimal]._type;
			post = post + "," + PopupUpgradeShop._slotIndex;
			post = post + "," + (int)Global.instanse._animalLevelData[Global.instanse._animalSlotData[PopupUpgradeShop._slotIndex]._index]._type;
			CommandManager.instanse.AddCommend("slotswapanib.php", post, new CommandDelegate(this.CommandDelegate_Change), true);
		}
	}

	private IEnumerator CommandDelegate_Out(int in_result, string in_data)
	{
		if (in_result == (int)Result.COMMAND_END)
		{
			// The old animal is found through the slot's _index, so its _slot must be cleared
			// before that index is reset.
			Global.instanse._animalLevelData[Global.instanse._animalSlotData[PopupUpgradeShop._slotIndex]._index]._slot = -1;
			Global.instanse._animalSlotData[PopupUpgradeShop._slotIndex]._index = -1;
			PopupUpgradeShop._instance.RefleshAnimal();
		}
		PopupAnimalListMini._instance.BtnClose();
		Global.AudioPlay(Global.instanse._audioGetCherry);
		yield return null;
	}

	private IEnumerator CommandDelegate_In(int in_result, string in_data)
	{
		if (in_result == (int)Result.COMMAND_END)
		{
			Global.instanse._animalLevelData[this._indexAnimal]._slot = PopupUpgradeShop._slotIndex;
			Global.instanse._animalSlotData[PopupUpgradeShop._slotIndex]._index = this._indexAnimal;
			PopupUpgradeShop._instance.RefleshAnimal();
		}
		PopupAnimalListMini._instance.BtnClose();
		Global.AudioPlay(Global.instanse._audioGetCherry);
		yield return null;
	}

	private IEnumerator CommandDelegate_Change(int in_result, string in_data)
	{
		if (in_result == (int)Result.COMMAND_END)
		{
			// As in CommandDelegate_Out, the outgoing animal must be looked up before the new
			// animal overwrites the slot's _index.
			Global.instanse._animalLevelData[Global.instanse._animalSlotData[PopupUpgradeShop._slotIndex]._index]._slot = -1;
			Global.instanse._animalLevelData[this._indexAnimal]._slot = PopupUpgradeShop._slotIndex;
			Global.instanse._animalSlotData[PopupUpgradeShop._slotIndex]._index = this._indexAnimal;
			PopupUpgradeShop._instance.RefleshAnimal();
		}
		PopupAnimalListMini._instance.BtnClose();
		Global.AudioPlay(Global.instanse._audioGetCherry);
		yield return null;
	}
}
