/*
 * Drives one boss enemy as a state machine of coroutines: appear, idle, attack, damage, move-front
 * and dead, each starting the next when its clip ends. OnDamage and RefleshMoveFront break in from
 * outside by stopping all coroutines and starting a new one, with _state deciding which
 * interruptions apply. Attacks reach into BlockManager to turn a board block into stone, ice or
 * another color while keeping its possible-match counters in step. Idle attacks start only for the
 * first boss in EnemyManager's target list.
 */
using UnityEngine;
using System.Collections;

public class Boss : MonoBehaviour {
	
	/// <summary>
	/// Counts live Boss instances; Awake increments it and OnDestroy decrements it.
	/// </summary>
	public static int bossCount = 0;
	
	[System.NonSerialized]
	public EnemyState _state = EnemyState.eAppear;
	[System.NonSerialized]
	public Transform _transform;
	[System.NonSerialized]
	public Rigidbody _rigidbody;
	
	[System.NonSerialized]
	public bool _autoAppear;
	
	[System.NonSerialized]
	public AudioClip _audioDamage;
	
	public TweenPosition _tweenPos;
	public Animation _animation;
	[System.NonSerialized]
	public int _attackStone;
	[System.NonSerialized]
	public int _attackIce;
	
	/// <summary>
	/// This boss's slot in EnemyManager's target list; ActionMoveFront turns it into a stage
	/// position.
	/// </summary>
	[System.NonSerialized]
	public int _frontPos;
	
	[System.NonSerialized]
	public float _energy = 99999;
	
	private float _attackDelta;
	
	public GameObject _model;
	
	[System.NonSerialized]
	public BossData data;
	
	public bool wait_cherry;
	
	void Awake(){
		bossCount++;
		_transform = transform;
		_rigidbody = _model.rigidbody;
	}
	
	void OnDestroy(){
		bossCount--;
	}
	
	void Start(){
		
	}
	
	/// <summary>
	/// Once dead, in_pos is left untouched, so callers keep their last aim point; otherwise the aim
	/// sits above the local position by the collider's top Z bound times 30.
	/// </summary>
	public void GetTargetPos(ref Vector3 in_pos){
		if(_state == EnemyState.eDead){
			return;
		}
		in_pos = _transform.localPosition + Vector3.up * _rigidbody.collider.bounds.max.z * 30;
	}
	
	/// <summary>
	/// Damage always lowers energy, even while appearing or moving front, where no reaction plays.
	/// At 0.1 or less the boss dies once: coroutines stop, the manager is told, and every other
	/// target recomputes its slot.
	/// </summary>
	public void OnDamage(float in_damage, float in_score){
		if(_state == EnemyState.eDead){
			return;
		}
		
		_energy -= in_damage;
		_energy = Mathf.Max(_energy,0);
		UIManager.instanse.ShowDamage(Mathf.FloorToInt(in_damage), _transform.position + new Vector3(Random.Range(-0.3f,0.3f),Random.Range(0.3f,0.6f),-0.5f));
		if(EnemyManager.instanse._targetEnemy.Count > 0 && 
			EnemyManager.instanse._targetEnemy[0] == this){
			EnemyManager.instanse.UpdataGauge(_energy/data._startEnergy);
		}
		
		if(_energy <= 0.1f){
			if(_state != EnemyState.eDead){
				wait_cherry = true;
				StopAllCoroutines();
				_state = EnemyState.eDead;
				EnemyManager.instanse.DeadEnemy(this);
				StartCoroutine(ActionDead());
				
				foreach(Boss e in EnemyManager.instanse._targetEnemy){
					if(e != this)
						e.RefleshMoveFront();
				}
			}
		}else{
			if(_state == EnemyState.eAppear){
				return;
			}
			if(_state == EnemyState.eMoveFront){
				return;
			}
			// Outside the damage state a fresh ActionDamage replaces whatever is running; already
			// in it, the damage clip just restarts at once.
			if(_state != EnemyState.eDamage){
				StopAllCoroutines();
				StartCoroutine(ActionDamage());
			}else{
				if(_state == EnemyState.eDamage){
					_animation.PlayQueued("boss damage",QueueMode.PlayNow);
				}
			}
		}
	}
	
	/// <summary>
	/// The slot is this boss's index in the target list, or the list's count if it is absent. Only
	/// a changed slot interrupts the current action and walks the boss to its new place; dead,
	/// appearing and already-moving bosses are skipped.
	/// </summary>
	public void RefleshMoveFront(){
		if(_state == EnemyState.eDead)
			return;
		if(_state == EnemyState.eAppear)
			return;
		if(_state == EnemyState.eMoveFront)
			return;
		int i = 0;
		foreach(Boss e in EnemyManager.instanse._targetEnemy){
			if(e == this)
				break;
			i++;
		}
		if(_frontPos != i){
			_frontPos = i;
			StopAllCoroutines();
			_state = EnemyState.eMoveFront;
			StartCoroutine(ActionMoveFront());
		}
	}
	
	public void OnAppear(){
		_state = EnemyState.eAppear;
		StartCoroutine(ActionAppear());
	}
	
	public void SetColor(Color in_color){
		_model.renderer.material.color = in_color;
	}
	
	IEnumerator ActionMoveFront(){
		_state = EnemyState.eMoveFront;
		_animation.Play("boss walk");
		
		_tweenPos.from = _transform.localPosition;
		// Each slot steps right, up and back, e.g. slot 0 is (150, 702, 368) and slot 1 is (280,
		// 717, 398).
		_tweenPos.to = new Vector3(150+130*_frontPos,702+15*_frontPos,368+30*_frontPos);
		_tweenPos.Reset();
		_tweenPos.Play(true);
		
		// Polls until the tween component is no longer enabled, which ends the walk.
		while(_tweenPos.enabled){
			yield return null;
		}
		
		if(EnemyManager.instanse._targetEnemy.Count > 0 && EnemyManager.instanse._targetEnemy[0] == this){
			EnemyManager.instanse.ShowGauge();
			EnemyManager.instanse.UpdataGauge(_energy/data._startEnergy);
		}
		StartCoroutine(ActionIdle());
		yield return null;
	}
	
	IEnumerator ActionAppear(){
		_state = EnemyState.eAppear;
		_animation.Play("boss appear");
		
		AnimationState animationState = _animation["boss appear"];
		bool smokeMake = false;
		while(true){
			if(!_animation.isPlaying){
				if(EnemyManager.instanse._targetEnemy.Count > 0 && EnemyManager.instanse._targetEnemy[0] == this){
					EnemyManager.instanse.ShowGauge();
				}
				StartCoroutine(ActionIdle());
				break;
			}else{
				// smokeMake keeps the burst, the shake of both panels and the vibration to a
				// single time, 0.4 s into the appear clip.
				if(!smokeMake && animationState.time > 0.4f){
					Instantiate(EnemyManager.instanse._effectSmokeBurst,_transform.position,Quaternion.identity);
					smokeMake = true;
					{
						TweenNoise noise = EnemyManager.instanse._panelGame.GetComponent<TweenNoise>();
						noise.Play(true);
						noise.Reset();
					}
					{
						TweenNoise noise = BlockManager.instanse._panelBlock.GetComponent<TweenNoise>();
						noise.Play(true);
						noise.Reset();
					}
					if(Global._vibrate){
						Handheld.Vibrate();
					}
				}
				yield return null;
			}
		}
	}
	
	IEnumerator ActionIdle(){
		
		_state = EnemyState.eIdle;
		_animation.CrossFade("boss idle",0.3f);
		_attackDelta = Random.Range(data._attackDeltaMin,data._attackDeltaMax);
		while(true){
			yield return null;
			// The countdown only runs outside the tutorial and while the game is in play.
			if(!LevelManager._tutorial && GameManager.instanse.State == GameState.ePlay){
				_attackDelta -= Global._deltaTime;
				if(_state != EnemyState.eAttack){
					// && binds tighter than ||, so an attack starts when the delay runs out or,
					// early, when the board is settled and nearly stuck: at most one possible
					// match and at most six matchable blocks. A boss that is not first keeps
					// looping with its timer already spent.
					if(_attackDelta <= 0 ||
							BlockManager.instanse.call_UpdataCanPangCount == 0 &&
							BlockManager.instanse._canPangCount <= 1 &&
							BlockManager.instanse._canPangAllBlockCount <= 6){
						if(EnemyManager.instanse._targetEnemy.Count > 0 && EnemyManager.instanse._targetEnemy[0] == this){
							StartCoroutine(ActionAttack());
							break;
						}
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Tutorial attack on a fixed cell: recolors block (in_x, in_y) to a random type from 1 to 4,
	/// bumped by one if it equals the current type, then spawns the beam effect.
	/// </summary>
	IEnumerator ActionAttackTu(int in_x, int in_y){
		_state = EnemyState.eAttack;
		_animation.CrossFade("boss attack",0.2f);
		AnimationState animationState = _animation["boss attack"];
		animationState.speed = 1.3f;
		bool attack = false;
		while(true){
			if(!_animation.isPlaying){
				StartCoroutine(ActionIdle());
				break;
			}else{
				if(!attack && animationState.time > 0.6f){
					if(GameManager.instanse.State == GameState.ePlay){
						Global.AudioPlay(Global.instanse._audioEnemyHit0);
						
						Block block = BlockManager.instanse._block[in_x][in_y];
						BlockType type = (BlockType)Random.Range(1,5);
						if(type == block.Type){
							int nextType = (int)type; nextType++; type = (BlockType)nextType;
							if(nextType >= 6) type = (BlockType)Random.Range(1,4);
						}
						block.Type = type;
						
						attack = true;
						if(block != null){
							EffectEnemyAttack attackEffect = Instantiate(EnemyManager.instanse._objEffectAttack) as EffectEnemyAttack;
							attackEffect._startEnemy = this;
							attackEffect._targetBlock = block;
						}
					}
				}
				yield return null;
			}
		}
	} 
	
	IEnumerator ActionAttack(){
		_state = EnemyState.eAttack;
		_animation.CrossFade("boss attack",0.2f);
		AnimationState animationState = _animation["boss attack"];
		animationState.speed = 1.3f;
		bool attack = false;
		while(true){
			// Ends when the clip time reaches its length rather than on isPlaying, then goes back
			// to idle.
			if(animationState.time >= animationState.length){
				StartCoroutine(ActionIdle());
				break;
			}else{
				// The strike comes once, past 0.6 s and only while the board is not mid-update;
				// attack is set even if no block was found, so one swing never strikes twice.
				if(BlockManager.instanse.call_UpdataCanPangCount == 0 && !attack && animationState.time > 0.6f){
					if(GameManager.instanse.State == GameState.ePlay){
						Global.AudioPlay(Global.instanse._audioEnemyHit0);
						
						Block block = null;
						// With at most one possible match left, the chosen block is counted as
						// adding one match and three matchable blocks.
						if(BlockManager.instanse._canPangCount <= 1){
							block = BlockManager.instanse.FindAttaktBlock_forPang();
							if(block != null){
								BlockManager.instanse._canPangCount++;
								BlockManager.instanse._canPangAllBlockCount += 3;
							}
						}else{
							if(BlockManager.instanse._canPangCount <= 2 && BlockManager.instanse._canPangAllBlockCount <= 6){
								block = BlockManager.instanse.FindAttaktBlock(true);
							}else{
								block = BlockManager.instanse.FindAttaktBlock(false);
							}
							if(block != null){
								// Stone comes first while fewer than two stones are out and
								// charges remain, then ice under the same limit, otherwise a
								// recolor. Changing a block flagged as part of a possible match
								// takes one match and three blocks off the counts.
								if(EnemyManager._stoneCount < 2 && _attackStone > 0){
									block.Type = BlockType.blockStone;
									EnemyManager._stoneCount++;
									if(block._canPangFlag > 0){
										BlockManager.instanse._canPangCount -= 1;
										BlockManager.instanse._canPangAllBlockCount -= 3;
									}
									_attackStone--;
								}
								else if(EnemyManager._iceCount < 2 && _attackIce > 0){
									block.SetIce();
									if(block._canPangFlag > 0){
										BlockManager.instanse._canPangCount -= 1;
										BlockManager.instanse._canPangAllBlockCount -= 3;
									}
									_attackIce--;
								}else{
									BlockType type = (BlockType)Random.Range(1,5);
									if(Global._itemRemoveColor || Global.craditGame){
										type = (BlockType)Random.Range(1,4);
									}
									// A roll equal to the current type is bumped by one, e.g. 2
									// becomes 3; reaching 5 (with Global._itemRemoveColor or
									// Global.craditGame) or 6 (otherwise) wraps to blockA.
									if(type == block.Type){
										int nextType = (int)type; nextType++; 
										if(Global._itemRemoveColor || Global.craditGame){
											if(nextType >= 5) type = BlockType.blockA;
											else type = (BlockType)(nextType);
										}else{
											if(nextType >= 6) type = BlockType.blockA;
											else type = (BlockType)(nextType);
										}
									}
									block.Type = type;
									if(block._canPangFlag > 0){
										BlockManager.instanse._canPangCount -= 1;
										BlockManager.instanse._canPangAllBlockCount -= 3;
									}
								}
							}
						}
						
						if(block != null){
							EffectEnemyAttack attackEffect = null;
							// Stone and ice hits use the second effect prefab and flag which help
							// popup it raises when destroyed.
							if(block.Type == BlockType.blockStone || block._blockIce != null){
								attackEffect = Instantiate(EnemyManager.instanse._objEffectAttackB) as EffectEnemyAttack;
								if(block.Type == BlockType.blockStone){
									attackEffect.checkHelpStone = true;
								}else if(block._blockIce != null){
									attackEffect.checkHelpIce = true;
								}
							}else{
								attackEffect = Instantiate(EnemyManager.instanse._objEffectAttack) as EffectEnemyAttack;
							}
							attackEffect._startEnemy = this;
							attackEffect._targetBlock = block;
						}
						attack = true;
					}
				}
				yield return null;
			}
		}
	}
	
	public void PlayAttackTu(int in_x, int in_y){
		StartCoroutine(ActionAttackTu(in_x,in_y));
	} 
	
	IEnumerator ActionDamage(){
		_state = EnemyState.eDamage;
		_animation.Play("boss damage");
		while(true){
			if(!_animation.isPlaying){
				if(LevelManager._tutorial){
					StartCoroutine(ActionIdle());
				}else if(GameManager.instanse.State == GameState.ePlay && 
				   !LevelManager._tutorial && (data._attackByDamageRatio > Random.value || BlockManager.instanse._canPangCount <= 1)){
					StartCoroutine(ActionAttack());
				}else{
					StartCoroutine(ActionIdle());
				}
				break;
			}else{
				yield return null;
			}
		}
	}
	
	IEnumerator ActionDead(){
		_state = EnemyState.eDead;
		_animation.Stop();
		_rigidbody.isKinematic = false;
		if(_audioDamage != null){
			Global.AudioPlay(_audioDamage);
		}
		if(Global.instanse._soundEffect){
			EnemyManager.instanse.audio.Play();
		}
		Global._debugMonsterScore += data._score;
		++Global._bossKillCount;
		// The kill count is capped at the number of entries in Global's boss data.
		Global._bossKillCount = Mathf.Clamp(Global._bossKillCount,0,Global.instanse._bossData.Count);
		UIManager.instanse.AddScore(data._score,_transform.position+new Vector3(-0.3f,-0.4f,-2.2f),70);
		if(Random.value > 0.5f){
			_rigidbody.AddTorque(Vector3.forward*Random.Range(1.0f,2.0f));
		}else{
			_rigidbody.AddTorque(-Vector3.forward*Random.Range(1.0f,2.0f));
		}
		_rigidbody.AddForce(new Vector3(0,5,-4));
		// The first cherry drops 1 s after death, then one every 0.1 s; each waits one frame
		// before OnPang.
		int makeCherry = data._cherry;
		float timer = 1;
		// A fallback so the object is removed after 4 s even if the fall loop has not finished.
		Destroy(gameObject,4);
		while(true){
			timer -= Global._deltaTimeNoScale;
			if(makeCherry > 0 && timer <= 0){
				timer = 0.1f;
				makeCherry--;
				ItemCherry item = NGUITools.AddChild(BlockManager.instanse._panelBlock.gameObject,BlockManager.instanse._objItemCherry.gameObject).GetComponent<ItemCherry>();
				
				item._transform.position = _rigidbody.transform.position + Vector3.up * 0.4f;
				item._bigCherry = true;
				yield return null;
				item.OnPang();
			}
			// The loop ends only once the body is below y -3 and every cherry is out.
			if(_rigidbody.transform.position.y < -3 && makeCherry <= 0){
				Destroy(gameObject,1);
				break;
			}
			yield return null;
		}
		// wait_cherry, set in OnDamage at death, is cleared only here.
		wait_cherry = false;
	}
}
