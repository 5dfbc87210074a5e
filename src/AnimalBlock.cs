/*
 * Flies an animal block from the cleared block's spot and then starts the current animal's attack.
 * Start first adds bosses while the block's power covers the total boss energy. It then moves the
 * block along an iTween spline while spinning it, pausing in the eStop state. At 65% of the path
 * it hides its model, calls StartAttack on Animal._currentAnimal and destroys itself. The static
 * list counts the blocks in flight so that later ones move faster.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class AnimalBlock : MonoBehaviour
{
	[NonSerialized]
	public Transform _transform;
	
	[NonSerialized]
	public Vector3 _startPos = Vector3.zero;

	GameObject _blockModel;
	
	[NonSerialized]
	public AnimalInfo _info;

	public static List<AnimalBlock> _animalBlockList = new List<AnimalBlock>();

	void Awake()
	{
		_transform = transform;
		_blockModel = _transform.FindChild("block model").gameObject;
	}

	void OnDestroy()
	{
		_animalBlockList.Remove(this);
	}

	IEnumerator Start()
	{
		_animalBlockList.Add(this);

		//ボス増やす
		float _power = Global.GetAnimalPower(_info);

		//ボスのエネルギー総量調べる
		float _allEnergy = 0;
		foreach (Boss _boss in EnemyManager.instanse._targetEnemy)
			_allEnergy += _boss._energy;

		//動物のパワーがボスのエネルギー総量以上なら増やす
		//4体で足りなかったら終了
		for (int _count = 0; _count < 4; ++_count)
		{
			// Example: power 10 against a total energy of 8 makes one boss; if its start energy is
			// 6, the total becomes 14 and the next pass stops. At most four bosses are added.
			if (_power >= _allEnergy)
			{
				EnemyManager.instanse.MakeBoss();
			}
			else
			{
				break;
			}

			// Adds the newly made boss's start energy, assuming indexCount was advanced by
			// MakeBoss to point one past that boss's data (in the credits, past the credit's,
			// or one further when the credits ended).
			if(Global.craditGame)
				_allEnergy += Global.instanse._creditData[Mathf.Min(EnemyManager.instanse.indexCount, Global.instanse._creditData.Length)-1]._startEnergy;
			else
				_allEnergy += Global.instanse._bossData[EnemyManager.instanse.indexCount-1]._startEnergy;
		}

		//パス移動
		Vector3[] _path = new Vector3[]{	_transform.localPosition,
											new Vector3( -183, 612, -323),
											new Vector3( -362, 750, 144),
											new Vector3( -100, 679, 300),
											new Vector3( 600, 679, 300)};

		Vector3[] _outPath = iTween.PathControlPointGenerator(_path);

		float _pos = 0;

		_blockModel.renderer.material.mainTexture = Resources.Load("Texture/Block/blockL" + _info._class) as Texture;


		_blockModel.renderer.material.SetTexture("_DecalTex", Resources.Load("AnimalIcon/" + _info._type.ToString()) as Texture);	

		//表示を早くするための処理
		float _addDelta = ( _animalBlockList.Count - 1 ) * 0.1f;

		//移動開始
		while (true) {
			if (GameManager.instanse.State != GameState.eStop)
			{
				// Progress rate per second is 0.4 before 40% of the path and 0.5 after, plus 0.1
				// for each other block in the list.
				if (_pos < 0.4f)
					_pos += Global._deltaTimeNoScale * ( 0.4f + _addDelta );
				else
					_pos += Global._deltaTimeNoScale * ( 0.5f + _addDelta );
				
				// Stops at 0.65 rather than at the path end, placing the block there on the final
				// frame.
				if (_pos > 0.65f)
				{
					_pos = 0.65f;
					_transform.Rotate(new Vector3(0, -Global._deltaTime * 200, 0));
					_transform.localPosition = iTween.Interp(_outPath, _pos);
					break;
				}

				_transform.Rotate(new Vector3(0, -Global._deltaTime * 200, 0));

				_transform.localPosition = iTween.Interp(_outPath, _pos);
			}
			yield return null;
		}

		//丸見えになるので止める
		_blockModel.active = false;

		Animal._currentAnimal.StartAttack();
		Destroy(gameObject);


		yield return null;
	}
}
