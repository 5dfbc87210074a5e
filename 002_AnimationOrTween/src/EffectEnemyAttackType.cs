public enum EffectEnemyAttackType
{
	/// <summary>
	/// Two attack effect kinds, eLighting = 0 and eThunderbolt = 1.
	/// </summary>
	eLighting, eThunderbolt,			//벼락 친다
}
