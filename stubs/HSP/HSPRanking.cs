// Stand-in for the HSP SDK: HSPRanking and HSPScore, the friend ranking of the settings' scores plus the scores the player reports.
using System.Collections.Generic;

public class HSPScore
{
	int grade;
	double score;
	string extraData;
	long memberNo;
	public HSPScore(int grade, double score, string extraData, long memberNo) { this.grade = grade; this.score = score; this.extraData = extraData ?? ""; this.memberNo = memberNo; }
	public int GetGrade() { return grade; }
	public double GetScore() { return score; }
	public string GetExtraData() { return extraData; }
	public long GetMemberNo() { return memberNo; }
}

public class HSPRanking
{
	public enum HSPRankingScope { HSP_RANK_SCOPE_FRIEND }
	public enum HSPRankingPeriod { HSP_RANK_PERIOD_CURRENT, HSP_RANK_PERIOD_ALL }

	public interface HSPLoadRankingCB { void OnRankingLoad(HSPRanking ranking, HSPResult result); }
	public interface HSPQueryScoresByScopeCB { void OnScoresReceive(HSPScore myScore, List<HSPScore> scores, HSPResult result); }
	public interface HSPReportRankingCB { void OnRankingReport(HSPResult result); }

	int gameNo, factor;

	public static void LoadRanking(int gameNo, int factor, HSPLoadRankingCB callback)
	{
		HSPRanking ranking = new HSPRanking();
		ranking.gameNo = gameNo; ranking.factor = factor;
		if (callback != null) HSPStandIn.Later(() => callback.OnRankingLoad(ranking, HSPResult.Success()));
	}

	// Keeps the player's score: this week's and the all-time score keep the larger one, the extra data is replaced
	// (a report of 0 only changes the extra data of an existing score).
	public static void ReportRankingScore(double score, int factor, string extraData, HSPReportRankingCB callback)
	{
		if (HSPStandIn.ReportFailures > 0)
		{
			HSPStandIn.ReportFailures--;
			HSPStandIn.Print("score " + score + " not reported (network)");
			if (callback != null) HSPStandIn.Later(() => callback.OnRankingReport(HSPResult.Fail(HSPResult.Code.HSP_ERROR_UNKNOWN, "network")));
			return;
		}
		HSPStandIn.Settings s = HSPStandIn.Current;
		s.week = Keep(s.week, score, extraData);
		s.allTime = Keep(s.allTime, score, extraData);
		HSPStandIn.SaveReports();
		HSPStandIn.Print("score " + score + " [" + extraData + "] member " + s.memberNo);
		if (callback != null) HSPStandIn.Later(() => callback.OnRankingReport(HSPResult.Success()));
	}
	static HSPStandIn.Score Keep(HSPStandIn.Score old, double score, string extra)
	{
		if (old == null) old = new HSPStandIn.Score();
		if (score > old.score) old.score = score;
		old.extra = extra ?? "";
		return old;
	}

	// scope FRIEND: the player and the friends with game accounts; index is the 1-based rank position.
	public void QueryScoresByScope(HSPRankingScope scope, HSPRankingPeriod period, int index, int count, HSPQueryScoresByScopeCB callback)
	{
		Answer(period == HSPRankingPeriod.HSP_RANK_PERIOD_ALL ? 2 : 0, null, index, count, callback);
	}
	// last week's scores
	public void QueryPreviousScoresByScope(HSPRankingScope scope, HSPRankingPeriod period, int index, int count, HSPQueryScoresByScopeCB callback)
	{
		Answer(1, null, index, count, callback);
	}
	// the scores of the given members only (grades stay those of the whole friend ranking)
	public void QueryScoresByScopeInMembers(List<long> memberNos, HSPRankingPeriod period, int index, int count, HSPQueryScoresByScopeCB callback)
	{
		Answer(period == HSPRankingPeriod.HSP_RANK_PERIOD_ALL ? 2 : 0, memberNos ?? new List<long>(), index, count, callback);
	}

	// which: 0 this week, 1 last week, 2 all time. Answers on the next frame with the scores as they are then.
	static void Answer(int which, List<long> members, int index, int count, HSPQueryScoresByScopeCB callback)
	{
		if (callback == null) return;
		HSPStandIn.Later(() => {
			List<HSPScore> all = Board(which);
			long me = HSPStandIn.Current.memberNo;
			HSPScore mine = all.Find(x => x.GetMemberNo() == me) ?? new HSPScore(0, 0, "", me);
			if (members != null) all = all.FindAll(x => members.Contains(x.GetMemberNo()));
			List<HSPScore> page = new List<HSPScore>();
			for (int i = System.Math.Max(index, 1) - 1; i < all.Count && page.Count < count; i++) page.Add(all[i]);
			callback.OnScoresReceive(mine, page, HSPResult.Success());
		});
	}
	static List<HSPScore> Board(int which)
	{
		HSPStandIn.Settings s = HSPStandIn.Current;
		List<KeyValuePair<long, HSPStandIn.Score>> list = new List<KeyValuePair<long, HSPStandIn.Score>>();
		HSPStandIn.Score own = Pick(which, s.week, s.lastWeek, s.allTime);
		if (own != null) list.Add(new KeyValuePair<long, HSPStandIn.Score>(s.memberNo, own));
		foreach (HSPStandIn.Friend f in s.friends)
		{
			HSPStandIn.Score sc = Pick(which, f.week, f.lastWeek, f.allTime);
			if (f.memberNo != -1 && sc != null) list.Add(new KeyValuePair<long, HSPStandIn.Score>(f.memberNo, sc));
		}
		list.Sort((a, b) => a.Value.score != b.Value.score ? b.Value.score.CompareTo(a.Value.score) : a.Key.CompareTo(b.Key));
		List<HSPScore> board = new List<HSPScore>();
		for (int i = 0; i < list.Count; i++)
		{
			int grade = i + 1;   // equal scores share a grade
			if (i > 0 && list[i].Value.score == list[i - 1].Value.score) grade = board[i - 1].GetGrade();
			board.Add(new HSPScore(grade, list[i].Value.score, list[i].Value.extra, list[i].Key));
		}
		return board;
	}
	static HSPStandIn.Score Pick(int which, HSPStandIn.Score week, HSPStandIn.Score lastWeek, HSPStandIn.Score allTime)
	{
		return which == 0 ? week : which == 1 ? lastWeek : allTime;
	}
}
