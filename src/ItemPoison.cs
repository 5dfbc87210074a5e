using UnityEngine;

/// <summary>
/// Poison from a POISON animal's hit: over a few seconds it deals `damage` in all to the boss at
/// the front, in equal ticks, scoring like the animal's own hit. It holds while the game is paused.
/// </summary>
public class ItemPoison : MonoBehaviour {
	[System.NonSerialized] public int damage;	// the animal's property power

	public int _tickCount = 5;
	public float _tickDelta = 0.5f;

	float _timer;
	int _ticks;

	void Update()
	{
		if(Global._gamePause)
			return;

		_timer += Global._deltaTime;
		if(_timer < _tickDelta)
			return;
		_timer -= _tickDelta;
		_ticks++;

		if(EnemyManager.instanse != null && EnemyManager.instanse._targetEnemy.Count > 0)
		{
			Boss boss = EnemyManager.instanse._targetEnemy[0];
			float hit = Mathf.Min((float)damage / _tickCount, boss._energy);
			if(hit > 0)
			{
				float score = (int)(hit * Global._animalAttackScore);
				Global._score += (int)score;
				boss.OnDamage(hit, score);
			}
		}

		if(_ticks >= _tickCount)
			Destroy(gameObject);
	}
}
