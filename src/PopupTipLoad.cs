/*
 * Shows a loading tip chosen at random. Start overwrites _type with a random value, then loads a
 * picture and a text for a block upgrade, animal block, mission or blueberry tip. The animal and
 * upgrade pictures follow the same rules as in PopupTip and are scaled after MakePixelPerfect, and
 * the upgrade picture spins each frame. OnDestroy unloads the picture only for types other than
 * block upgrade and animal block.
 */
using UnityEngine;
using System.Collections.Generic;

public class PopupTipLoad : MonoBehaviour 
{
	// 윈도우를 자체 구성할 수 없으므로 여기서 하나 만들어 놓는다.
	public GameObject		_clipping;		// 창이동시 사라지는 오브젝트
	public GameObject		_window;
	public UITexture		_img;
	public UISysFontLabel	_text;
	[System.NonSerialized] public TipLoadType _type;
	
	Texture _textureIcon;

	void Start() 
	{
		// Random.Range with integers excludes the upper bound, so the cast value is 0, 1, 2 or 3,
		// and any _type set before Start is replaced.
		_type = (TipLoadType)Random.Range(0, 4);

		if(_type == TipLoadType.BlockUpgrade)
		{
			_textureIcon = Resources.Load("Texture/ThrowShop/" + string.Format("{0:D3}", Global._userUpgrade + 1)) as Texture;
			_text.Text = Global.instanse.GetString(EString.eTip_BlockUpgradeLoading);
		}
		else if(_type == TipLoadType.AnimalBlock)
		{
			List<BlockType> OpenAnimal = new List<BlockType>();
			foreach (AnimalInfo ai in Global.instanse._animalLevelDataOrder)
			{
				if (ai._open)
				{
					if(ai._upgrade <= 0)
						OpenAnimal.Add(ai._type);
				}
				
				// The loop stops once the list holds more than 10 entries, so at most 11
				// candidates are drawn from.
				if (OpenAnimal.Count > 10)
					break;
			}
			// 동물강화 블럭이 적으면 기존에 해금한 블럭을 추가해본다.
			if(OpenAnimal.Count == 0)
			{
				foreach (AnimalInfo ai in Global.instanse._animalLevelDataOrder)
				{
					if (ai._open)
					{
						OpenAnimal.Add(ai._type);
					}
					
					if (OpenAnimal.Count > 10)
						break;
				}
			}
			
			// With no animal open both passes leave the list empty, and the tip shows no picture.
			if(OpenAnimal.Count > 0)
				_textureIcon = Resources.Load("AnimalIcon/" + OpenAnimal[Random.Range(0,OpenAnimal.Count)]) as Texture;
			_text.Text = Global.instanse.GetString(EString.eTip_AnimalBlockLoading);
		}
		else if(_type == TipLoadType.Mission)
		{
			_textureIcon = Resources.Load("Help/TipMission") as Texture;
			_text.Text = Global.instanse.GetString(EString.eTip_Mission);
		}
		else if(_type == TipLoadType.Blueberry)
		{
			_textureIcon = Resources.Load("Help/TipBlueberry") as Texture;
			_text.Text = Global.instanse.GetString(EString.eTip_Blueberry);
		}


		// For a _type matching none of the branches above, _textureIcon stays null, the image gets
		// no texture and OnDestroy unloads nothing.
		_img.mainTexture = _textureIcon;
		_img.MakePixelPerfect();

		if(_type == TipLoadType.BlockUpgrade)
		{
			_img.cachedTransform.localScale *= 1.4f;
		}
		else if(_type == TipLoadType.AnimalBlock)
		{
			_img.cachedTransform.localScale *= 1.6f;
		}
	}

	void OnDestroy()
	{
		if(_textureIcon != null)
		{
			if(_type != TipLoadType.BlockUpgrade && _type != TipLoadType.AnimalBlock)
			{
				Resources.UnloadAsset(_textureIcon);
			}
		}
	}

	void Update()
	{
		if(_type == TipLoadType.BlockUpgrade)
		{
			_img.cachedTransform.Rotate(Vector3.forward * Global._deltaTime * 200);
		}
	}
}
