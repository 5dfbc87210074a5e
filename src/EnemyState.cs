/// <summary>
/// Enemy lifecycle states valued 0 to 6; eNone is the zero default.
/// </summary>
public enum EnemyState
{
	eNone, eAppear, eMoveFront, eIdle, eDamage, eAttack, eDead, 
}
