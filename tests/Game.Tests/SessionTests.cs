/*
 * Checks the game's start and session on one data folder. Dir is the same path
 * Play.Start("session") uses, so Again restarts on whatever that start left, while Play.Start and
 * Play.Lobby begin it fresh. FirstVisit answers the lobby's first-visit windows in turn: a notice,
 * then last week's ranking, then any message box with text. It records what it saw and stops when
 * the lobby's start work ends. Dispose stops the host and quiets the output after each test.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>Start-up and the session: boot, scene loading, errors, the version gate, background
/// and resume, clover refill, notices and the lobby's gifts.</summary>
[Collection("Engine")]
public class SessionTests : System.IDisposable
{
	/// <summary>
	/// Output is reset because several tests redirect it into their own list.
	/// </summary>
	public void Dispose() { Host.Stop(); Engine.Output = t => { }; }

	static readonly string Dir = Play.Folder("session");

	/// <summary>Starts again on the data folder the last start left (saved values kept).</summary>
	static void Again(SystemLanguage language = SystemLanguage.English)
	{
		Host.Start(Dir, false, language);
	}

	/// <summary>The lobby's first visit, its windows answered as a player does, until its start
	/// work ends; returns the notices (ids) and message boxes (texts) seen.</summary>
	static List<string> FirstVisit()
	{
		List<string> seen = new List<string>();
		Assert.True(Engine.RunUntil(() => {
			Engine.Run(0.5f);
			// the newest box
			PopupMessage box = (PopupMessage)Engine.Behaviours().FindLast(b => b is PopupMessage);
			if (PopupNotice.instance != null)
			{
				seen.Add(PopupNotice.instance._notice.id);
				UICamera.Click(PopupNotice.instance, "BtnClose");
				// An extra second after closing lets the notice go before the next pass looks
				// again.
				Engine.Run(1f);
			}
			else if (PopupLastWeekRanking.instance != null) UICamera.Click(PopupLastWeekRanking.instance, "BtnClose");
			else if (box != null && box._text.Text.Length > 0) { seen.Add(box._text.Text); UICamera.Click(box, "BtnYes"); }
			return ViewRank._instance != null && ViewRank.startWorkEnd;
		}, 90));
		return seen;
	}

	[Fact]
	public void BootReadsTheSavedOptionsAndFollowsOneFinger()
	{
		Play.Start("session");
		// Saved after a fresh start, so the boot in Again reads it: music off, effects still on.
		SaveManager.SetInt("optionBgm", 0);
		Again();
		Engine.Step();
		Assert.Equal("file:///" + Host.DataPath + "/", Global.localPath);
		Assert.False(Global.instanse._soundBgm);
		Assert.True(Global.instanse._soundEffect);

		Engine.Touch(new Vector3(100, 200, 0), TouchPhase.Began);
		Engine.Step();
		Engine.Touch(new Vector3(130, 260, 0), TouchPhase.Moved);
		Engine.Step();
		Assert.True(Global._touching);
		// From (100,200) to (130,260) the delta is (30,60).
		Assert.Equal(new Vector3(30, 60, 0), Global._mouseDeltaPos);
		// A step with no new touch keeps touching true.
		Engine.Step();
		Assert.True(Global._touching);
		Engine.Touch(new Vector3(140, 270, 0), TouchPhase.Ended);
		Engine.Step();
		// The end at (140,270) measures from the last point, giving (10,10). Touching clears one
		// step later.
		Assert.Equal(new Vector3(10, 10, 0), Global._mouseDeltaPos);
		Engine.Step();
		Assert.False(Global._touching);

		// another member logging in on this device after the first finds none of its saved values
		Assert.True(Engine.RunUntil(() => DataManager._instance != null && DataManager._instance._isMyProfileLoaded, 30));
		Again();
		// Raising the member number right after the restart makes a different member log in on
		// this device.
		HSPStandIn.Current.memberNo++;
		Assert.True(Engine.RunUntil(() => DataManager._instance != null && DataManager._instance._isMyProfileLoaded, 30));
		Assert.False(SaveManager.HasKey("optionBgm"));
	}

	[Fact]
	public void JapaneseReadsStringJAndEveryOtherLanguageStringE()
	{
		Play.Start("session");
		string english = Global.instanse.GetString(EString.eNotice_DontShow);
		Again(SystemLanguage.Japanese);
		Assert.NotEqual(english, Global.instanse.GetString(EString.eNotice_DontShow));
		Again((SystemLanguage)23);	// Korean
		Assert.Equal(english, Global.instanse.GetString(EString.eNotice_DontShow));
	}

	[Fact]
	public void TheRoundLoadsBehindATipAndTheLobbyWithoutOne()
	{
		Play.Lobby("session");
		// Read before loading, so the round can be shown to wait behind the tip for at least 2.5
		// seconds.
		float from = Time.time;
		Global.LoadingScene("Game");
		// The Empty scene comes between the lobby and the round, and the tip shows in it.
		Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "Empty", 5));
		Engine.Run(0.5f);
		PopupTipLoad tip = (PopupTipLoad)Engine.Behaviours().Find(b => b is PopupTipLoad);
		Assert.NotNull(tip);
		Assert.NotNull(tip._img.mainTexture);
		Assert.Contains("_text [UISysFontLabel \"" + tip._text.Text + "\"]", Host.Show());
		Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "Game", 10));
		Assert.True(Time.time - from >= 2.5f);
		Assert.True(Engine.RunUntil(() => Engine.Behaviours().Find(b => b is Loading) == null, 5));

		Global.LoadingScene("Menu");
		Engine.Step();
		// Loading the lobby shows no tip, even one step in.
		Assert.Null(Engine.Behaviours().Find(b => b is PopupTipLoad));
		Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "Menu", 5));
	}

	[Fact]
	public void EachOfTheFourTipsHasItsTextAndPicture()
	{
		Play.Lobby("session");
		HashSet<string> texts = new HashSet<string>();
		// Seeds 0 to 39 are tried until four different texts appear. A fixed seed makes each tip's
		// pick repeatable.
		for (int seed = 0; seed < 40 && texts.Count < 4; seed++)
		{
			Random.seed = seed;
			PopupTipLoad tip = ((GameObject)Object.Instantiate(Resources.Load("Prefab/PopupTipLoad"))).GetComponent<PopupTipLoad>();
			Engine.Step();
			Assert.NotNull(tip._img.mainTexture);
			texts.Add(tip._text.Text);
			Object.Destroy(tip.gameObject);
		}
		// The seed goes back to a time-based value, so later random draws in the run are not
		// fixed.
		Random.seed = System.Environment.TickCount;
		Assert.Equal(4, texts.Count);
	}

	[Fact]
	public void ATamperedCounterOpensTheErrorPopupAndLogsOut()
	{
		Play.Lobby("session");
		Assert.False(PopupError._show);
		// mLevel is a private static behind Global._level, reached by reflection.
		FieldInfo level = typeof(Global).GetField("mLevel", BindingFlags.NonPublic | BindingFlags.Static);
		int was = (int)level.GetValue(null);
		level.SetValue(null, was + 1);
		try
		{
			_ = Global._level;	// the next checked read finds the sum wrong
			Host.Command("wait 1");
			Assert.True(PopupError._show);
			Assert.Contains(Global.instanse.GetString(EString.eMessageBox_Error_INTERNAL_ERROR), Host.Show());
			Assert.Equal(HSPCore.HSPState.HSP_STATE_INVALID, HSPCore.GetInstance().GetState());
		}
		finally { level.SetValue(null, was); }
	}

	[Fact]
	public void ANewerAppVersionStopsLoadingOnAndroidAndOffersTheDownload()
	{
		Host.Start(Dir, true);
		List<string> printed = Play.Printed();
		Global.instanse.version = 0.001f;	// an older build than data0v's vG
		Assert.True(Engine.RunUntil(() => Engine.GuiShown.Contains("[Download New Version.]"), 30));
		Assert.Contains("[Exit.]", Engine.GuiShown);
		// Five more seconds show the Load scene stays put and no login request is sent.
		Engine.Run(5);
		Assert.Equal("Load", Application.loadedLevelName);
		Assert.False(DataManager._instance._isDataManagerInfoLoaded);
		Assert.DoesNotContain(printed, l => l.Contains("login.php"));
		Host.Command("gui Download New Version.");
		Engine.Step();
		// The download button opens a URL under apk/ ending in .apk.
		Assert.Contains(printed, l => l.StartsWith("[engine] OpenURL apk/") && l.EndsWith(".apk"));
		Host.Command("gui Exit.");
		Engine.Step();
		Assert.True(Engine.QuitRequested);

		// the gate is Android's only
		Host.Start(Dir, true, platform: RuntimePlatform.IPhonePlayer);
		Global.instanse.version = 0.001f;
		Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "Menu", 30));
	}

	[Fact]
	public void BackgroundSuspendsResumeLogsInAgainAndALongAbsenceReboots()
	{
		Play.Lobby("session");
		List<string> printed = Play.Printed();
		Host.Command("pause");
		// Pausing suspends HSP.
		Assert.Contains("[HSP] suspend", printed);
		Host.Command("resume");
		// Resuming drops the login at once. A second later it is back and the lobby was never
		// left.
		Assert.False(DataManager._instance._isMyLogin);
		Host.Command("wait 1");
		Assert.True(DataManager._instance._isMyLogin);
		Assert.Equal("Menu", Application.loadedLevelName);

		Host.Command("pause");
		// The clock is moved past focusReboot while paused, so the resume counts as a long absence
		// and goes back to Load.
		Global.ResetTime(Global.GetTime() + Global.focusReboot + 1);
		Host.Command("resume");
		Host.Command("wait 1");
		Assert.Equal("Load", Application.loadedLevelName);
		Assert.True(ViewLoad._buttonStart);
		Host.Command("click ViewLoad BtnStart");
		Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "Menu", 20));
	}

	[Fact]
	public void OverdueCloversRefillThroughTheServer()
	{
		Play.Start("session");
		GameServer.Member m = Play.Me();
		m.clover = 3;
		// With 3 clovers and a timestamp 800 before the server clock, the lobby's load refills 2,
		// reaching 5 and clearing the timestamp.
		m.cloverts = Host.Server.Clock() - 800;
		List<string> printed = Play.Printed();
		Assert.True(Engine.RunUntil(() => ViewRank._instance != null && Global._cloverCount == 5, 30));
		Assert.Contains(printed, l => l.Contains("refill.php ,2,0 -> 1"));
		Assert.Equal(5, m.clover);
		Assert.Equal(0, m.cloverts);
	}

	[Fact]
	public void ALifeDueEarlierKeepsItsProgressTowardTheNext()
	{
		Play.Lobby("session");
		GameServer.Member m = Play.Me();
		m.clover = Global._cloverCount = 1;
		// The timer is set 100 before now. One clover comes in and the next falls due
		// cloverReloadDelta after the old due time, not after now. With due at 1000 and a delta of
		// 600, the next is at 1600.
		int due = Global.GetTime() - 100;
		Global._cloverTimer = due;
		Host.Command("wait 1");
		Assert.Equal(2, Global._cloverCount);
		Assert.Equal(due + Global.cloverReloadDelta, Global._cloverTimer);
		Assert.Equal(due + Global.cloverReloadDelta, m.cloverts);
	}

	[Fact]
	public void TheNoticeShowsOnTheFirstVisitAndDontShowHoldsNextTime()
	{
		Play.Start("session");
		Assert.True(Engine.RunUntil(() => PopupNotice.instance != null, 30));
		Host.Command("wait 1");
		string shown = Host.Show();
		Assert.Contains("Welcome!", shown);
		Assert.Contains("Thank you for playing.", shown);
		Host.Command("click PopupNotice BtnCheck");
		Host.Command("click PopupNotice BtnClose");
		Host.Command("wait 1");
		Assert.Null(PopupNotice.instance);
		// BtnCheck stores a time past GetTime9() under the notice's key, and the next visit skips
		// that notice.
		Assert.True(SaveManager.GetInt("notice_notice0001") > Global.GetTime9());

		Again();
		Assert.DoesNotContain("notice0001", FirstVisit());
	}

	[Fact]
	public void TheBuiltInOpeningNoticeShowsOnlyBelowLevelThree()
	{
		Play.Start("session");
		// Level 2 brings the built-in opening notice first and the server's notice second.
		Play.Me().lev = 2;
		List<string> seen = FirstVisit();
		Assert.Equal("notice0527_e", seen[0]);
		Assert.Equal("notice0001", seen[1]);
		Play.Start("session");
		// The second fresh start leaves the member at the server's own level, which must hide the
		// opening notice.
		Assert.DoesNotContain("notice0527_e", FirstVisit());
	}

	[Fact]
	public void NoticePresentsAndLevelUpCherriesAreGivenAndTheFreeSummonCostsNothing()
	{
		Play.Start("session");
		Assert.True(Engine.RunUntil(() => DataManager._instance._isDataManagerInfoLoaded, 30));
		int now = Global.GetTime();
		// The second notice's presents: type 1 gives 3 gems, type 2 gives 500 cherries, and type
		// 100 gives the free summon. The expired item's 50 gems must not arrive.
		DataManager._instance.notice[1].item = new List<XML_NoticeItem> {
			new XML_NoticeItem { type = 1, count = 3, time = now - 60 },
			new XML_NoticeItem { type = 2, count = 500, time = now - 60 },
			new XML_NoticeItem { type = 100, count = 1, time = now - 60 },
			new XML_NoticeItem { type = 1, count = 50, time = now - 90000 } };	// its day is over
		ViewRank.levelUpBonus = 200;
		int gems = Global._gemCount, cherries = Global._allCherryCount;
		List<string> messages = FirstVisit();
		Assert.Equal(gems + 3, Global._gemCount);
		// The cherries rise by the 500 present plus the 200 levelUpBonus.
		Assert.Equal(cherries + 500 + 200, Global._allCherryCount);
		Assert.Contains(Global.instanse.GetString(EString.eEventPresent_Summon), messages);
		Assert.True(PopupUpgradeShop.freeSummon);
		Host.Command("wait 1");
		Assert.NotNull(PopupUpgradeShop._instance);

		int coin = Play.Me().coin;
		Host.Command("click PopupUpgradeShop BtnSummons");
		Host.Command("wait 5");
		Host.Command("click PopupAniSumm BtnOk");
		Host.Command("wait 1");
		Assert.Null(PopupAniSumm._instance);
		Assert.False(PopupUpgradeShop.freeSummon);
		// The free summon leaves the server's coins untouched and clears the free flag.
		Assert.Equal(coin, Play.Me().coin);
	}
}
