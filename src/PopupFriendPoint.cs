/*
 * Shows the result of picking a friend's power: Start greys out and locks the OK button, shows a
 * prompt, and, when the selected friend has a photo URL, downloads that photo and keeps it.
 * ShowAnimal then waits, unlocks the button, plays the end sound, names the friend in the result
 * text, shows the friend's best animal with a class badge, replays the tweens and swaps in the
 * photo if the download finished. Every step reads the shared PopupItemShop._selectFriend.
 * OnDestroy raises the static end flag and unloads the loaded textures.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;

/// <summary>
/// ポップアップフレンズパワー
/// </summary>
public class PopupFriendPoint :PopupBase
{
	public UITexture textureAnimal;
	public UITexture texturePhoto;
	public UITexture textureClass;
	public UISysFontLabel _text;

	public UILabel _title;
	public UISprite _btnBackground;
	public UISprite _btnText;

	[System.NonSerialized]
	public static bool _sEndPopup = false;

	public AudioClip _audioEnd;

	public TweenNoise _noise;


	private Texture _ttAnimal;
	private Texture _ttClass;
	private Texture _photoTexture=null;
	
	private void Awake()
	{
	}

	IEnumerator ShowAnimal()
	{
		yield return new WaitForSeconds(0.6f);
		// The collider sits two parents above the button background, and enabling it lets the
		// button take taps again only once the result is on screen.
		_btnBackground.transform.parent.parent.collider.enabled =true;
		_btnBackground.color = Color.white;
		_btnText.color = Color.white;
		if(Global.instanse._soundEffect)
		{
			audio.Stop();
		}
		Global.AudioPlay(_audioEnd);
		_text.Text = Global.instanse.GetString( EString.eMessageBox_SelectFriendPowerResult).Replace("[0]",PopupItemShop._selectFriend._user._displayName);

		int animalClass = 1;
		// Only types whose enum value is above eAnimalStart count as a real best animal; anything
		// else falls back to the rabbit texture and class 1.
		if( (int)PopupItemShop._selectFriend._bestAnimal > (int)BlockType.eAnimalStart )
		{
			textureAnimal.mainTexture = Resources.Load( "Texture/Animal/" +  PopupItemShop._selectFriend._bestAnimal.ToString() ) as Texture;

			// Linear search of the level table for the first entry of the same type; if none
			// matches, animalClass keeps its default of 1.
			for( int n = 0; n < Global.instanse._animalLevelData.Length; ++n )
			{
				if (PopupItemShop._selectFriend._bestAnimal == Global.instanse._animalLevelData[n]._type)
				{
					animalClass = Global.instanse._animalLevelData[n]._class;
					break;
				}
			}
		}
		else
		{
			_ttAnimal = Resources.Load( "Texture/Animal/" +  BlockType.blockRabbit1.ToString() ) as Texture;
			textureAnimal.mainTexture = _ttAnimal;
			animalClass = 1;
		}
		

		// The class maps to the badge in reverse order (1 to lv4, 4 to lv1); any other class
		// leaves _ttClass as it was, which is null the first time.
		if( animalClass == 1 ){ _ttClass = Resources.Load( "Texture/Public/lv4" ) as Texture;}
		else if( animalClass == 2 ){ _ttClass = Resources.Load( "Texture/Public/lv3" ) as Texture;}
		else if( animalClass == 3 ){ _ttClass = Resources.Load( "Texture/Public/lv2" ) as Texture;}
		else if( animalClass == 4 ){ _ttClass = Resources.Load( "Texture/Public/lv1" ) as Texture;}


		textureClass.mainTexture = _ttClass;
		textureAnimal.MakePixelPerfect();
		textureAnimal.cachedTransform.localScale*=0.8f;		//リアルさｎためちょいと縮小
		TweenPosition tPos = textureAnimal.GetComponent<TweenPosition>();
		tPos.Reset();
		tPos.Play(true );

		TweenScale tScale = _noise.GetComponent<TweenScale>();
		tScale.Reset();
		tScale.Play(true );
		// Uses UnityEngine.Object's bool conversion, so this is false while the download in Start
		// has not yet produced a texture.
		if(_photoTexture)
		{
			texturePhoto.material = null;
			texturePhoto.mainTexture = _photoTexture as Texture2D;
			texturePhoto.color = Color.white;
		}

	}

	void EndNoise()
	{
		StartCoroutine(ShowAnimal());
	}

	void ActionLoad()
	{
		if(Global.instanse._soundEffect)
			audio.Play();
	}

	IEnumerator Start()
	{
		if(Global.systemLanguage == SystemLanguage.Japanese)
		{
			_title.font = Global.instanse._titleFont_j;
			_title.text = "フレンズパワー";
			_title.SpacingX = -5;
			_btnText.spriteName = "ok_j";
			_btnText.MakePixelPerfect();
		}
		// Grey at 0.8 with the collider off marks the button as not yet usable; ShowAnimal
		// restores white and turns the collider back on.
		_btnBackground.color = new Color(0.8f,0.8f,0.8f,1.0f);
		_btnText.color = _btnBackground.color;
		_btnBackground.transform.parent.parent.collider.enabled =false;
		PopupBaseStart(false);
		_text.Text = Global.instanse.GetString( EString.eMessageBox_SelectFriendPower);

		if(PopupItemShop._selectFriend!=null&&PopupItemShop._selectFriend._user!=null&&PopupItemShop._selectFriend._user._photoURL!=null&&PopupItemShop._selectFriend._user._photoURL.Length>0)
		{
			IEnumerator load = DataManager.WWW_LoadImage(PopupItemShop._selectFriend._user._photoURL);
			// Yielding each Current of the loader hands its waits to Unity, so this coroutine
			// resumes in step with the download; the last Current is then taken as the image.
			while(load.MoveNext())
			{
				yield return load.Current;
			}
			if(load.Current!=null)
			{
				_photoTexture = load.Current as Texture;
			}
		}
	}

	void OnDestroy()
	{
		PopupFriendPoint._sEndPopup = true;
		TopUIManager.instance.HideAll();
		Resources.UnloadAsset(_ttAnimal);
		Resources.UnloadAsset(_ttClass);
		if(_photoTexture!=null)
		{
			_photoTexture = null;
		}
	}
	void BtnYes()
	{
		PopupBaseDestroy(false);
	}
}
