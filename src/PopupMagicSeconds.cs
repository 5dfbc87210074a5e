/*
 * Shows a result popup with the run's score and best score, plus an offer to buy a bonus item with
 * gems. Start loads two textures, fills the labels by language and sets the static _state to 0. A
 * buy either opens the gem-empty screen or queues a useitem.php command, whose callback deducts
 * gems and closes the popup. OnDestroy hides the top UI, sets _state to 1 and unloads the loaded
 * textures.
 */
using UnityEngine;
using System.Collections;

public class PopupMagicSeconds : PopupBase
{
	/// <summary>
	/// Static state shared across classes: Start sets 0, a completed purchase sets 2, and OnDestroy
	/// sets 1.
	/// </summary>
	public static int _state = 0;

	public UILabel _totalScore;
	public UILabel _bestScore;
	public UILabel _price;
	public UISprite _event;
	
	public UISysFontLabel _description;
	
	/// <summary>
	/// Set by the opener before Start runs, because Start formats it with thousands separators into
	/// _totalScore.
	/// </summary>
	[System.NonSerialized]
	public int score;
	
	public UILabel _totalScoreText;
	public UILabel _bestScoreText;
	
	public UISprite _btnBackground;
	public UISlicedSprite _btnBg;

	public UITexture[] _texture;
	private Texture _texture1;
	private Texture _texture2;

	void Start()
	{
		_texture1 = Resources.Load("Texture/Public/light") as Texture;
		_texture2 = Resources.Load("Texture/MagicSeconds/timeRabbit") as Texture;
		
		_texture[0].mainTexture = _texture1;
		_texture[1].mainTexture = _texture2;

		if(Global.systemLanguage == SystemLanguage.Japanese)
		{
			_totalScoreText.font = Global.instanse._shadowFont_j;
			_bestScoreText.font = Global.instanse._shadowFont_j;
			
			_totalScoreText.text = "今回のスコア";
			_bestScoreText.text = "ベストスコア";
			_btnBackground.spriteName = "close_j";
			_btnBackground.MakePixelPerfect();
		}
		else
		{
			_totalScoreText.text = "TOTAL SCORE";
			_bestScoreText.text = "BEST SCORE";
		}


		transform.localPosition = new Vector3(0,0,600);
		PopupBaseStart(true);

		_state = 0;
		
		_price.text = Global._bonusItemCost.ToString();
		
		_totalScore.text = string.Format ("{0:N0}", score);
		_bestScore.text = string.Format ("{0:N0}", Global._bestScore);
		
		_description.Text =  Global.instanse.GetString(EString.eRandomItem_MagicSeconds);

		// A cost of 7 or more removes the _event sprite's whole GameObject.
		if(Global._bonusItemCost >= 7)
			Destroy(_event.gameObject);

	}

	private void BtnClose()
	{
		PopupBaseDestroy();
	}

	
	private void BtnBuy()
	{
		if(Global._gemCount >= Global._bonusItemCost)
		{
			string data = string.Empty;
			// Starting from an empty string, a cost of 5 gives ",5,J0" on iPhone and ",5,J1" on
			// any other platform.
			data = data + "," + Global._bonusItemCost;

			if(Application.platform == RuntimePlatform.IPhonePlayer)
				data = data + ",J0";
			else
				data = data + ",J1";

			CommandManager.instanse.AddCommend ("useitem.php",data,CommandDelegate_UseItem,true);
		}
		else
		{
			TopUIManager.instance.OpenGemEmpty();
		}
	}
	
	private IEnumerator CommandDelegate_UseItem(int in_result, string in_data)
	{
		// Gems are deducted locally only after the command ends with COMMAND_END; any other result
		// leaves the count unchanged and the popup open.
		if(in_result == (int)Result.COMMAND_END)
		{
			_state = 2;
			Global._gemCount -= Global._bonusItemCost;
			PopupBaseDestroy();
		}

		yield return null;
	}

	void OnDestroy()
	{
		TopUIManager.instance.HideAll();
		_state = 1;
		if(_texture1 != null)
			Resources.UnloadAsset(_texture1);
		if(_texture2 != null)
			Resources.UnloadAsset(_texture2);
	}

}
