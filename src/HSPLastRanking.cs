/*
 * Fills DataManager's _gameLastScore from a ranking query. On success, each received score becomes
 * a new GameScore with its grade, score and extra data, linked to the user in _gameScoreListAll
 * that has the same member number. Scores with no known member are dropped. The list is then
 * sorted with orderComparer and regraded 1, 2, 3… in sorted order, which replaces the received
 * grades. lastRanking is set whether or not the query succeeded.
 */
#pragma warning disable 219
#pragma warning disable 168

public class HSPLastRanking : HSPRanking.HSPQueryScoresByScopeCB
{
        public HSPLastRanking()
        {
        }

        public void OnScoresReceive(HSPScore myScore, System.Collections.Generic.List<HSPScore> scores, HSPResult result)
        {
                if (result.IsSuccess())
                {
                        foreach (HSPScore score in scores)
                        {
                                GameScore lastScore = new GameScore();

                                lastScore._user = null;
                                lastScore._grade = score.GetGrade();
                                lastScore._score = score.GetScore();
                                lastScore._comment = string.Empty;
                                lastScore._extraData = string.Empty;
                                lastScore._bestAnimal = BlockType.eNone;
                                lastScore._reveiveClover = true;
                                lastScore.SetExdataInfo(score.GetExtraData());
                                long memberNo = score.GetMemberNo();
                                foreach (GameScore gameScore in DataManager._instance._gameScoreListAll)
                                {
                                        // The loop has no break, so if a member number appears
                                        // more than once, the last match supplies the user.
                                        if (gameScore._user._memberNo == memberNo)
                                        {
                                                lastScore._user = gameScore._user;
                                        }
                                }
                                if (lastScore._user != null)
                                {
                                        DataManager._instance._gameLastScore.Add(lastScore);
                                }
                        }
                        // The sort and regrading cover the whole list, including any entries that
                        // were already in _gameLastScore before this call.
                        DataManager._instance._gameLastScore.Sort(DataManager._instance.orderComparer);
                        int grade = 1;
                        foreach (GameScore gameScore in DataManager._instance._gameLastScore)
                        {
                                gameScore._grade = grade;

                                grade = grade + 1;
                        }
                }

                DataManager._instance.lastRanking = true;
        }
}
