/*
 * Flies a spinning thrown-block sprite from _startPos to the front target enemy and deals its
 * damage there. Start sets up a scale-in and a delayed position tween whose end point Update moves
 * to the enemy's current aim each frame. When the tween finishes it calls OnEnd, which scores,
 * damages and stops the visuals without destroying the object.
 */
using UnityEngine;

public class EffectAttack : EffectAttackBase {
	
	public TweenPosition _tweenPos;
	public AudioClip _audioStart;
	public AudioClip _audioEnd;
	
	static float audioTimer = 0;
	
	public UITexture sprite;
	public UITexture spriteBall;
	
	[System.NonSerialized]
	public Vector3 _size = Vector3.one;
	
	private float _spinSpeed = 300;
	
	void Start(){
		TweenScale tweenScale = GetComponent<TweenScale>();
		sprite.mainTexture = BlockManager.instanse.textureThrow;
		_transform.localScale = Vector3.one * 70;
		tweenScale.to = _transform.localScale;
		_transform.localScale = Vector3.zero;
		_tweenPos.from = _startPos;
		if(EnemyManager.instanse._targetEnemy.Count > 0){
			EnemyManager.instanse._targetEnemy[0].GetTargetPos(ref _tweenPos.to);
		}
		// Duration grows at 0.001 s per unit of distance, e.g. 500 units take 0.5 s, after a 0.5 s
		// delay.
		_tweenPos.duration = (_tweenPos.from - _tweenPos.to).magnitude * 0.001f;
		_tweenPos.eventReceiver = gameObject;
		_tweenPos.callWhenFinished = "OnEnd";
		_tweenPos.Reset();
		
		_tweenPos.delay = 0.5f;
		_tweenPos.Play(true);
		
		_spinSpeed = Random.Range(450f,500f);
		if(_audioStart != null){
			Global.AudioPlay(_audioStart);
		}
	}
	
	void OnEnd(){
		// audioTimer is static, so the end sound plays at most once per 0.05 s across all
		// projectiles.
		if(_audioEnd != null && Time.time - audioTimer > 0.05f){
			audioTimer = Time.time ;
			Global.AudioPlay(_audioEnd);
		}
		
		GameObject damageEffect = Instantiate(EnemyManager.instanse._objEffectDamage0,_transform.position + Vector3.forward * -0.2f,Quaternion.identity) as GameObject;
		
		damageEffect.GetComponent<ParticleSystem>().Play();
		if(EnemyManager.instanse._targetEnemy.Count > 0){
			// Score is the damage times Global._blockAttackScore, counted only when a target
			// exists.
			float score = _damage*Global._blockAttackScore;
			Global._debugBlockAttackScore += (int)score;
			Global._score += (int)score;
			EnemyManager.instanse._targetEnemy[0].OnDamage(_damage, score);
		}
		sprite.enabled = false;
		particleSystem.Stop();
		particleSystem.loop = false;
	}
	
	void Update () {
		_tweenPos.cachedTransform.localRotation = Quaternion.Euler(new Vector3(30,0,Time.time * _spinSpeed));
		if(EnemyManager.instanse._targetEnemy.Count > 0){
			EnemyManager.instanse._targetEnemy[0].GetTargetPos(ref _tweenPos.to);
		}
	}
}
