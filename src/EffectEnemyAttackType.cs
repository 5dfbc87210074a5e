public enum EffectEnemyAttackType
{
	/// <summary>
	/// Attack effect kinds: eLighting = 0, eThunderbolt = 1 and eBall = 2.
	/// </summary>
	eLighting, eThunderbolt,			//벼락 친다
	eBall,						// = 2: the beam's start end travels from the boss to the block (EffectEnemyAttack.Update)
}
