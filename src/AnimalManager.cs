/*
 * Keeps the queue of animals from Global._animalSlotData as a list of AnimalInfo, with one UI icon
 * each, and creates the Animal and AnimalBlock objects the battle needs. When a block of an animal
 * type is cleared, CallAnimalBlock spawns an AnimalBlock, which later starts the current animal's
 * attack. Once that attack ends, Animal calls CallNextAnimal, which fades the front icon, asks
 * BlockManager for an animal block, shifts the icons forward and creates the next animal.
 * CallFriendAnimal creates an extra animal outside the queue.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class AnimalManager : MonoBehaviour
{
	public AnimalBlock		objAnimalBlock;
	public GameObject		objAnimaIcon;		// 動物ブロックキュー表示用テクスチャ
	public EffectCall		effectCall;

	public static AnimalManager instanse = null;

	void Awake()
	{
		instanse = this;
	}

	/// <summary>
	/// Base Y of the icon stack; the blueberry event lowers it to 345.
	/// </summary>
	private float animal_iconY = 360;

	void Start()
	{
		//ブルーベリー
		if (Global._gameEventBlueberry)
		{
			animal_iconY = 345;
		}
		
		Reflesh();
	}

	[NonSerialized]
	public bool _endAction;


	public Animal _objAnimal;
	Animal		_callAnimal;

	public GameObject _effectSmokeRun;
	public GameObject _effectAttack;
	public GameObject _effectPoison;

	List<GameObject> _animalIcon = new List<GameObject>();
	/// <summary>
	/// Animals waiting to be created, front at index 0; entries are removed as animals are made.
	/// </summary>
	List<AnimalInfo> _callAnimalList = new List<AnimalInfo>();

	float _iconTimer;

	/// <summary>
	/// Fades each icon with its TweenColor and drops it from the list; the objects themselves
	/// aren't destroyed here.
	/// </summary>
	public void RemoveAllICon(){
		foreach (GameObject _icon in _animalIcon) {
			TweenColor _tweenColor = _icon.GetComponent<TweenColor>();
			_tweenColor.Reset();
			_tweenColor.Play(true);
		}
		_animalIcon.Clear();
	}


	/// <summary>
	/// Takes the first level-data entry whose type matches, or entry 0 when none does. It marks the
	/// animal as friend and attacking before its Start runs, so it skips the idle wait and won't
	/// advance the queue.
	/// </summary>
	public void CallFriendAnimal(BlockType in_fpType)
	{
		effectCall.ReCallEffect();

		//動物生成
		Animal _animal = Instantiate(_objAnimal) as Animal;

		
		//ベースとなるデータ
		int _baseIndex = 0;
		for (int _count = 0; _count < Global.instanse._animalLevelData.Length; ++_count)
		{
			//同じ種類
			if (in_fpType == Global.instanse._animalLevelData[_count]._type)
			{
				_baseIndex = _count;
				break;
			}
		}

		_animal._info = Global.instanse._animalLevelData[_baseIndex];

		_animal._friendBy = true;
		Transform _animalTransform = _animal.transform;
		_animalTransform.parent = BlockManager.instanse._panelGame.gameObject.transform;
		_animalTransform.localPosition = Vector3.zero;
		_animalTransform.localRotation = Quaternion.identity;
		_animalTransform.localScale = Vector3.one;
		_animal.StartFriendPowerAttack();
	}

	public void Reflesh()
	{

		//ボーナスステージは動物生成しない
		if (!Global.instanse._bonusStage)
		{
			//一個ずつオブジェクト作る
			int _count = 0;
			foreach (AnimalSlotData _data in Global.instanse._animalSlotData)
			{
				// Slots with a negative index are skipped and don't use up a position, since
				// _count rises only for placed icons.
				if (_data._index >= 0)
				{
					AnimalInfo _info = Global.instanse._animalLevelData[_data._index];

					_callAnimalList.Add(_info);

					GameObject _image = NGUITools.AddChild(UIManager.instanse._uiPanel.gameObject, objAnimaIcon);
					_animalIcon.Add(_image);
					_image.transform.localScale = Vector3.one * 0.6f;
					
					//最初は少し特殊
					if (_count == 0)
					{
						_image.transform.localPosition = new Vector3(-270, animal_iconY, 0);
					}
					else
					{
						// Later icons step up and back: with _count 2 the position is (-220, Y+80,
						// 200).
						_image.transform.localPosition = new Vector3(-290 + _count * 35, animal_iconY + 40 + _count * 20, 100 + _count * 50);
					}

					//アイコンのテクスチャ設定
					UITexture _iconTexture = _image.transform.FindChild("icon").GetComponent<UITexture>();
					_iconTexture.mainTexture = Resources.Load("AnimalIcon/" + _info._type.ToString()) as Texture;
				
					//テクスチャのサイズがでかすぎる問題対応
					_iconTexture.MakePixelPerfect();

					//引かれないように調整
					_iconTexture.material.renderQueue += 1;

					// Scales the icon so its larger axis becomes 80: a 160 by 80 icon ends up 80
					// by 40.
					float maxScale = _iconTexture.transform.localScale.x;
					if (_iconTexture.transform.localScale.y > maxScale)
						maxScale = _iconTexture.transform.localScale.y;
					_iconTexture.transform.localScale = _iconTexture.transform.localScale / maxScale * 80;

					//外枠のテクスチャ設定
					UISprite _imgBg = _image.transform.FindChild("imgBg").GetComponent<UISprite>();

					//奥の人から表示になって徐々に手間に見えるように
					_imgBg.depth = 5 - _count;

					//レア度によって外枠変える
					_imgBg.spriteName = "blockL" + _info._class;

					_count++;
				}
			}

			//アニメーションの都合上最後に表示
			RefleshAnimalIcon();
		}
		else
		{
			//覚えてる分消しとく
			foreach (GameObject _icon in _animalIcon)
			{
				Destroy(_icon);
			}
			_animalIcon.Clear();
		}
	}

	/// <summary>
	/// Tweens each icon from where it stands to its slot; only the front one spins and shows at
	/// full brightness, and the rest are dimmed to 0.7.
	/// </summary>
	private void RefleshAnimalIcon()
	{

		//一個ずつオブジェクト作る
		int _count = 0;
		foreach (GameObject _icon in _animalIcon)
		{
			//一番上だけ回わす
			TweenRotation _tweenRot = _icon.GetComponent<TweenRotation>();
			if (_count == 0)
			{
				_tweenRot.Reset();
				_tweenRot.Play(true);
			}

			//位置調整
			TweenPosition _tweenPos = _icon.GetComponent<TweenPosition>();
			_tweenPos.from = _icon.transform.localPosition;

			//取得
			UITexture _texture = _icon.transform.FindChild("icon").GetComponent<UITexture>();
			UISprite _sprite = _icon.transform.FindChild("imgBg").GetComponent<UISprite>();

			//アイコンは表に来たら極力明るく
			//それ以外は暗めに
			if (_count == 0)
			{
				_texture.color = Color.white;
				_sprite.color = Color.white;
				_tweenPos.to = new Vector3(-270, animal_iconY, 0);
			}
			else
			{
				_texture.color = new Color(0.7f, 0.7f, 0.7f);
				_sprite.color = _texture.color;
				// Slots here step 45 in x, so _count 1 goes to (-245, Y+60, 150).
				_tweenPos.to = new Vector3(-290 + _count * 45, animal_iconY + 40 + _count * 20, 100 + _count * 50);
			}

			_tweenPos.Reset();
			_tweenPos.Play(true);

			_count++;
		}
	}

	//アイコン消す
	private void RemoveIcon()
	{
		//アイコン一個消す
		if (_animalIcon.Count > 0)
		{
			// Does nothing when no icons are left; otherwise the front icon fades out,
			// BlockManager is asked for an animal block and the rest move up.
			GameObject _first = _animalIcon[0];

			//消して
			TweenColor _tweenColor = _first.GetComponent<TweenColor>();
			_tweenColor.Reset();
			_tweenColor.Play(true);

			BlockManager.instanse._requestAnimalBlock = true;

			//配列上から消しとく
			_animalIcon.RemoveAt(0);
			RefleshAnimalIcon();
		}
	}

	/// <summary>
	/// Creates the front queued animal without touching the icons; does nothing when the queue is
	/// empty.
	/// </summary>
	public void CallFirstAnimal(){
		
		if (_callAnimalList.Count > 0) {
			effectCall.ReCallEffect();

			//動物生成
			Animal _animal = Instantiate (_objAnimal)as Animal;
			_animal._info = _callAnimalList [0];
			
			Transform _animalTransform = _animal.transform;
			_animalTransform.parent = BlockManager.instanse._panelGame.gameObject.transform;
			_animalTransform.localPosition = Vector3.zero;
			_animalTransform.localRotation = Quaternion.identity;
			_animalTransform.localScale = Vector3.one;
			
			_callAnimalList.RemoveAt (0);
		}
	}

	public void CallNextAnimal()
	{
		RemoveIcon();

		if (_callAnimalList.Count > 0)
		{
			effectCall.ReCallEffect();

			//動物生成
			Animal _animal = Instantiate(_objAnimal) as Animal;
			_animal._info = _callAnimalList[0];

			Transform _animalTransform = _animal.transform;
			_animalTransform.parent = BlockManager.instanse._panelGame.gameObject.transform;
			_animalTransform.localPosition = Vector3.zero;
			_animalTransform.localRotation = Quaternion.identity;
			_animalTransform.localScale = Vector3.one;
			
			_callAnimalList.RemoveAt(0);
		}
	}

	//動物コール
	public void CallAnimalBlock(Block in_block)
	{
		// Only the first info whose type matches the block is used; with no match, just the sound
		// plays.
		Global.AudioPlay(Global.instanse._audioAnimalBlock);
		
		foreach (AnimalInfo _data in Global.instanse._animalLevelData)
		{
			//データ設定
			if (_data._type == in_block._type)
			{
				_endAction = false;
				
				AnimalBlock _animalBlock = Instantiate(objAnimalBlock) as AnimalBlock;
				
				//親子関係設定
				Transform _blockTransform = _animalBlock.transform;
				_blockTransform.parent = BlockManager.instanse._panelGame.gameObject.transform;
				_blockTransform.localPosition = Vector3.zero;
				_blockTransform.localRotation = Quaternion.identity;
				_blockTransform.localScale = Vector3.one;
				// The parent and local transform are reset first, then the world position is
				// copied from the block and recorded as the local start point.
				_animalBlock._transform.position = in_block._transform.position;
				
				//スタート座標
				_animalBlock._startPos = _animalBlock._transform.localPosition;

				//データ設定
				_animalBlock._info = _data;

				return;
			}
		}
	}

}
