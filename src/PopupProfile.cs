/*
 * Shows one user's profile. Start positions the popup and keeps _btnPoko only for the player's own
 * profile. It applies Japanese fonts and labels when needed, then fills in the name, best score,
 * best animal and last monster from the profile's score data. When a part has no data, its widgets
 * are destroyed rather than hidden. ActionLoad starts CoLoad, which downloads and assigns the
 * photo, and OnDestroy frees that downloaded texture.
 */
using UnityEngine;
using System.Collections;

public class PopupProfile : PopupBase
{
	public UILabel _monsterName;
	public UILabel _animalName;
	public UITexture _monster;
	public UITexture _animal;
	public UITexture _myPhoto;

	public UISysFontLabel _name;
	public UILabel _bestScore;

	public UILabel _title;
	public UILabel _bestScoreTitle;

	Texture _photoTexture;

	public UILabel _ourTitle;
	public UILabel _enemyTitle;

	public UITexture _animalClass;

	public UIButtonPoko _btnPoko;

	[System.NonSerialized] public UserProfile _profile;
	
	// Use this for initialization
	void Start ()
	{
		transform.localPosition = new Vector3(0f , 0f , -50f);
		PopupBaseStart(true);

		// _btnPoko survives, with a pulse scale and speed set, only when the shown profile is the
		// player's own.
		if(_profile._memberNo == DataManager._instance._myProfile._memberNo)
		{
			_btnPoko._scale			= 0.08f;
			_btnPoko._scaleSpeed	= 10f;
		}
		else
		{
			GameObject.Destroy(_btnPoko.gameObject);
		}

		if(Global.systemLanguage == SystemLanguage.Japanese)
		{
			_animalName.font		=	Global.instanse._shadowFont_j;
			_monsterName.font		=	Global.instanse._shadowFont_j;
			_ourTitle.font			=	Global.instanse._shadowFont_j;
			_enemyTitle.font		=	Global.instanse._shadowFont_j;
			_bestScoreTitle.font	=	Global.instanse._shadowFont_j;
			
			_title.font				=	Global.instanse._titleFont_j;
			_title.SpacingX			=	-5;
			_title.text				=	"プロフィール";
			_bestScoreTitle.text	=	"ベストスコア";
			_ourTitle.text			=	"ベストアニマル";
			_enemyTitle.text		=	"最後のモンスター";
		}

		_name.Text			= _profile._displayName;

		// The best score prefers _totalScore, then _score, else 0. The {0:N0} format adds group
		// separators, so 1234567 shows as 1,234,567 under an English culture.
		if(_profile._totalScore != null)
		{
			_bestScore.text		= string.Format("{0:N0}" , _profile._totalScore._score);
		}
		else if(_profile._score != null)
		{
			_bestScore.text		= string.Format("{0:N0}" , _profile._score._score);
		}
		else
		{
			_bestScore.text		= "0";
		}

		// The details prefer _score over _totalScore, the opposite of the order used for the
		// best-score label above.
		GameScore profileScore	=	null;
		if(_profile._score != null)
		{
			profileScore	=	_profile._score;
		}
		else if(_profile._totalScore != null)
		{
			profileScore	=	_profile._totalScore;
		}
		else
		{
			GameObject.Destroy(_animalClass.gameObject);
			// どっちもNULLならここ
			GameObject.Destroy(_animal.gameObject);
			GameObject.Destroy(_animalName.gameObject);
			GameObject.Destroy(_monster.gameObject);
			GameObject.Destroy(_monsterName.gameObject);
			// With no score data at all, returning here leaves only the name and best score on
			// screen.
			return;
		}

		// Only animal values above eAnimalStart count as a best animal; otherwise the animal
		// widgets are removed.
		if( (int)(profileScore._bestAnimal) > (int)BlockType.eAnimalStart )
		{
			_animal.mainTexture	= Resources.Load("Texture/Animal/" + profileScore._bestAnimal.ToString() ) as Texture;
			_animal.MakePixelPerfect();
			_animal.cachedTransform.localScale	*= 0.65f;


			for(int i=0 ; i<Global.instanse._animalLevelData.Length ; i++)
			{
				if(Global.instanse._animalLevelData[i]._type == profileScore._bestAnimal)
				{
					// The index i of the matching level entry also offsets the name string from
					// eNameRock, so the string table must follow the _animalLevelData order.
					_animalName.text = Global.instanse.GetString(EString.eNameRock + i);
			
					// Classes 1 to 4 map to textures lv4 down to lv1; any other class leaves the
					// class texture as authored.
					if(Global.instanse._animalLevelData[i]._class == 1)
					{
						_animalClass.mainTexture	=	Resources.Load("Texture/Public/lv4")	as	Texture;
					}
					else if(Global.instanse._animalLevelData[i]._class == 2)
					{
						_animalClass.mainTexture	=	Resources.Load("Texture/Public/lv3")	as	Texture;
					}
					else if(Global.instanse._animalLevelData[i]._class == 3)
					{
						_animalClass.mainTexture	=	Resources.Load("Texture/Public/lv2")	as	Texture;
					}
					else if(Global.instanse._animalLevelData[i]._class == 4)
					{
						_animalClass.mainTexture	=	Resources.Load("Texture/Public/lv1")	as	Texture;
					}
					break;
				}
			}
		}
		else
		{
			GameObject.Destroy(_animalClass.gameObject);
			GameObject.Destroy(_animal.gameObject);
			GameObject.Destroy(_animalName.gameObject);
		}

		if(profileScore._enemyKillCount > 0)
		{
			// The kill count picks the boss texture by a three-digit name. For example, 7 loads
			// Texture/Boss/007 and the name string eNameBossPig + 6.
			string monsterNum	= string.Format("{0:D3}" , profileScore._enemyKillCount);
			_monster.mainTexture	= Resources.Load("Texture/Boss/" + monsterNum ) as Texture;
			_monster.MakePixelPerfect();
			_monster.cachedTransform.localScale	*= 0.9f;
			
			_monsterName.text 	= Global.instanse.GetString(EString.eNameBossPig + (profileScore._enemyKillCount-1));
		}
		else
		{
			GameObject.Destroy(_monster.gameObject);
			GameObject.Destroy(_monsterName.gameObject);
		}
	}

	IEnumerator CoLoad()
	{
		// Steps the loader by hand so that its last Current value can be read after the loop; a
		// null result leaves the photo widget unchanged.
		IEnumerator it = DataManager.WWW_LoadImage(_profile._photoURL);
		while (it.MoveNext())
			yield return it.Current;

		if (it.Current != null)
		{
			_photoTexture = it.Current as Texture;

			_myPhoto.material = null;
			_myPhoto.mainTexture = _photoTexture as Texture2D;
			_myPhoto.color = Color.white;
		}
	}

	void ActionLoad()
	{
		StartCoroutine(CoLoad());

	}

	void OnDestroy()
	{
		if (_photoTexture!=null)
		{
			// Only the downloaded texture is destroyed; textures loaded through Resources.Load in
			// Start are not released here.
			DestroyImmediate(_photoTexture, true);
		}
	}

	#region //パネルボタン..
	void BtnList()					{ 	TopUIManager.instance.OpenPopupMonsterList(); }
	void BtnOk()					{ 	PopupBaseDestroy(false);	}
	#endregion

	void Update ()
	{
	}
}
