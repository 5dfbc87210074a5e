/*
 * Walks the lobby's windows by clicking named buttons, then checks Global's static state, the
 * player record that Play.Me returns, and the server lines printed along the way. Lobby or
 * Play.Round starts a scene, and Lobby also stores Play.Printed in log. Sent filters log to lines
 * such as "[server] upatkb.php ,cost -> 1": the script, its arguments and the reply. Most tests
 * check cherries, gems, levels and slots both in Global and in Play.Me, so the two must agree.
 * Static state carries between tests, which run one at a time in the Engine collection, and
 * Dispose stops the host after each test.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>Credits, help and tips, the upgrade shop, the animals and their slots, the summer event and
/// the monster book, through the windows that open them.</summary>
[Collection("Engine")]
public class CollectionTests : System.IDisposable
{
	public void Dispose() { Host.Stop(); }

	/// <summary>
	/// Set only by Lobby. Tests that start with Play.Round, or that only call CheckJson, do not
	/// refresh it.
	/// </summary>
	static List<string> log;

	/// <summary>The lobby, then every printed line (the server's commands among them) kept.</summary>
	static void Lobby()
	{
		Play.Lobby("collection");
		log = Play.Printed();
	}

	static void Click(string target, string method, float wait = 1)
	{
		// Every click is followed by a wait (1 by default, 2 or 3 where a window or reply takes
		// longer), so the next assertion sees its result.
		Host.Command("click " + target + " " + method);
		Host.Command("wait " + wait);
	}

	/// <summary>
	/// Matches by prefix. Sent("") returns every server line, so Assert.Empty(Sent("")) means no
	/// server call was made, and Sent("addanib") would also catch addanib101 and addanibss.
	/// </summary>
	static List<string> Sent(string command) { return log.FindAll(l => l.StartsWith("[server] " + command)); }

	/// <summary>
	/// The tests pair Animal(0) with number 101, Animal(1) with 102 and Animal(3) with 104.
	/// </summary>
	static AnimalInfo Animal(int index) { return Global.instanse._animalLevelData[index]; }

	static void Shop()
	{
		Click("ViewRank", "BtnUpgrade", 2);
		Assert.NotNull(PopupUpgradeShop._instance);
	}

	/// <summary>Summons from the upgrade shop until the window's OK shows.</summary>
	static void Summon()
	{
		// Fails unless the summon window's OK button becomes active within the RunUntil bound.
		Click("PopupUpgradeShop", "BtnSummons");
		Assert.True(Engine.RunUntil(() => PopupAniSumm._instance._btnOk.active, 10));
	}

	/// <summary>The credits game from the options, with more credit bosses than bosses (each of
	/// that energy), playing.</summary>
	static void Credits(int more, int energy)
	{
		Lobby();
		// For example, Credits(1, 100) with ten bosses makes eleven credit bosses of 100 energy
		// each. The array is replaced before the options' credit button starts the game, and the
		// run waits for GameManager to reach ePlay.
		Global.instanse._creditData = new BossData[Global.instanse._bossData.Count + more];
		for (int i = 0; i < Global.instanse._creditData.Length; i++) Global.instanse._creditData[i] = new BossData { _startEnergy = energy };
		Click("ViewRank", "BtnOption");
		Click("PopupOption", "BtnCredit");
		Assert.True(Engine.RunUntil(() => GameManager.instanse != null && GameManager.instanse.State == GameState.ePlay, 20));
	}

	[Fact]
	public void CreditsGameWalksTheCreditBossesAndEndsInTheCreditsWindow()
	{
		Credits(1, 100);
		Host.Command("wait 1");
		Assert.Contains(Global.instanse.GetString(EString.eCreditHelp), Host.Show());
		Click("PopupMessage", "BtnYes");
		float left = Global._leftGameTime;
		List<string> bosses = new List<string>();
		// Each pass kills the current boss with its whole energy and records its texture, stopping
		// when the help window opens or after 20 bosses. The bosses must start at
		// Texture/Boss/c001, the clock must not run, closing the help must return to Menu, and no
		// server command may be sent.
		while (Global.craditGame && bosses.Count < 20)
		{
			Assert.True(Engine.RunUntil(() => EnemyManager.instanse._targetEnemy.Count > 0 || PopupHelp.instance != null, 20));
			if (PopupHelp.instance != null) break;
			Boss boss = EnemyManager.instanse._targetEnemy[0];
			bosses.Add(boss._model.renderer.material.mainTexture.name);
			boss.OnDamage(boss._energy, 0);
			Host.Command("wait 1");
		}
		Assert.Equal(Global.instanse._creditData.Length, bosses.Count);
		Assert.Equal("Texture/Boss/c001", bosses[0]);
		Assert.Equal(left, Global._leftGameTime);
		Assert.True(Engine.RunUntil(() => PopupHelp.instance != null, 10));
		Host.Command("wait 1");
		Assert.Contains("Texture/helpCredits", Host.Show());
		Assert.Contains(Global.instanse.GetString(EString.eCreditHelp), Host.Show());
		Click("PopupHelp", "BtnClose");
		Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "Menu", 20));
		Assert.False(Global.craditGame);
		Assert.Empty(Sent(""));
	}

	[Fact]
	public void AnAnimalPastTheBossListInTheCreditsCallsTheNextCreditBosses()
	{
		Credits(2, 10);
		Click("PopupMessage", "BtnYes");
		// Kills bosses until indexCount is one past the regular boss list, that is, into the extra
		// credit bosses of energy 10.
		while (EnemyManager.instanse.indexCount < Global.instanse._bossData.Count + 1)
		{
			Assert.True(Engine.RunUntil(() => EnemyManager.instanse._targetEnemy.Count > 0, 20));
			Boss boss = EnemyManager.instanse._targetEnemy[0];
			boss.OnDamage(boss._energy, 0);
			Host.Command("wait 1");
		}
		// the animal's power is above the last credit bosses' energy: it calls them in, and the credits end
		global::Animal animal = global::Animal._currentAnimal;
		// Giving (2, 0) the animal's type and marking it popping sets off the animal without a
		// chain. The round must then reach the credits help with no exception printed.
		Block block = BlockManager.instanse._block[2][0];
		block.Type = animal._info._type;
		block.State = BlockState.eDeltaPang;
		Assert.True(Engine.RunUntil(() => animal == null || animal._attack, 10));
		Assert.True(Engine.RunUntil(() => PopupHelp.instance != null, 10));
		Assert.DoesNotContain(log, l => l.StartsWith("[exception]"));
	}

	[Fact]
	public void TheFirstStoneAttackHoldsTheRoundForItsHelpOnce()
	{
		Play.Round("collection");
		// One stone attack on the first boss must bring up the stone help, which is stored in
		// PlayerPrefs as checkHelpStone = 1. The clock holds while the help is shown and runs
		// again after it closes.
		EnemyManager.instanse._targetEnemy[0]._attackStone = 1;
		Assert.True(Engine.RunUntil(() => PopupHelp.instance != null, 40));
		Host.Command("wait 1");
		Assert.Contains("Texture/helpStoneDes", Host.Show());
		Assert.Equal(1, PlayerPrefs.GetInt("checkHelpStone"));
		float left = Global._leftGameTime;
		Host.Command("wait 2");
		Assert.Equal(left, Global._leftGameTime);
		Click("PopupHelp", "BtnClose");
		Assert.Equal(GameState.ePlay, GameManager.instanse.State);
		Assert.True(Global._leftGameTime < left);
	}

	[Fact]
	public void AnEarlyResultShowsTheBlockUpgradeTip()
	{
		Play.Round("collection");
		Global._level = 2;
		Global._userUpgrade = 1;
		// Level 2 and attack block level 1 with no time left end the round at once. The loop
		// answers any message with Yes until a PopupTip exists. The tip must show ThrowShop/002,
		// the next level padded to three digits.
		Global._leftGameTime = 0;
		Assert.True(Engine.RunUntil(() => {
			if (PopupMessage.instance != null) UICamera.Click(PopupMessage.instance, "BtnYes");
			Engine.Run(0.5f);
			return Engine.Behaviours().Exists(b => b is PopupTip);
		}, 60));
		Host.Command("wait 1");
		string shown = Host.Show();
		Assert.Contains(Global.instanse.GetString(EString.eTip_BlockUpgrade), shown);
		Assert.Contains("Texture/ThrowShop/002", shown);
		Click("PopupTip", "BtnClose");
		Assert.DoesNotContain("PopupTip", Host.Show());

		// with no animal open yet the animal tip still comes, with its text
		foreach (AnimalInfo a in Global.instanse._animalLevelDataOrder) a._open = false;
		// OpenPopupTip returns the tip, whose type is set to AnimalBlock right away; with every
		// animal closed it must still show its text.
		TopUIManager.instance.OpenPopupTip()._type = TipType.AnimalBlock;
		Host.Command("wait 1");
		Assert.Contains(Global.instanse.GetString(EString.eTip_AnimalBlock), Host.Show());
	}

	// with its `?` help
	[Fact]
	public void UpgradingTheAttackBlockSpendsCherriesAndRaisesItsLevel()
	{
		Lobby();
		Shop();
		Click("PopupUpgradeShop", "BtnBlockUpgradeQuestion");
		Assert.Contains("Texture/helpBlock", Host.Show());
		Click("PopupHelp", "BtnClose");

		// Read before the click, so the command must carry the cost for the current level and the
		// reply 1. Cherries drop by that cost and the level rises by one, in Global and on the
		// server.
		int cherries = Global._allCherryCount, level = Global._userUpgrade, cost = Global.instanse.GetBlockCost();
		Click("PopupUpgradeShop", "BtnBlockUpgrade");
		Assert.Equal(new[] { "[server] upatkb.php ," + cost + " -> 1" }, Sent("upatkb"));
		Assert.Equal(cherries - cost, Global._allCherryCount);
		Assert.Equal(level + 1, Global._userUpgrade);
		Assert.Equal(Global._allCherryCount, Play.Me().coin);
		Assert.Equal(Global._userUpgrade, Play.Me().blev);
		string shown = Host.Show();
		Assert.Contains("ATTACK BLOCK  (" + (level + 1) + "/", shown);
		// Starting from level 1, the shop must read "(2/" and show ThrowShop/002, because {0:D3}
		// pads 2 to "002".
		Assert.Contains(string.Format("_imgInfo [UITexture Texture/ThrowShop/{0:D3}]", level + 1), shown);
	}

	[Fact]
	public void SummoningSpendsCherriesAndShowsTheNewAnimalsCard()
	{
		Lobby();
		Shop();
		int cherries = Global._allCherryCount;
		Summon();
		// The server line carries -1 and _summonsPrice. OK then opens the new animal's card, whose
		// name is EString 171 plus its index (172 for index 1) and whose level must match the
		// server record.
		Assert.Equal(new[] { "[server] getanib.php ,-1," + Global._summonsPrice + " -> 1" }, Sent("getanib"));
		Assert.Equal(cherries - Global._summonsPrice, Global._allCherryCount);
		Assert.Equal(Global._allCherryCount, Play.Me().coin);
		Click("PopupAniSumm", "BtnOk");
		int index = PopupAnimalDetail._selectIndex;
		Assert.Contains("_animalName [UILabel \"" + Global.instanse.GetString((EString)(171 + index)) + "\"]", Host.Show());
		Assert.Equal(Play.Me().GetAnimal((int)Animal(index)._type).upg, Animal(index)._upgrade);
	}

	[Fact]
	public void TheTutorialAndTheFreeSummonCostNoCherries()
	{
		Lobby();
		// a player who has no animal yet, sent by the lobby tutorial
		Play.Me().animals.RemoveAll(a => a.ano == (int)BlockType.blockRabbit1);
		Animal(0)._upgrade = 0;
		Animal(0)._slot = -1;
		Global._allCherryCount = 0;
		Global.instanse._tutorialAnimalBuy = true;
		TopUIManager.instance.OpenPopupTutorialMenu();
		Assert.True(Engine.RunUntil(() => {
			Engine.Run(0.5f);
			if (PopupMessage.instance != null) UICamera.Click(PopupMessage.instance, "BtnYes");
			return PopupUpgradeShop._instance != null;
		}, 10));
		Summon();
		// The tutorial summon goes out as addanib101 with 0. Animal(0) must get level 1 in slot 0
		// both locally and on the server, and the summon step counts as done once the card closes.
		Assert.Equal(new[] { "[server] addanib101.php ,0 -> 1" }, Sent("addanib101"));
		Assert.Equal(1, Animal(0)._upgrade);
		Assert.Equal(0, Animal(0)._slot);
		Assert.Equal(0, Play.Me().GetAnimal((int)BlockType.blockRabbit1).slot);
		Click("PopupAniSumm", "BtnOk");
		Click("PopupAnimalDetail", "BtnClose");
		Assert.True(TutorialMenu._endSummons);

		// a free summon (a notice's gift) once
		PopupUpgradeShop.freeSummon = true;
		// With freeSummon set, getanib goes out with price 0, cherries stay at 0, and the flag
		// clears after the card's OK.
		Summon();
		Assert.Contains("[server] getanib.php ,-1,0 -> 1", log);
		Assert.Equal(0, Global._allCherryCount);
		Click("PopupAniSumm", "BtnOk");
		Assert.False(PopupUpgradeShop.freeSummon);
	}

	[Fact]
	public void TooFewCherriesOrGemsSendNothingAndOpenTheEmptyWalletWindow()
	{
		Lobby();
		Shop();
		Global._allCherryCount = 0;
		Global._gemCount = 0;
		string cherry = Global.instanse.GetString(EString.eMessageBox_EmptyCherry);
		// With no cherries and no gems, block upgrade and summon show the empty-cherry message,
		// and the locked third slot shows the empty-gem one. No server line goes out and the slot
		// count stays 2.
		Click("PopupUpgradeShop", "BtnBlockUpgrade");
		Assert.Contains(cherry, Host.Show());
		Click("PopupMessage", "BtnClose");
		Click("PopupUpgradeShop", "BtnSummons");
		Assert.Contains(cherry, Host.Show());
		Click("PopupMessage", "BtnClose");
		Click("PopupUpgradeShop", "Btn3");	// the locked slot
		Click("PopupMessage", "BtnYes");
		Assert.Contains(Global.instanse.GetString(EString.eMessageBox_EmptyGem), Host.Show());
		Assert.Empty(Sent(""));
		Assert.Equal(2, Global._slotCount);

		// the server refusing a summon the game thought it could pay: nothing changes
		int cherries = Global._allCherryCount = Play.Me().coin;
		Play.Me().coin = 0;
		Click("PopupMessage", "BtnClose");
		Click("PopupUpgradeShop", "BtnSummons", 3);
		Assert.Equal(new[] { "[server] getanib.php ,-1," + Global._summonsPrice + " -> -2" }, Sent("getanib"));
		Assert.Equal(cherries, Global._allCherryCount);
	}

	[Fact]
	public void ASummonReplyThatDoesNotReadAsTheTypeIsDropped()
	{
		// True means the reply is dropped: a well-formed summon reply gives false, while null and
		// an ano that is not a number give true.
		Assert.False(CommandManager.CheckJson<Protocol_GetAnimal>("{\"ret\":1,\"ano\":102,\"upg\":1}"));
		Assert.True(CommandManager.CheckJson<Protocol_GetAnimal>(null));
		Assert.True(CommandManager.CheckJson<Protocol_GetAnimal>("{\"ret\":1,\"ano\":\"rabbit\"}"));
	}

	[Fact]
	public void TheAnimalListShowsEveryOpenAnimalAndOpensItsCard()
	{
		Lobby();
		Shop();
		Click("PopupUpgradeShop", "BtnList", 3);
		List<AnimalListItem> items = PopupAnimalList._instance._itemList_;
		// The list must hold every animal that is open or has been upgraded, and exactly two items
		// must be marked as in a slot.
		Assert.Equal(Global.instanse._animalLevelDataOrder.FindAll(a => a._open || a._upgrade > 0).Count, items.Count);
		Assert.Equal(items.Count, Engine.Behaviours().FindAll(b => b is AnimalListItem).Count);	// none on the pages
		Assert.Equal(2, items.FindAll(i => i._used != null).Count);	// the two animals in slots
		// While the list is open the shop sits at x 3000, and it must move back once the list
		// closes.
		Assert.Equal(3000, PopupUpgradeShop._instance.transform.localPosition.x);
		UICamera.Click(items[1], "BtnClick");
		Host.Command("wait 1");
		Assert.Equal(items[1]._index, PopupAnimalDetail._selectIndex);
		Assert.Contains("_animalName [UILabel \"" + items[1]._animalName.text + "\"]", Host.Show());
		Click("PopupAnimalDetail", "BtnClose");
		Click("PopupAnimalList", "BtnClose");
		Assert.NotEqual(3000, PopupUpgradeShop._instance.transform.localPosition.x);
	}

	[Fact]
	public void BuyingAnAnimalWithGemsAddsItToTheCollectionAndItsCardEquipsIt()
	{
		Lobby();
		Play.Me().jewel = Global._gemCount = 100;
		PopupAnimalDetail._selectIndex = 1;	// blockRabbit2
		// Buying sends buyanib with -1, 102 and J1, and subtracts the animal's _cost from gems,
		// which must match in Global and on the server. The animal must reach level 1.
		TopUIManager.instance.OpenAnimalDetailWindow();
		Host.Command("wait 1");
		int gems = Global._gemCount, cost = Animal(1)._cost;
		Click("PopupAnimalDetail", "BtnBuy");
		Click("PopupMessage", "BtnYes");
		Assert.Equal(new[] { "[server] buyanib.php ,-1,102,J1 -> 1" }, Sent("buyanib"));
		Assert.Equal(gems - cost, Global._gemCount);
		Assert.Equal(Global._gemCount, Play.Me().jewel);
		Assert.Equal(1, Animal(1)._upgrade);
		Assert.Equal(1, Play.Me().GetAnimal(102).upg);

		// the card's equip button is live now: the animal goes into a third slot bought there
		Assert.True(PopupAnimalDetail._instance._btnOk.collider.enabled);
		Click("PopupAnimalDetail", "BtnOk");
		Click("PopupEquip", "Btn3");
		Click("PopupMessage", "BtnYes");
		// Equipping into the third slot first buys it with addslot J1, then puts 102 at slot index
		// 2. Filtering on "slot" catches both commands in order.
		Assert.Equal(new[] { "[server] addslot.php ,J1 -> 1", "[server] slotanib.php ,102,2 -> 1" }, log.FindAll(l => l.Contains("slot")));
		Assert.Equal(3, Global._slotCount);
		Assert.Equal(2, Animal(1)._slot);
		Assert.Equal(2, Play.Me().GetAnimal(102).slot);
		Assert.Equal(Global._gemCount, Play.Me().jewel);
	}

	[Fact]
	public void SlotsTakeSwapAndReleaseAnimals()
	{
		Lobby();
		Shop();
		// Btn1 and Btn2 are slot indices 0 and 1. Mole 104 swaps into slot 0 in place of rabbit
		// 101, the rabbit moves to slot 1, and picking NONE sets the mole's slot to -1; the mini
		// list must then be closed.
		Click("PopupUpgradeShop", "Btn1");	// slot 0 holds the rabbit: the mole takes its place
		Click("AnimalListMiniItem#1", "BtnClick");
		Click("PopupUpgradeShop", "Btn2");	// slot 1 is empty now: the rabbit goes in
		Click("AnimalListMiniItem#2", "BtnClick");
		Click("PopupUpgradeShop", "Btn1");	// the last item is NONE
		Click("AnimalListMiniItem#3", "BtnClick");
		Assert.Equal(new[] { "[server] slotswapanib.php ,104,0,101 -> 1", "[server] slotanib.php ,101,1 -> 1", "[server] slotanib.php ,104,-1 -> 1" },
			log.FindAll(l => l.Contains("slot")));
		Assert.Equal(1, Animal(0)._slot);
		Assert.Equal(-1, Animal(3)._slot);
		Assert.Equal(1, Play.Me().GetAnimal(101).slot);
		Assert.Equal(-1, Play.Me().GetAnimal(104).slot);
		Assert.True(PopupAnimalListMini._instance == null);
	}

	[Fact]
	public void OpeningTheThirdSlotCostsGems()
	{
		Lobby();
		Play.Me().jewel = Global._gemCount = 100;
		Shop();
		// Read first because the confirmation must show this price, and addslot must send J1 with
		// it. Global and the server both end with 100 − price gems and 3 slots.
		int price = Global.GetSlotPrice();
		Click("PopupUpgradeShop", "Btn3");
		Assert.Contains("_textPrice [UILabel \"" + price + "\"]", Host.Show());
		Click("PopupMessage", "BtnYes");
		Assert.Equal(new[] { "[server] addslot.php ,J1," + price + " -> 1" }, Sent("addslot"));
		Assert.Equal(100 - price, Global._gemCount);
		Assert.Equal(Global._gemCount, Play.Me().jewel);
		Assert.Equal(3, Global._slotCount);
		Assert.Equal(3, Play.Me().scnt);
		Assert.Null(PopupMessage.instance);
	}

	[Fact]
	public void SummerEventStaysOffAndWhenOnTradesFriendPointsForItsAnimal()
	{
		Lobby();
		// With both event values at 0 there is no event window, and clicking its button opens
		// nothing, so sDepthCount stays 0.
		Assert.Equal(0, Global._summerEventRabbit + Global._summerEventBear);
		Assert.True(ViewRank._instance._fpAnimalEvent == null);
		Click("ViewRank", "BtnFpEvent");
		Assert.Equal(0, PopupBase.sDepthCount);

		// on, as a Japanese player sees it
		try
		{
			// Japanese with a rabbit price of 20 turns the event on. The trade sends addanibss
			// with 300 and 20, costs 20 friend points, and gives blockEventRabbit1 at level 1.
			Global.systemLanguage = SystemLanguage.Japanese;
			Global._summerEventRabbit = 20;
			int fp = Global._FPoint;
			Click("ViewRank", "BtnFpEvent", 2);
			Assert.Contains("_price [UILabel \"20\"]", Host.Show());
			Click("PopupFPAnimalEvent", "BtnBuy");
			Assert.Equal(new[] { "[server] addanibss.php ,300,20 -> 1" }, Sent("addanibss"));
			Assert.Equal(fp - 20, Global._FPoint);
			Assert.Equal(Global._FPoint, Play.Me().fp);
			Click("PopupMessage", "BtnYes");
			Assert.Equal(BlockType.blockEventRabbit1, Animal(PopupAnimalDetail._selectIndex)._type);
			Assert.Equal(1, Animal(PopupAnimalDetail._selectIndex)._upgrade);
			Assert.Equal(1, Play.Me().GetAnimal(300).upg);
		}
		finally
		{
			// Restored in finally because these fields are static and later tests in the
			// collection read them.
			Global.systemLanguage = SystemLanguage.English;
			Global._summerEventRabbit = 0;
		}
	}

	[Fact]
	public void TheMonsterBookOpensOnlyTheMonstersBeaten()
	{
		Lobby();
		Click("ItemRank#1", "BtnProfile");
		Click("PopupProfile", "BtnList", 2);
		List<MonoBehaviour> rows = Engine.Behaviours().FindAll(b => b is MonsterItem && b.gameObject.active);
		Assert.Equal(Global.instanse._bossData.Count, rows.Count);
		int killed = Global._bossKillLevel;
		// killed must leave both a beaten row and a locked one. Row killed has _index −1 and opens
		// nothing, while row killed − 1 opens the detail. For example, killed = 3 opens row 2,
		// showing Texture/Boss/003 and the name at EString 235 (233 + 3 − 1).
		Assert.InRange(killed, 1, rows.Count - 1);
		Assert.Equal(-1, ((MonsterItem)rows[killed])._index);
		UICamera.Click(rows[killed], "OnBtn");
		Host.Command("wait 1");
		Assert.DoesNotContain("PopupMonsterDetail", Host.Show());
		UICamera.Click(rows[killed - 1], "OnBtn");
		Host.Command("wait 1");
		string shown = Host.Show();
		Assert.Contains("PopupMonsterDetail", shown);
		Assert.Contains(string.Format("_texture [UITexture Texture/Boss/{0:D3}]", killed), shown);
		Assert.Contains("_animalName [UILabel \"" + Global.instanse.GetString((EString)(233 + killed - 1)) + "\"]", shown);
	}
}
