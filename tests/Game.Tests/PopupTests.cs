/*
 * Works the lobby's windows as a player's taps do. Each test reaches the lobby through Play.Lobby
 * on the "popups" folder, sends click, wait and key commands to Host, and reads back statics,
 * printed server lines and Host.Show's text. PopupBase.sDepthCount serves as the count of windows
 * open. The wait of a second or two after a tap lets a window finish coming or going before an
 * instance or the depth is checked. Several tests set Global counts directly to reach an
 * empty-balance branch. This class stops no host between tests.
 */
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>The windows TopUIManager opens, through the code that opens them, and the rules they rest on.</summary>
[Collection("Engine")]
public class PopupTests
{
	[Fact]
	public void OptionButtonOpensTheOptionsAndTheSoundToggleIsSaved()
	{
		Play.Lobby("popups");
		Host.Command("click ViewRank BtnOption");
		Host.Command("wait 1");
		Assert.NotNull(PopupOption._instance);
		Assert.Equal(1, PopupBase.sDepthCount);
		// The toggle is compared with whatever the saved options left, so the test holds for
		// either start value. For example, if effects were on, the tap turns them off and saves 0.
		bool was = Global.instanse._soundEffect;
		Host.Command("click PopupOption BtnEffect");
		Assert.Equal(!was, Global.instanse._soundEffect);
		Assert.Equal(was ? 0 : 1, SaveManager.GetInt("optionEff"));
		// the lobby buttons wait while a window is open
		Host.Command("click ViewRank BtnOption");
		Host.Command("wait 1");
		Assert.Equal(1, PopupBase.sDepthCount);
		Host.Command("click PopupOption BtnClose");
		Host.Command("wait 1");
		Assert.True(PopupOption._instance == null);
		Assert.Equal(0, PopupBase.sDepthCount);
	}

	[Fact]
	public void PurchaseInformationShowsPaidAndFreeBalances()
	{
		Play.Lobby("popups");
		Host.Command("click ViewRank BtnOption");
		Host.Command("wait 1");
		Host.Command("click PopupOption BtnProperty");
		Host.Command("wait 1");
		string shown = Host.Show();
		Assert.Contains("[PopupBuyInfo]", shown);
		Assert.Contains("Gems\\nCherries\\nClovers", shown);
		// nothing was bought through payment: all is free
		Assert.Contains("_textCount [UISysFontLabel \"0\\n0\\n0\"", shown);
		// The free column must show the client's own counts in the order of the headings checked
		// above: gems, cherries, then clovers.
		Assert.Contains(string.Format("_textCountFree [UISysFontLabel \"{0}\\n{1}\\n{2}\"", Global._gemCount, Global._allCherryCount, Global._cloverCount), shown);
	}

	[Fact]
	public void NoCloverLeadsThroughTheCloverShopToTheGemShopWhosePurchaseStaysUnpaid()
	{
		Play.Lobby("popups");
		// Only the client's count is zeroed, so the start button takes the empty-clover branch
		// whatever the server member holds.
		Global._cloverCount = 0;
		Host.Command("click ViewRank BtnStart");
		Host.Command("wait 1");
		Assert.Contains(Global.instanse.GetString(EString.eMessageBox_EmptyClover), Host.Show());
		Host.Command("click PopupMessage BtnYes");
		Host.Command("wait 1");
		Assert.NotNull(PopupCloverShop.instance);
		Assert.Equal(1, PopupBase.sDepthCount);

		// the gem shop closes the clover shop as it opens
		Host.Command("click PopupCloverShop BtnJewelry");
		Host.Command("wait 1");
		Assert.Null(PopupCloverShop.instance);
		Assert.NotNull(PopupJewelryShop.instance);
		Assert.Equal(1, PopupBase.sDepthCount);

		// The gem count is read just before the tap. Any credit from the purchase would show as a
		// difference after the two-second wait.
		int gems = Global._gemCount;
		Host.Command("click PopupJewelryShop BtnBuy1");
		Host.Command("wait 2");
		Assert.Equal(gems, Global._gemCount);
	}

	[Fact]
	public void TheMenusStartOpensTheItemShopOrWithNoCloverTheEmptyBox()
	{
		Play.Lobby("popups");
		// Capture begins only once the lobby is up, so the last check sees just what these two
		// taps printed.
		System.Collections.Generic.List<string> log = Play.Printed();
		// M_UIManager's start button is the menu's own, not ViewRank's, and must open the item
		// shop while clovers remain.
		Host.Command("click M_UIManager BtnStart");
		Host.Command("wait 1");
		Assert.NotNull(PopupItemShop._instance);
		Host.Command("click PopupItemShop BtnClose");
		Host.Command("wait 1");
		Global._cloverCount = 0;
		Host.Command("click M_UIManager BtnStart");
		Host.Command("wait 1");
		Assert.Null(PopupItemShop._instance);
		Assert.Contains(Global.instanse.GetString(EString.eMessageBox_EmptyClover), Host.Show());
		// Neither the full-clover start nor the empty one may print that a round couldn't be
		// started.
		Assert.DoesNotContain(log, l => l.Contains("couldn't be started"));
	}

	[Fact]
	public void TheCherryShopTradesGemsAtARateAndAPackBeyondTheGemsLeftOpensTheGemEmptyBox()
	{
		Play.Lobby("popups");
		System.Collections.Generic.List<string> log = Play.Printed();
		int gems = Global._gemCount, cherries = Global._allCherryCount;
		// a summon with too few cherries: the cherry-empty box's Yes opens the shop
		Global._allCherryCount = 0;
		// BtnUpgrade opens the upgrade shop, and its summon then meets the zeroed cherries.
		Host.Command("click ViewRank BtnUpgrade");
		Host.Command("wait 2");
		Host.Command("click PopupUpgradeShop BtnSummons");
		Host.Command("wait 1");
		Host.Command("click PopupMessage BtnYes");
		Host.Command("wait 1");
		Assert.NotNull(PopupCherryShop.instance);
		Assert.Contains("_bonusCount [UILabel \"BONUS + 5%\"]", Host.Show());
		// BtnBuy2 opens a confirmation box first; nothing is sent until its Yes.
		Host.Command("click PopupCherryShop BtnBuy2");
		Host.Command("wait 1");
		Assert.Contains(Global.instanse.GetString(EString.eMessageBox_BuyCherry), Host.Show());
		Host.Command("click PopupMessage BtnYes");
		Host.Command("wait 1");
		// The request carries the second pack's 10 gems and 10,500 cherries. The reply 1 is
		// followed by the client and the server member each moving by exactly those amounts.
		Assert.Contains("[server] buycherry.php ,10,10500,J1 -> 1", log);
		Assert.Equal(gems - 10, Global._gemCount);
		Assert.Equal(cherries + 10500, Global._allCherryCount);
		Assert.Equal(Global._gemCount, Play.Me().jewel);
		Assert.Equal(Global._allCherryCount, Play.Me().coin);
		Assert.Contains(Global.instanse.GetString(EString.eMessageBox_BuyEnd), Host.Show());
		Host.Command("click PopupMessage BtnYes");
		Host.Command("wait 1");

		// 20 gems for the third pack, 10 left
		Host.Command("click PopupCherryShop BtnBuy3");
		Host.Command("wait 1");
		Assert.Contains(Global.instanse.GetString(EString.eMessageBox_EmptyGem), Host.Show());
		// The third pack's tap raises the empty-gem box without a second buycherry request. The
		// server's gems stay where the first purchase left them.
		Assert.Single(log.FindAll(l => l.StartsWith("[server] buycherry.php")));
		Assert.Equal(gems - 10, Play.Me().jewel);
	}

	[Fact]
	public void TheCloverShopTradesGemsForItsOffer()
	{
		Play.Lobby("popups");
		int gems = Global._gemCount, clovers = Global._cloverCount;
		// BtnMax goes straight to the clover shop, with no empty-clover box first.
		Host.Command("click ViewRank BtnMax");
		Host.Command("wait 1");
		Host.Command("click PopupCloverShop BtnBuy1");
		Host.Command("wait 1");
		Assert.Contains(Global.instanse.GetString(EString.eMessageBox_BuyClover), Host.Show());
		Host.Command("click PopupMessage BtnYes");
		Host.Command("wait 1");
		// The first offer is 5 gems for 5 clovers. Client, server member and the shop's own label
		// must all agree on the new count.
		Assert.Equal(gems - 5, Global._gemCount);
		Assert.Equal(clovers + 5, Global._cloverCount);
		Assert.Equal(Global._gemCount, Play.Me().jewel);
		Assert.Equal(Global._cloverCount, Play.Me().clover);
		Assert.Contains("_cloverCount [UILabel \"" + (clovers + 5) + "\"]", Host.Show());
	}

	[Fact]
	public void TooFewGemsForAnAnimalOpenTheGemShop()
	{
		Play.Lobby("popups");
		Global._gemCount = 0;
		PopupAnimalDetail._selectIndex = 1;	// blockRabbit2, 10 gems
		// Opening the detail window directly skips the lobby path that picks an animal, which is
		// why the static index is set first.
		TopUIManager.instance.OpenAnimalDetailWindow();
		Host.Command("wait 1");
		Host.Command("click PopupAnimalDetail BtnBuy");
		Host.Command("wait 1");
		// The detail window closes before the empty-gem box opens, so the gem shop opened by Yes
		// is the only window and the depth ends at 1.
		Assert.True(PopupAnimalDetail._instance == null);
		Assert.Contains(Global.instanse.GetString(EString.eMessageBox_EmptyGem), Host.Show());
		Host.Command("click PopupMessage BtnYes");
		Host.Command("wait 1");
		Assert.NotNull(PopupJewelryShop.instance);
		Assert.Equal(1, PopupBase.sDepthCount);
	}

	[Fact]
	public void LastWeeksRankingListsTheFriendsAndTheLobbyGoesOnWhenItCloses()
	{
		// Play.Start is used instead of Play.Lobby because Lobby would close the ranking window.
		// This loop closes only notices.
		Play.Start("popups");
		Assert.True(Engine.RunUntil(() => {
			if (PopupNotice.instance != null) UICamera.Click(PopupNotice.instance, "BtnClose");
			Engine.Run(0.5f);
			return PopupLastWeekRanking.instance != null;
		}, 60));
		Host.Command("wait 1");
		Transform grid = PopupLastWeekRanking.instance._grid.transform;
		// The grid holds one row for each entry in last week's scores.
		Assert.Equal(DataManager._instance._gameLastScore.Count, grid.childCount);
		LastRankItem top = grid.GetChild(0).GetComponent<LastRankItem>();
		Assert.Equal("1", top.textGrade.text);
		Assert.Equal("1st", top.textureMedal.spriteName);
		// The second row sits at x 0, 130 units below the first.
		Assert.Equal(new Vector3(0, -130, 0), grid.GetChild(1).localPosition);	// a column
		// _end stays false while the window is open and turns true when it closes.
		Assert.False(PopupLastWeekRanking._end);
		Host.Command("click PopupLastWeekRanking BtnClose");
		Host.Command("wait 1");
		Assert.True(PopupLastWeekRanking._end);
		Assert.Null(PopupLastWeekRanking.instance);
	}

	[Fact]
	public void CompletedMissionOffersTheBonusStage()
	{
		Play.Lobby("popups");
		// as ViewRank does when setdm.php reports the mission done
		TopUIManager.instance.OpenPopupMissionComplete().GetComponent<PopupDailyComplete>();
		Host.Command("wait 1");
		Assert.Contains(Global.instanse.GetString(EString.eMissionComplete), Host.Show());
		// The bonus-stage flag is checked straight after the tap, before any wait. The Game scene
		// then loads with no window left open.
		Host.Command("click PopupDailyComplete BtnYes");
		Assert.True(Global.instanse._bonusStage);
		Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "Game", 10));
		Assert.Equal(0, PopupBase.sDepthCount);
	}

	[Fact]
	public void BackKeyAsksOnceAndYesQuits()
	{
		Play.Lobby("popups");
		// The first escape opens the exit box. The second, a second later, must not add another,
		// so the depth stays 1.
		Host.Command("key escape");
		Host.Command("wait 1");
		Host.Command("key escape");
		Host.Command("wait 1");
		Assert.True(PopupExit._show);
		Assert.Equal(1, PopupBase.sDepthCount);
		Host.Command("click PopupExit BtnClose");
		Host.Command("wait 1");
		Assert.False(PopupExit._show);
		Assert.Equal(0, PopupBase.sDepthCount);
		// The exit box's root must leave the shown scene, not just clear the _show flag.
		Assert.DoesNotContain("UIRootExit", Host.Show());

		Host.Command("key escape");
		Host.Command("wait 1");
		Host.Command("click PopupExit BtnYes");
		// The quit request is checked right after the tap, with no wait between.
		Assert.True(Engine.QuitRequested);
	}

	[Fact]
	public void GuestIsAskedToLogInWithLineBeforeInviting()
	{
		Play.Lobby("popups");
		// The client flag and HSPStandIn's login are both set to guest, so the invite check sees a
		// guest from both sides.
		DataManager._instance._isGuestLogin = true;
		HSPStandIn.Current.login = "guest";
		Host.Command("click ViewRank BtnInvite");
		Host.Command("wait 1");
		Assert.Null(PopupInvite.instance);
		Assert.Contains(Global.instanse.GetString(EString.eLineLogin), Host.Show());
		// mapped to LINE, the game starts again from the title
		Host.Command("click PopupMessage BtnYes");
		Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "Load", 5));
		// Yes changes the login held by HSPStandIn to "line" before the title loads again.
		Assert.Equal("line", HSPStandIn.Current.login);
	}

	[Fact]
	public void FirstGameRunsTheTutorialBoxByBoxAndThenTheClock()
	{
		// The second argument asks for a new member, whose first round opens with the tutorial.
		Play.Start("popups", true);
		Assert.True(Engine.RunUntil(() => GameManager.instanse != null && GameManager.instanse.State == GameState.ePlay, 30));
		Assert.True(LevelManager._tutorial);
		int boxes = 0;
		// The cap of 20 ends the loop if boxes keep coming. Exactly nine are expected.
		while (LevelManager._tutorial && boxes < 20)
		{
			Assert.True(Engine.RunUntil(() => PopupMessage.instance != null || !LevelManager._tutorial, 5));
			if (PopupMessage.instance == null) break;
			// Half a second lets the box come in before its Yes is tapped.
			Engine.Run(0.5f);
			float left = Global._leftGameTime;
			UICamera.Click(PopupMessage.instance, "BtnYes");
			Engine.Run(1f);
			// Across a box the clock must not move while the tutorial runs. After the last box
			// ends it, this check is skipped.
			if (LevelManager._tutorial) Assert.Equal(left, Global._leftGameTime);
			boxes++;
		}
		Assert.Equal(9, boxes);
		Assert.False(LevelManager._tutorial);
		float now = Global._leftGameTime;
		// Once the tutorial is over, one second of engine time must lower the time left.
		Engine.Run(1f);
		Assert.True(Global._leftGameTime < now);
	}

	[Fact]
	public void FreeDoubleRainbowTrialCostsNothingAndIsFreeOnlyOnce()
	{
		Play.Lobby("popups");
		int gems = Global._gemCount;
		// _free forces the free trial, whose art name freetrial_e then shows. BtnFree clears the
		// flag, so the next opening is not free.
		PopupDoubleRainbow._free = true;
		TopUIManager.instance.OpenPopupDoubleRainbow();
		Host.Command("wait 1");
		Assert.Contains("freetrial_e", Host.Show());
		Host.Command("click PopupDoubleRainbow BtnFree");
		Host.Command("wait 1");
		Assert.False(PopupDoubleRainbow._free);
		Assert.Equal(gems, Global._gemCount);
		Assert.Equal(0, PopupBase.sDepthCount);
	}

	[Fact]
	public void HideAllClosesEveryWindowAndResetsTheDepth()
	{
		Play.Lobby("popups");
		// Two message boxes opened one after the other stack to a depth of 2.
		TopUIManager.instance.OpenCherryEmpty();
		TopUIManager.instance.OpenGemEmpty();
		Host.Command("wait 1");
		Assert.Equal(2, PopupBase.sDepthCount);
		TopUIManager.instance.HideAll();
		Host.Command("wait 1");
		Assert.Equal(0, PopupBase.sDepthCount);
		Assert.DoesNotContain("PopupMessage", Host.Show());
		// a window leaving with its scene (PopupResult) does not count down
		GameObject window = TopUIManager.instance.OpenPopupHelp();
		Host.Command("wait 1");
		// The false argument is what keeps the count: the help window goes, but the depth stays at
		// the 1 its opening added.
		TopUIManager.instance.DestoryWindow(window, false);
		Assert.Equal(1, PopupBase.sDepthCount);
	}
}
