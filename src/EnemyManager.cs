/*
 * Holds per-boss settings and a singleton manager that spawns bosses one at a time, from Global's
 * boss list or, in credit mode, from its credit list. MakeBoss advances a 1-based index, builds
 * the boss from the prefab under the game panel and fills it from that entry. DeadEnemy removes a
 * boss and, once none remain, spawns the next one unless stopMakeBoss is set.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class BossData
{
	public Mesh		_mesh;
	[NonSerialized]
	public int		_score;
	public int		_startEnergy;					// スタート時のエネルギー量.
	[NonSerialized]
	public int		_cherry;
	[NonSerialized]
	public int		_attackStone;					// 石化のとき発生する石の数
	[NonSerialized]
	public int		_attackIce;						// 分裂したときに出来る新しい敵の数
	[NonSerialized]
	public float	_attackByDamageRatio = 0.5f;	// 攻撃した回数から攻撃発動率
	[NonSerialized]
	public float	_attackDeltaMin = 3.0f;			// 攻撃発動の最小デルタ
	[NonSerialized]
	public float	_attackDeltaMax = 5.0f;		// 攻撃発動の最大デルタ
}


public class EnemyManager : MonoBehaviour 
{
	public UIPanel				_panelGame;
	public static EnemyManager	instanse = null;
	public Boss					objEnemy;

	[NonSerialized]
	public List<Boss>			_targetEnemy = new List<Boss>();
	private Vector3				_enemySize = Vector3.one;

	public AudioClip audioMonsterDown;

	public EffectEnemyAttack	_objEffectAttack;
	public EffectEnemyAttack	_objEffectAttackB;

	public GameObject			_objEffectDamage0;

	[NonSerialized]
	public	Boss						_nextEnemy;
	public	UISlider			_enemyGauge;
	public GameObject		_effectSmokeBurst;
	[NonSerialized]
	public	int					indexCount;
	
	[NonSerialized]
	public bool	stopMakeBoss;

	public int GetBossBonusScore()
	{
		int ret = 0;
		// Sums each defeated boss's score times the bonus factor, truncating per boss: scores 100
		// and 250 with factor 0.5 give 50 + 125 = 175. _bossKillCount must not exceed the boss
		// list size, or the indexing throws.
		for(int i=0; i<Global._bossKillCount;i++)
		{
			ret += (int)(Global.instanse._bossData[i]._score * Global._bossBonusScore);
		}
		return ret;
	}

	void Awake()
	{
		instanse		= this;
		_enemySize	= objEnemy.transform.localScale;
		
		_enemyGauge.gameObject.SetActiveRecursively(false);
	}
	
	public static int _stoneCount;
	public static int _iceCount;
	
	void Start () 
	{
		_stoneCount = 0;
		_iceCount = 0;
	}
	
	public  void	DeadEnemy(Boss in_boss)
	{
		_targetEnemy.Remove(in_boss);
		
		_enemyGauge.gameObject.SetActiveRecursively(false);
		
		// 倒した時のスコア加算はboss側にて(瞬殺条件のときスコア計算が違うため)
		
				if(_targetEnemy.Count < 1 && !stopMakeBoss)
				{
					MakeBoss();
				}
	}

	public void	UpdataGauge(float in_gauge)
	{
		_enemyGauge.sliderValue = in_gauge;
	}
	
	public void	ShowGauge()
	{
		_enemyGauge.sliderValue = 1.0f;
		_enemyGauge.gameObject.SetActiveRecursively(true);
	}
	
	public void	MakeBoss()
	{
		// With indexCount at 0, the first call uses entry 0 and texture 001.
		indexCount++;
		
		if(Global.craditGame)
		{
			if(indexCount > Global.instanse._creditData.Length)
			{
				GameManager.instanse.EndCrerditGame();
				return;
			}
			indexCount = Mathf.Min(indexCount, Global.instanse._creditData.Length);
		}
		else
		{
			// Outside credit mode the index is capped, so after the last boss the final entry is
			// spawned again.
			indexCount = Mathf.Min(indexCount, Global.instanse._bossData.Count);
		}

		Boss boss = Instantiate(objEnemy) as Boss;
		Transform tra = boss.transform;
		tra.parent	= _panelGame.gameObject.transform;
		tra.localPosition = Vector3.zero;
		tra.localRotation = Quaternion.identity;
		tra.localScale = Vector3.one;


		// Index 7 gives "007", which is loaded as Texture/Boss/007, or as Texture/Boss/c007 in
		// credit mode.
		string textureName = string.Format("{0:D3}", indexCount);
		BossData data = null;
		if(Global.craditGame)
		{
			data = Global.instanse._creditData[indexCount-1];
			textureName = "c"+textureName;
		}
		else
			data = Global.instanse._bossData[indexCount-1];
		boss.data = data;
		boss._model.GetComponent<MeshFilter>().mesh = data._mesh;
		boss._model.renderer.material.mainTexture = Resources.Load("Texture/Boss/" + textureName ) as Texture;
		boss._energy = data._startEnergy;
		boss._attackStone = data._attackStone;
		boss._attackIce = data._attackIce;

		// Each boss already on the field shifts the new one: the first sits at (150, 702, 368) and
		// a second at (280, 717, 398).
		boss._transform.localPosition = new Vector3(150 + 130 * _targetEnemy.Count , 702 + 15 * _targetEnemy.Count , 368 + 30 * _targetEnemy.Count);
		boss._frontPos = _targetEnemy.Count;

		_targetEnemy.Add(boss);
		
		boss.OnAppear();
		
		if(Global.craditGame)
		{
			boss._audioDamage = Resources.Load("Audio/credit/p" + indexCount) as AudioClip;
		}
	}
	
	public void	CallFirstBoss()
	{
		MakeBoss();
	}
}
