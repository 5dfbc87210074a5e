/*
 * Plays rounds from the lobby or from Play.Round, then brings them to an end by setting
 * Global._leftGameTime to 0.1 and answering the windows that follow. Listen replaces the static
 * log with a fresh capture, so each test checks only the server lines printed after that point.
 * Wait<T> polls the engine's behaviours for the newest active one of a type. Server requests are
 * matched by their printed form: the script name, its arguments joined by commas, then the result
 * after the arrow. Dispose stops the host after every test.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>A round from the item shop to the result: items and the clover, animals and the friend's
/// animal against the bosses, Magic Seconds, the score report and the result, the shares.</summary>
[Collection("Engine")]
public class RoundTests : System.IDisposable
{
	/// <summary>
	/// xUnit builds a new instance for each test and disposes it afterwards, so the host is stopped
	/// after every test.
	/// </summary>
	public void Dispose() { Host.Stop(); }

	/// <summary>
	/// Static so the helpers and tests share one capture. Each Listen call replaces it.
	/// </summary>
	static List<string> log;

	/// <summary>What the game prints from now on (server commands, HSP, logs).</summary>
	static void Listen()
	{
		log = Play.Printed();
	}

	/// <summary>The newest live window (or other behaviour) of that type, once it has come in.</summary>
	static T Wait<T>(float seconds = 30) where T : MonoBehaviour
	{
		T found = null;
		// FindLast takes the newest match in the engine's list, and activeInHierarchy skips
		// inactive ones. The assignment inside the lambda keeps the match. If time runs out, found
		// stays null and the assert below fails.
		Engine.RunUntil(() => (found = (T)Engine.Behaviours().FindLast(b => b is T && b.gameObject.activeInHierarchy)) != null, seconds);
		Assert.NotNull(found);
		Engine.Run(0.5f);	// it comes in
		return found;
	}

	[Fact]
	public void ItemsChosenInTheShopGoWithTheCloverAndTheRoundStarts()
	{
		Play.Lobby("round");
		// A zero chance keeps a random item offer from opening over the item shop.
		Global.randomItemPro = 0;
		Listen();
		int cherries = Global._allCherryCount;
		// Clicking through OnClick runs whichever function the lobby gave the button, here the
		// item shop.
		UICamera.Click(ViewRank._instance._btnStart, "OnClick");
		Host.Command("wait 1");
		Host.Command("click ShopItem#3 BtnSelect");	// the time item
		int price = Global._itemCoin;
		Assert.True(price > 0);
		// The price is charged the moment the item is selected, before the round starts.
		Assert.Equal(cherries - price, Global._allCherryCount);
		Host.Command("click PopupItemShop BtnStart");
		Assert.True(Engine.RunUntil(() => GameManager.instanse != null && GameManager.instanse.State == GameState.ePlay, 30));
		// The request begins with the price and ends with item 3. The reply 1 is followed by 4
		// clovers left on both client and server member.
		Assert.Contains("[server] startgame_.php ," + price + ",0,2,,3 -> 1", log);
		Assert.Equal(4, Global._cloverCount);
		Assert.True(Global._itemGameTime);
		Assert.Equal(4, Play.Me().clover);
		Assert.Equal(cherries - price, Play.Me().coin);
	}

	[Fact]
	public void BelowTheShopLevelTheStartButtonSkipsTheShop()
	{
		Play.Lobby("round");
		// Setting the level one below the shop's opening level and reloading the lobby gives the
		// start button the BtnStart function.
		Global._level = Global._itemShopOpenlevel - 1;
		Play.Visit(10);
		Assert.Equal("BtnStart", ViewRank._instance._btnStart.functionName);
		Listen();
		UICamera.Click(ViewRank._instance._btnStart, "OnClick");
		Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "Game", 10));
		Assert.Null(PopupItemShop._instance);
		// No cherries are spent and no item ends the request.
		Assert.Contains("[server] startgame_.php ,0,0,2, -> 1", log);
	}

	[Fact]
	public void AStartTheServerRefusesLeavesTheLobbyTakingTapsAndStartsNoRound()
	{
		Play.Lobby("round");
		Global.randomItemPro = 0;
		// A name in Refused makes the server answer that script with 0.
		Host.Server.Refused.Add("startgame_.php");
		Listen();
		UICamera.Click(ViewRank._instance._btnStart, "OnClick");
		Host.Command("wait 1");
		Host.Command("click PopupItemShop BtnStart");
		Host.Command("wait 3");
		Assert.Contains(log, l => l.StartsWith("[server] startgame_.php ") && l.EndsWith(" -> 0"));
		// After the refusal, taps must be taken again, no FlyItem may remain and the scene stays
		// Menu.
		Assert.False(UICamera.inputLocked);
		Assert.Null(Engine.Behaviours().Find(b => b is FlyItem));
		Assert.Equal("Menu", Application.loadedLevelName);
	}

	[Fact]
	public void AnAnimalBlockCallsItsAnimalWhichRunsIntoTheBoss()
	{
		Play.Round("round");
		Animal animal = Animal._currentAnimal;
		// power is the animal's power less 1.2. The animal score must be power times
		// _animalAttackScore, cast to int: power 8.8 with a score of 10 gives 88.
		float power = Global.GetAnimalPower(animal._info) - 1.2f;
		Boss boss = EnemyManager.instanse._targetEnemy[0];
		float energy = boss._energy;
		// five animal blocks in flight at once: each one after the first flies faster, all arrive
		for (int x = 0; x < 5; x++)
		{
			// Block [x][0] for x from 0 to 4 is turned into the animal's type and set popping, so
			// five animal blocks fly at once.
			Block block = BlockManager.instanse._block[x][0];
			block.Type = animal._info._type;
			block.State = BlockState.eDeltaPang;
		}
		// Unity's == treats a destroyed object as null, so this wait ends when the animal is gone.
		Assert.True(Engine.RunUntil(() => animal == null, 10));
		Assert.Empty(AnimalBlock._animalBlockList);
		Assert.Equal((int)(power * Global._animalAttackScore), Global._debugAnimalScore);
		// The check is at least, not equal, since the blocks' own throws also take energy.
		Assert.True(energy - boss._energy >= power);
	}

	[Fact]
	public void AnAnimalsLeftoverPowerGoesOnToTheNextBossWhichWalksToTheFront()
	{
		Play.Round("round");
		Animal animal = Animal._currentAnimal;
		float power = Global.GetAnimalPower(animal._info) - 1.2f;
		Boss first = EnemyManager.instanse._targetEnemy[0];
		first._energy = Global.instanse.GetBlockPower() + 10;	// 10 left when the block's own throw has hit
		Block block = BlockManager.instanse._block[2][0];
		block.Type = animal._info._type;
		block.State = BlockState.eDeltaPang;
		Assert.True(Engine.RunUntil(() => animal == null, 10));
		// Exactly one boss has died.
		Assert.Equal(1, Global._bossKillCount);
		Boss next = EnemyManager.instanse._targetEnemy[0];
		Assert.NotEqual(first, next);
		// The next boss loses only the leftover, to one decimal place. With power 18, 10 ends the
		// first boss and 8 carries over, so the next has its start energy less 8.
		Assert.Equal(next.data._startEnergy - (power - 10), next._energy, 1);
		Host.Command("wait 3");
		// Three seconds on, the new boss stands at the front position.
		Assert.Equal(new Vector3(150, 702, 368), next.transform.localPosition);
	}

	[Fact]
	public void AFriendsAnimalHelpsAtTheEndAndIsThankedWithAClover()
	{
		Play.Lobby("round");
		Global.randomItemPro = 0;
		PlayerPrefs.SetInt("HelpFp", 1);
		int points = Global._FPoint;
		// BtnReady opens the item shop from the lobby.
		Host.Command("click ViewRank BtnReady");
		Host.Command("wait 1");
		Host.Command("click ShopItem#1 BtnSelect");
		// ShopItem#1 is paid in friend points, and _itemFPoint of them go at the tap.
		Assert.Equal(points - Global._itemFPoint, Global._FPoint);
		// The friend is read after selecting, for the clover and message checks at the end.
		GameScore friend = PopupItemShop._selectFriend;
		Host.Command("click PopupItemShop BtnStart");
		PopupFriendPoint call = Wait<PopupFriendPoint>();
		Host.Command("wait 3");
		Assert.Contains(friend._user._displayName + " came to help", Host.Show());
		UICamera.Click(call, "BtnYes");
		// a friend's help brings a random item offer more often: none is taken
		Assert.True(Engine.RunUntil(() => {
			foreach (MonoBehaviour b in Engine.Behaviours())
				if (b is PopupBase) UICamera.Click(b, "BtnClose");
			Engine.Run(0.5f);
			return GameManager.instanse.State == GameState.ePlay;
		}, 20));

		Listen();
		// With 0.1 left, the round ends within moments.
		Global._leftGameTime = 0.1f;
		Wait<PopupMessage>();
		Assert.True(Global._debugAnimalScore > 0);	// the friend's animal hit the boss
		Host.Command("click PopupMessage BtnYes");
		Host.Command("wait 0.1");
		// The thanks clover goes to the friend's member number with a count of 1.
		Assert.Contains("[server] sendclover.php ," + friend._user._memberNo + ",1 -> 1", log);
		// the LINE message goes to a friend who takes messages
		Assert.Equal(DataManager._instance.CanSendMessage(friend._user._mid), HSPStandIn.Sent.Exists(s => s.StartsWith("message to " + friend._user._mid)));
		Wait<PopupResult>();
	}

	[Fact]
	public void MagicSecondsBoughtWithGemsPlayOnForTheItemsSeconds()
	{
		Play.Round("round");
		Listen();
		Global._score = 900;
		// The best score is set 100 above what this round can total, with score, level bonus and
		// boss bonus, so the end is no new best.
		Global._bestScore = Global._score + PopupResult.GetLevelBunusScore() + EnemyManager.instanse.GetBossBonusScore() + 100;
		Global.bonusItemPro = 1;
		int gems = Global._gemCount, serverGems = Play.Me().jewel;
		Global._leftGameTime = 0.1f;
		UICamera.Click(Wait<PopupMagicSeconds>(), "BtnBuy");
		Host.Command("wait 0.1");
		// The item's cost in gems goes in the request. Client and server member both drop by it.
		Assert.Contains("[server] useitem.php ," + Global._bonusItemCost + ",J1 -> 1", log);
		Assert.Equal(gems - Global._bonusItemCost, Global._gemCount);
		Assert.Equal(serverGems - Global._bonusItemCost, Play.Me().jewel);
		Assert.True(Engine.RunUntil(() => GameManager.instanse.State == GameState.ePlay, 5));
		// The clock restarts at the item's seconds. It may already have run for up to a second by
		// the time it is read.
		Assert.InRange(Global._leftGameTime, LevelManager.instanse._gameEndTime_ItemSecond - 1, LevelManager.instanse._gameEndTime_ItemSecond);
		// once a round: the next end goes on to the result
		Wait<PopupResult>(20);
		// The second end goes to the result, and useitem.php appears only once.
		Assert.Single(log.FindAll(s => s.Contains("useitem.php")));
	}

	[Fact]
	public void TheEndReportsTheScoreUploadsTheResultAndALevelUpGoesOnToTheMenu()
	{
		Play.Round("round");
		Listen();
		Global._score = 5000;
		// The exp is one short of the level's requirement, so this round's gains level the player
		// up.
		Global._userExp = Global.instanse.GetExData() - 1;
		int level = Global._level, cherries = Play.Me().coin;
		Global._leftGameTime = 0.1f;
		PopupResult result = Wait<PopupResult>();
		Assert.Equal(PopupResult.TotalGetScore(), HSPStandIn.Current.week.score);
		// The upload begins with 0 and the round's cherries and ends with ,1,0,J1. The fields
		// between are not checked.
		Assert.Contains(log, s => s.StartsWith("[server] setresult_.php ,0," + Global._cherryCount + ",") && s.EndsWith(",1,0,J1 -> 1"));
		Assert.Equal(level + 1, Play.Me().lev);
		// The server coins grow by the round's cherries plus levelUpBonus.
		Assert.Equal(cherries + Global._cherryCount + ViewRank.levelUpBonus, Play.Me().coin);

		// the windows over it close, the cherries and the exp fly in (the level goes up), then its
		// close button takes taps again
		Assert.True(Engine.RunUntil(() => {
			foreach (MonoBehaviour b in Engine.Behaviours())
				if (b is PopupNewBestRecord || b is PopupTip) UICamera.Click(b, "BtnClose");
			Engine.Run(0.5f);
			// The close button's collider turning on marks that the result takes taps again.
			return result._CloseText.transform.parent.collider.enabled;
		}, 20));
		UICamera.Click(result, "BtnClose");
		Assert.True(Engine.RunUntil(() => PopupResult.instanse == null, 10));
		Assert.Equal(level + 1, Global._level);
		List<string> scenes = new List<string>();
		// The scene is recorded at each step, so LevelUp can be seen to come before Menu.
		Assert.True(Engine.RunUntil(() => { scenes.Add(Application.loadedLevelName); return scenes.Contains("Menu"); }, 10));
		Assert.Contains("LevelUp", scenes);
	}

	[Fact]
	public void AFailedScoreReportIsRetriedQuietlyTwiceThenAfterAsking()
	{
		Play.Round("round");
		Listen();
		// The first three score reports fail.
		HSPStandIn.ReportFailures = 3;
		Global._leftGameTime = 0.1f;
		Wait<PopupMessage>();
		// The first attempt and two quiet retries fail, giving three "not reported" lines, and no
		// result upload goes before the box. Yes then makes the fourth attempt, which succeeds.
		Assert.Equal(3, log.FindAll(s => s.Contains("not reported")).Count);
		Assert.DoesNotContain(log, s => s.Contains("setresult_.php"));
		Host.Command("click PopupMessage BtnYes");
		Wait<PopupResult>();
		Assert.Equal(PopupResult.TotalGetScore(), HSPStandIn.Current.week.score);
		Assert.Contains(log, s => s.StartsWith("[server] setresult_.php"));
	}

	[Fact]
	public void ANewBestAndANewMonsterAreCelebratedAndSharedOnTheTimeline()
	{
		Play.Round("round");
		Global._score = 5000;
		// One more kill than _bossKillLevel makes this round meet a new monster.
		Global._bossKillCount = Global._bossKillLevel + 1;
		int gems = Global._gemCount;
		Global._leftGameTime = 0.1f;
		UICamera.Click(Wait<PopupNewBestRecord>(), "BtnShare");
		UICamera.Click(Wait<PopupMessage>(), "BtnYes");
		Host.Command("wait 1");
		// The best score is formatted with N0 thousands separators, so 12345 reads 12,345 where
		// commas group digits.
		Assert.Contains(HSPStandIn.Sent, s => s.StartsWith("timeline 7000054:") && s.Contains("object=" + string.Format("{0:N0}", Global._bestScore)) && s.Contains(Global.timeLineAddress) && s.EndsWith("_101.png"));
		Host.Command("click PopupMessage BtnYes");
		Host.Command("click PopupNewBestRecord BtnClose");

		PopupMonsterNew monster = Wait<PopupMonsterNew>();
		// Meeting the new monster grants one gem.
		Assert.Equal(gems + 1, Global._gemCount);
		Assert.Equal(Global._gemCount, Play.Me().jewel);	// the server granted it too
		UICamera.Click(monster, "BtnShare");
		UICamera.Click(Wait<PopupMessage>(), "BtnYes");
		Host.Command("wait 1");
		// The kill count padded to three digits names the image, so 7 kills give _007.png.
		string image = string.Format("_{0:D3}.png", Global._bossKillCount);
		Assert.Contains(HSPStandIn.Sent, s => s.StartsWith("timeline 7000066:") && s.Contains(Global.timeLineAddress) && s.EndsWith(image));
	}
}
