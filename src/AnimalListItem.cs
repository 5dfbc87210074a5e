/*
 * Shows one animal in a list. Start sets the font and the in-use badge, waits _waitFrame frames,
 * then loads the animal's texture from Resources by its type name. OnDestroy may unload that
 * texture, and a click opens the detail window for _index.
 */
using UnityEngine;
using System.Collections;

public class AnimalListItem : MonoBehaviour
{
	public UITexture _animalTexture;
	public UISprite _bg;
	public UISprite _used;
	public UILabel _animalName;
	public UILabel _powerCount;
	public UILabel _upgrade;
	[System.NonSerialized]
	public int _index;
	[System.NonSerialized]
	public int _waitFrame;
	public UITexture _gem;
	public Texture animalTexture;
	public UITexture _gift;
	private void Awake()
	{
	}

	private IEnumerator Start()
	{
		if (Global.systemLanguage == SystemLanguage.Japanese)
		{
			this._animalName.font = Global.instanse._shadowFont_j;
		}
		// A negative _slot means the animal is in no slot, so the in-use badge is destroyed.
		// Otherwise the badge sprite gets a Japanese suffix.
		if (Global.instanse._animalLevelData[this._index]._slot < 0)
		{
			UnityEngine.Object.DestroyImmediate(this._used.gameObject);
		}
		else if (Global.systemLanguage == SystemLanguage.Japanese)
		{
			this._used.spriteName += "j";
		}
		// Each pass yields one frame, so a _waitFrame of 3 delays the texture load by three
		// frames.
		while (0 < this._waitFrame)
		{
			this._waitFrame--;
			yield return null;
		}
		AnimalInfo data = Global.instanse._animalLevelData[this._index];
		this._animalTexture.material = null;
		this.animalTexture = (Resources.Load("Texture/Animal/" + data._type.ToString()) as global::UnityEngine.Texture);
		this._animalTexture.mainTexture = this.animalTexture;
		this._animalTexture.MakePixelPerfect();
		this._animalTexture.cachedTransform.localScale *= 0.6f;
		yield break;
	}

	private void OnDestroy()
	{
		// The loaded texture is released only while the animal's _upgrade is zero or less.
		if (Global.instanse._animalLevelData[this._index]._upgrade <= 0 && this.animalTexture != null)
		{
			Resources.UnloadAsset(this.animalTexture);
		}
	}

	private void BtnClick()
	{
		PopupAnimalDetail._selectIndex = this._index;
		TopUIManager.instance.OpenAnimalDetailWindow();
	}
}
