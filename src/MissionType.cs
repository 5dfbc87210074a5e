/// <summary>
/// Values are fixed (0, 1, 10), so code or data storing the number must keep them.
/// </summary>
public enum MissionType
{
	eScore,				//일정스코어 획득
	eAllBossKill = 1,	//전체 보스 마리수 잡기
	eTargetBossKill = 10,//특정 보스 마리수 잡기
}
