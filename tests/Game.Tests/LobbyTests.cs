using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The lobby's social jobs: the weekly ranking, the daily mission and its bonus stage,
/// profiles, comments, clovers, invites and the review reward.</summary>
[Collection("Engine")]
public class LobbyTests : System.IDisposable
{
	public void Dispose() { Host.Stop(); Global.scene_levelUp = false; }

	static List<string> log = new List<string>();

	/// <summary>From here on what the game prints is kept in log.</summary>
	static void Listen() { log = Play.Printed(); }

	static void NoException() { Assert.DoesNotContain(log, l => l.StartsWith("[exception]")); }

	/// <summary>The live rows of that type in the grid, hidden ones too.</summary>
	static List<T> Rows<T>(UIGrid grid) where T : MonoBehaviour
	{
		return Engine.Behaviours().OfType<T>().Where(r => r.transform.parent == grid.transform).ToList();
	}

	static int Rows() { return Rows<ItemRank>(ViewRank._instance._grid).Count; }

	static ItemRank Row(long memberNo) { return Rows<ItemRank>(ViewRank._instance._grid).Find(r => r._profile._memberNo == memberNo); }

	[Fact]
	public void TheRankingShowsThePlayersPlaceAndScrollingUpBuildsTheHigherRows()
	{
		Play.Start("lobby");
		Listen();
		// six more friends ahead of the player (the friends are asked for after the login)
		for (int i = 0; i < 6; i++)
			HSPStandIn.Current.friends.Add(new HSPStandIn.Friend { mid = "U0000000000000000000000000000f20" + i, name = "Friend " + i, memberNo = 2000 + i,
				week = new HSPStandIn.Score { score = 1000 * (i + 1), extra = "a1010010" } });
		Assert.True(Engine.RunUntil(() => ViewRank._instance != null && Rows() > 0, 60));
		Host.Command("wait 1");
		// rows around the player's place (no score: last) first: grades 7..9, the player, a friend without a score
		Assert.Equal(5, Rows());
		Assert.Equal("-", Row(HSPStandIn.Current.memberNo).textGrade.text);
		Assert.Null(Row(1005));

		// scrolled up six rows, the six higher ones are built; rank 1 keeps its medal
		ViewRank._instance._gridTransform.GetComponent<UIDraggablePanel>().MoveRelative(Vector3.down * 130 * 6);
		Host.Command("wait 1");
		Assert.Equal(11, Rows());
		ItemRank top = Row(1005);
		Assert.Equal("1", top.textGrade.text);
		Assert.Equal("30,500", top.textScore.text);
		Assert.Equal("1st", top.textureMedal.spriteName);
		Assert.True(top.gameObject.activeInHierarchy);
		// the rows scrolled out of view hide, and show again when scrolled back
		ItemRank mine = Row(HSPStandIn.Current.memberNo);
		Assert.False(mine.gameObject.active);
		ViewRank._instance._gridTransform.GetComponent<UIDraggablePanel>().MoveRelative(Vector3.up * 130 * 6);
		Host.Command("wait 1");
		Assert.True(mine.gameObject.active);
		NoException();
	}

	[Fact]
	public void TheDaysMissionIsRolledAndItsCompletionReported()
	{
		Play.Lobby("lobby");
		Listen();
		GameServer.Member m = Play.Me();
		// the first visit of the day rolled a mission (setdm.php ",target*1000+type")
		Assert.True(Global._dailyMissionType >= 0);
		Assert.Equal(Global._dailyMissionTarget * 1000 + Global._dailyMissionType, m.dmtype);
		Assert.Equal(m.dmts, Global._dailyMissionTime);
		Host.Command("click ViewRank BtnMissionInfo");
		Host.Command("wait 1");
		Assert.Contains("DAILY MISSION", Host.Show());
		Host.Command("click PopupMessage BtnYes");
		Host.Command("wait 1");

		// done (as a round's result counts it): the next visit reports it and offers the bonus stage
		Global._dailyMissionCount = Global._dailyMissionTarget;
		Global.LoadingScene("Menu");
		Assert.True(Engine.RunUntil(() => Host.Show().Contains("[PopupDailyComplete]"), 30));
		Assert.Equal(-2, m.dmtype);
		Assert.Contains(log, l => l.StartsWith("[server] setdm.php ,-2 "));
		Assert.False(ViewRank.startWorkEnd);
		Host.Command("wait 1");
		Host.Command("click PopupDailyComplete BtnClose");
		Assert.True(Engine.RunUntil(() => ViewRank.startWorkEnd, 10));
		Assert.Equal(-2, Global._dailyMissionType);
		Assert.Equal(ViewRank.GetMissionString(), ViewRank._instance._dailyMission.Text);

		// with the server refusing, a new day's mission and a mission's completion: the lobby goes on
		Host.Server.Refused.Add("setdm.php");
		Global._dailyMissionTime = 0;	// a day long gone
		Play.Visit();
		Assert.Equal(-2, Global._dailyMissionType);
		Global._dailyMissionTime = m.dmts;	// today's
		Global._dailyMissionType = 0;
		Global._dailyMissionCount = Global._dailyMissionTarget = 1;
		Play.Visit();
		Assert.Equal(0, Global._dailyMissionType);
		Assert.Equal(2, log.FindAll(l => l.StartsWith("[server] setdm.php") && l.EndsWith(" -> 0")).Count);
		NoException();
	}


	[Fact]
	public void TheBonusStageRunsOutAndEndsInTheSpinWindowThenTheLobby()
	{
		Play.Lobby("lobby");
		Listen();
		int coins = Play.Me().coin;
		ViewRank._instance.PopupBonusStage();
		Assert.True(Engine.RunUntil(() => GameManager.instanse != null && GameManager.instanse.State == GameState.ePlay, 30));
		Assert.Contains("BonusStage", Host.Show());
		Assert.True(Engine.RunUntil(() => PopupItemSpin.instance != null, 60));
		Assert.False(Global.instanse._bonusStage);
		Host.Command("wait 1");
		Assert.Contains(Global.instanse.GetString(EString.eSpinInfo), Host.Show());
		Host.Command("click PopupItemSpin BtnClose");
		Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "Menu" && ViewRank.startWorkEnd, 30));
		// no result goes to the server for the bonus stage
		Assert.DoesNotContain(log, l => l.StartsWith("[server] setresult_.php"));
		Assert.Equal(coins, Play.Me().coin);
		NoException();
	}

	[Fact]
	public void AFriendsProfileShowsTheBestScoreAnimalAndLastMonster()
	{
		Play.Lobby("lobby");
		Listen();
		UICamera.Click(Row(1005), "BtnProfile");
		Host.Command("wait 1");
		string shown = Host.Show();
		Assert.Contains("[PopupProfile]", shown);
		Assert.Contains("\"41,200\"", shown);		// all-time best
		Assert.Contains("Texture/Animal/blockTiger1", shown);
		Assert.Contains("Texture/Boss/009", shown);
		Assert.Contains(Global.instanse.GetString(EString.eNameBossPig + 8), shown);
		Host.Command("click PopupProfile BtnOk");
		Host.Command("wait 1");
		Assert.DoesNotContain("[PopupProfile]", Host.Show());
		Assert.Equal(0, PopupBase.sDepthCount);
		NoException();
	}

	[Fact]
	public void ACommentTypedOnTheOwnRowGoesIntoTheRankingExtraData()
	{
		Play.Lobby("lobby");
		Listen();
		ItemRank mine = Row(HSPStandIn.Current.memberNo);
		Host.Command("type Hello there");
		Assert.EndsWith("Hello there", HSPStandIn.Current.week.extra);
		Assert.StartsWith("a", HSPStandIn.Current.week.extra);
		Assert.Equal("Hello there", mine.textMessage.Text);
		Assert.Equal("Top score!", Row(1005).textMessage.Text);
		// the same text again, or the placeholder, is not sent
		int reports = log.FindAll(l => l.StartsWith("[HSP] score 0 ")).Count;
		Host.Command("type Hello there");
		Host.Command("type " + mine.inputText.mDefaultText);
		Assert.Equal(reports, log.FindAll(l => l.StartsWith("[HSP] score 0 ")).Count);
		NoException();
		// a start on the same data folder shows it again
		Play.Lobby("lobby", false);
		Assert.Equal("Hello there", Row(HSPStandIn.Current.memberNo).textMessage.Text);
	}

	[Fact]
	public void ACloverSentToAFriendStartsAnHourCooldown()
	{
		Play.Lobby("lobby");
		Listen();
		Host.Server.Join(1002);
		ItemRank rabbit = Row(1002);
		UIButtonPoko button = rabbit.btnClover.GetComponent<UIButtonPoko>();
		UICamera.Click(button, "OnClick");
		Host.Command("wait 1");
		Host.Command("click PopupMessage BtnYes");
		Host.Command("wait 1");
		Assert.Single(Host.Server.Members[1002].messages);
		Assert.Contains(HSPStandIn.Sent, s => s.StartsWith("message to " + rabbit._mid));
		Assert.Equal("BtnTimer", button.functionName);
		Assert.Equal(Play.Me().fp, Global._FPoint);
		Assert.InRange(SaveManager.GetInt("Clover_1002") - Global.GetTime(), 3598, 3600);
		// during the hour the button shows the time left instead of sending
		UICamera.Click(button, "OnClick");
		Host.Command("wait 1");
		Assert.Equal(0, PopupBase.sDepthCount);
		Assert.Single(Host.Server.Members[1002].messages);
		NoException();
	}

	[Fact]
	public void TheServersCooldownHoldsWhenTheDeviceForgotItAndEndsAfterAnHour()
	{
		Play.Lobby("lobby");
		Host.Server.Join(1002);
		Host.Server.Call("sendclover.php", HSPStandIn.Current.memberNo, ",1002,0");
		// sent from another device: this one offers the clover, the server refuses and tells when
		ItemRank rabbit = Row(1002);
		UICamera.Click(rabbit, "BtnClover");
		Host.Command("wait 1");
		Host.Command("click PopupMessage BtnYes");
		Host.Command("wait 1");
		Assert.Contains(Global.instanse.GetString(EString.eMessageBox_CloverSendFail), Host.Show());
		Assert.Single(Host.Server.Members[1002].messages);
		Assert.Equal("BtnTimer", rabbit.btnClover.GetComponent<UIButtonPoko>().functionName);
		Host.Command("click PopupMessage BtnYes");
		Host.Command("wait 1");

		// an hour later the button sends again
		int later = Global.GetTime() + 3660;
		Global.ResetTime(later);
		Host.Server.Clock = () => later;
		Host.Command("wait 1");
		Assert.Equal("BtnClover", rabbit.btnClover.GetComponent<UIButtonPoko>().functionName);
		Assert.False(SaveManager.HasKey("Clover_1002"));
		UICamera.Click(rabbit, "BtnClover");
		Host.Command("wait 1");
		Host.Command("click PopupMessage BtnYes");
		Host.Command("wait 1");
		Assert.Equal(2, Host.Server.Members[1002].messages.Count);
	}

	[Fact]
	public void InvitingTheTenthFriendGivesCherriesAndTheFirstInviteAnimal()
	{
		Play.Lobby("lobby");
		Listen();
		GameServer.Member m = Play.Me();
		for (int i = 0; i < 9; i++) m.invites.Add("U00000000000000000000000000000e0" + i);
		int cherries = Global._allCherryCount;
		// with the invite list refused the friends to invite still show, and it is asked for again
		Host.Server.Refused.Add("listinvite.php");
		Host.Command("click ViewRank BtnInvite");
		Host.Command("wait 2");
		Assert.Equal(2, Rows<InviteItem>(PopupInvite.instance._grid).Count);
		Host.Server.Refused.Clear();
		Host.Command("click PopupInvite BtnClose");
		Host.Command("wait 1");
		Host.Command("click ViewRank BtnInvite");
		Host.Command("wait 2");
		Assert.Equal(9, PopupInvite.instance.inviteCount);
		Assert.Equal(2, Rows<InviteItem>(PopupInvite.instance._grid).Count);
		Host.Command("click InviteItem BtnInvite");
		Host.Command("wait 1");
		Host.Command("click PopupMessage BtnYes");
		Host.Command("wait 1");
		Assert.Equal(cherries + 1000, Global._allCherryCount);
		Assert.Equal(10, m.invites.Count);
		Assert.Contains(HSPStandIn.Sent, s => s.StartsWith("message to " + m.invites[9]));
		Assert.Equal(1, System.Array.Find(Global.instanse._animalLevelData, a => (int)a._type == 143)._upgrade);
		Assert.Contains("Texture/Animal/" + (BlockType)143, Host.Show());
		// the other friend is still to invite
		Assert.Single(Rows<InviteItem>(PopupInvite.instance._grid));
		Assert.DoesNotContain(Global.instanse.GetString(EString.eInvite_NoFriend), Host.Show());
		Assert.Equal(10, SaveManager.GetInt("Invite_List"));
		NoException();
	}

	[Fact]
	public void TheReviewOfferAtLevelFourRewardsOnceAndOpensTheStorePage()
	{
		Play.Lobby("lobby");
		Listen();
		int cherries = Global._allCherryCount, clovers = Global._cloverCount;
		Global._level = 4;
		Global.scene_levelUp = true;
		Global.LoadingScene("Menu");
		Assert.True(Engine.RunUntil(() => Host.Show().Contains("REVIEW EVENT"), 30));
		Host.Command("wait 1");
		Host.Command("click PopupMessage BtnYes");
		Assert.True(Engine.RunUntil(() => ViewRank.startWorkEnd, 10));
		Assert.Equal(cherries + 1500, Global._allCherryCount);
		Assert.Equal(clovers + 1, Global._cloverCount);
		Assert.Contains("[engine] OpenURL market://details?id=com.example.puzzlegame", log);
		// the offer does not come again
		Global._level = 21;
		Global.LoadingScene("Menu");
		Assert.True(Engine.RunUntil(() => !ViewRank.startWorkEnd, 10));
		Assert.True(Engine.RunUntil(() => ViewRank.startWorkEnd, 30));
		Assert.Single(log.FindAll(l => l.StartsWith("[server] addreview.php")));
		NoException();
	}
}
