/// <summary>
/// Data loading stage markers valued 0 to 5, with eNone the default.
/// </summary>
public enum DataLoadState
{
    eNone, eHSPLogin, eHSPFriendsData, eHSPScoreData, eUpdataData, eUserInfo,
}
