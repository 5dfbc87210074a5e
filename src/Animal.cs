/*
 * Drives one summoned animal on the game panel. Awake registers it as the current animal and sizes
 * its model and collider. Start needs _info to be assigned right after Instantiate; it then loads
 * the mesh and texture, plays the appear animation, idles until _attack is set, and plays the
 * attack animation. Each trigger contact with a Boss spends part of _power on that boss's energy,
 * adds score, fires the special property once and runs the hit effect. When the attack animation
 * ends, the bosses refresh, the next queued animal is called unless this is a friend animal, and
 * the object destroys itself.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class Animal : MonoBehaviour
{
	/// <summary>
	/// Overwritten in every Awake, so it points at the latest animal created; AnimalBlock calls
	/// StartAttack through it.
	/// </summary>
	public static Animal _currentAnimal = null;
	
	[NonSerialized]
	public Transform _transform;
	
	[NonSerialized]
	public Vector3 _startPos = Vector3.zero;
	
	public int _cherry = 3;

	GameObject _animalModel;

	[NonSerialized]
	public AnimalInfo _info;

	[NonSerialized]
	public bool _friendBy;		//仲間割り

	[NonSerialized]
	public bool _attack;

	private Vector3 _center = new Vector3(-207, 674, -25);
	private Vector3 _groundPos = new Vector3(-238, 678, 295);

	protected void Awake()
	{
		_currentAnimal = this;
		_transform = transform;
		_animalModel = _transform.FindChild("animal model").gameObject;

		//モデル大きくしとく
		_animalModel.transform.localScale = Vector3.one * 800;

		BoxCollider _bc = GetComponent<BoxCollider>();

		_bc.center = new Vector3(0, 100, 100);
		_bc.size = new Vector3(100, 200, 200);
	}

	public static List<Animal> _animalList = new List<Animal>();

	void OnDestroy()
	{
		_animalList.Remove(this);
		// Restores normal speed in case the animal goes away while CoAttack still holds the 0.05
		// slow-motion scale.
		Time.timeScale = 1;
		if (_friendAnimal)
			GameManager.instanse.endFriendAnimalAttack = true;
	}

	public void StartAttack()
	{
		// Setting _attack releases the idle wait in Start, which then plays the attack animation.
		AnimalManager.instanse.effectCall.gameObject.SetActiveRecursively(false);
		_attack = true;
	}


	/// <summary>
	/// Damage budget left for boss hits, set in Start and lowered on each hit.
	/// </summary>
	private float _power;
	private bool _friendAnimal;

	public void StartFriendPowerAttack()
	{
		_friendAnimal = true;
		_attack = true;
	}

	/// <summary>
	/// Keeps the property effect to one use even when several bosses are hit.
	/// </summary>
	private bool useProperty = false;

	void OnTriggerEnter(Collider other)
	{
		// The Boss is looked up two parents above the other collider, so that collider needs a
		// parent and a grandparent.
		Boss _boss = other.transform.parent.parent.GetComponent<Boss>();
		if (_boss != null && _power > 0 && _boss._energy > 0)
		{
			Global.AudioPlay(Global.instanse._audioAnimalCrash);

			// 使用するパワー
			float _decreasePower = _power;
			// Spend no more than the boss has: power 5 against energy 3 spends 3 and leaves 2 for
			// another boss.
			if (_boss._energy < _decreasePower)
				_decreasePower = _boss._energy;

			// パワーは減らす
			_power -= _decreasePower;

			//スコア加点
			float _addScore = (int)(_decreasePower * Global._animalAttackScore);
			Global._debugAnimalScore += (int)_addScore;
			Global._score += (int)_addScore;

			//敵にダメージ
			_boss.OnDamage(_decreasePower, _addScore);

			//特殊効果
			//仲間割り時の動物ブロックには効果なし
			if (!useProperty && !_friendAnimal)
			{
				useProperty = true;

				if (_info._property == AnimalProperty.BOMB)
				{
					for (int _count = 0; _count < _info._propertyPower; ++_count)
						BlockManager.instanse.MakeBomb();
				}
				else if (_info._property == AnimalProperty.CHERRY)
				{
					//盤面の中央にチェリー出す
					for (int _count = 0; _count < _info._propertyPower; ++_count)
					{
						//チェリー追加
						ItemCherry _itemCherry = NGUITools.AddChild(BlockManager.instanse._panelBlock.gameObject, BlockManager.instanse._objItemCherry.gameObject).GetComponent<ItemCherry>();
						// Each extra cherry starts 0.1 s later than the one before, through its
						// position tween delay.
						_itemCherry._transform.position = ( _transform.position + Vector3.up * 0.2f );
						_itemCherry._bigCherry = true;
						_itemCherry._twPosition.delay = 0.1f * _count;
						_itemCherry._bigCherry = true;
						_itemCherry.OnPang();
					}
				}
				else if (_info._property == AnimalProperty.POISON)
				{
					//毒エフェクト追加
					GameObject _poisonObj = Instantiate(AnimalManager.instanse._effectPoison) as GameObject;
					_poisonObj.transform.position = new Vector3(0.55f, 1.56f, 5.51f);
					_poisonObj.GetComponent<ItemPoison>().damage = _info._propertyPower;
				}
			}

			StartCoroutine(CoAttack(_boss._transform.position));
		}
	}
	private IEnumerator CoAttack(Vector3 in_bossPos)
	{
		CameraFade.StartAlphaFade(new Color(1, 1, 1, 0.7f), true, 0.2f, 0);

		//攻撃エフェクト
		GameObject _ef = Instantiate(AnimalManager.instanse._effectAttack) as GameObject;
		ParticleSystem _particle = _ef.GetComponent<ParticleSystem>();
		_particle.Play();
		_ef.transform.position = ( in_bossPos + _transform.position ) * 0.5f + new Vector3( 0f, 0.4f, -0.2f );

		//振動
		TweenNoise noise = EnemyManager.instanse._panelGame.GetComponent<TweenNoise>();
		noise.Play(true);
		noise.Reset();

		//スローモーション
		Time.timeScale = 0.05f;
		float _timer = 0;
		while (true) {
			// Counted with the no-scale delta, so the 0.3 second wait isn't stretched by the 0.05
			// time scale.
			_timer += Global._deltaTimeNoScale;
			if (_timer >= 0.3f)
				break;
			yield return null;
		}
		Time.timeScale = 1;
		yield return null;
	}

	public void AnimalDestroy(){
		animation.Rewind("animal appear");
		Destroy(gameObject, 1.0f);
	}

	IEnumerator Start()
	{
		_animalList.Add(this);

		int _upgrade = _info._upgrade;
		if (_friendBy) _upgrade = 1;

		_power = Global.GetAnimalPower(_info) - 1.2f;

		//モデルデータ入れる
		_animalModel.GetComponent<MeshFilter>().mesh = _info._mesh;
		_animalModel.renderer.material.mainTexture = Resources.Load("Texture/Animal/" + _info._type.ToString()) as Texture;

		//Step１
		animation.Play("animal appear");
		while (animation.isPlaying)
			yield return null;

		//Step２
		animation.Play("animal idle");
		// Friend animals already have _attack set before Start runs, so they pass this wait at
		// once.
		while (!_attack)
			yield return null;

		//Step３
		animation.Play("animal attack");
		while (animation.isPlaying)
			yield return null;

		yield return null;

		foreach (Boss _boss in EnemyManager.instanse._targetEnemy)
			_boss.RefleshMoveFront();

		// Friend animals sit outside the queue, so they don't advance it.
		if (!_friendAnimal)
			AnimalManager.instanse.CallNextAnimal();
		Destroy(gameObject);

		yield return null;
	}

	public void SetColor(Color in_color)
	{
		_animalModel.renderer.material.color = in_color;
	}
}
