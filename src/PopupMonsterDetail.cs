/*
 * Shows one monster's detail card. Start loads a background texture, applies Japanese fonts and
 * title, takes the name from the string table and the description from the boss data at _index,
 * then opens the popup with PopupBaseStart. _index has to be set before Start runs and must be a
 * valid index into _bossData. OnDestroy unloads the background that Start loaded.
 */
using UnityEngine;

public class PopupMonsterDetail : PopupBase 
{
	public UISysFontLabel _description;
	public UITexture _texture;
	public UITexture _textureBg;
	private Texture _bg;

	public UILabel _title;
	public UILabel _animalName;


	[System.NonSerialized]
	public int _index;

	void OnDestroy()
	{
		Resources.UnloadAsset(_bg);
	}

	void Start()
	{
		_bg = Resources.Load("Texture/Public/monsterBg") as Texture;
		_textureBg.mainTexture = _bg;

		if(Global.systemLanguage == SystemLanguage.Japanese)
		{
			_title.font = Global.instanse._titleFont_j;
			_title.text = "モンスター";
			_title.SpacingX = -5;
			_title.transform.localPosition = new Vector3(-20,236,-2);
			_animalName.font = Global.instanse._shadowFont_j;
		}
		// Monster names are consecutive string IDs starting at eBossName00, indexed by monster number.
		_animalName.text = Global.instanse.GetString( EString.eBossName00+_index);

		BossData data = Global.instanse._bossData[_index];
		// Stone attack takes priority over ice; the ratio is shown as a whole percent, e.g. 0.35
		// gives "35".
		if(data._attackStone > 0){
			string str = Global.instanse.GetString(EString.eEnemyInfo_Stone);
			// The int cast truncates, so 0.359 also shows 35; [1] then receives the stone count.
			str = str.Replace("[0]", ((int)(data._attackByDamageRatio*100)).ToString());
			
			str = str.Replace("[1]", data._attackStone.ToString());
			_description.Text = str;
		}
		else if(data._attackIce > 0){
			string str = Global.instanse.GetString(EString.eEnemyInfo_Ice);
			str = str.Replace("[0]", ((int)(data._attackByDamageRatio*100)).ToString());
			
			str = str.Replace("[1]", data._attackIce.ToString());
			_description.Text = str;
		}
		else{
			// The normal template takes only the [0] ratio.
			string str = Global.instanse.GetString(EString.eEnemyInfo_Normal);
			str = str.Replace("[0]", ((int)(data._attackByDamageRatio*100)).ToString());
			_description.Text = str;
		}
		PopupBaseStart();
	}
	void Update()
	{
	
	}
	
	private void BtnClose()
	{
		PopupBaseDestroy();
	}
}
