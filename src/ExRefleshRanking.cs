/// <summary>
/// Ranking callback that, on success, copies each received score's extra data onto the GameScore
/// with the same member number, in both DataManager's _gameScoreListAll and _gameScoreList. A
/// failed result changes nothing, and scores whose member is in neither list are skipped.
/// </summary>
public class ExRefleshRanking : HSPRanking.HSPQueryScoresByScopeCB
{
        public ExRefleshRanking()
        {
        }

        public void OnScoresReceive(HSPScore myScore, System.Collections.Generic.List<HSPScore> scores, HSPResult result)
        {
                if (result.IsSuccess())
                {
                        foreach (HSPScore score in scores)
                        {
                                long memberNo = score.GetMemberNo();
                                foreach (GameScore gameScore in DataManager._instance._gameScoreListAll)
                                {
                                        if (gameScore._user._memberNo == memberNo)
                                        {
                                                gameScore.SetExdataInfo(score.GetExtraData());

                                                // Only the first match in each list is updated, so a
                                                // duplicated member number leaves later entries
                                                // unchanged.
                                                break;
                                        }
                                }
                                foreach (GameScore gameScore in DataManager._instance._gameScoreList)
                                {
                                        if (gameScore._user._memberNo == memberNo)
                                        {
                                                gameScore.SetExdataInfo(score.GetExtraData());

                                                break;
                                        }
                                }
                        }
                }
        }
}
