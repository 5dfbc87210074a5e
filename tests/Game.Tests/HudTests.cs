/*
 * Plays a round in the "hud" setup and drives its HUD, end and items by setting state directly,
 * then waiting so the game's own frame code reacts. Outcomes are read from Global counters and
 * from the text that Host.Show returns. Dispose stops the host after each test so the next one
 * starts anew.
 */
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>The round's HUD, its end and the in-game items, through the start and the code that calls them.</summary>
[Collection("Engine")]
public class HudTests : System.IDisposable
{
	public void Dispose() { Host.Stop(); }

	/// <summary>
	/// Any block serves, as the tests only need one that can hold an item and pop.
	/// </summary>
	static Block AnyBlock() { return BlockManager.instanse._block[3][2]; }

	/// <summary>
	/// Find gives null once no top-level object has that name, which the poison test uses to see
	/// its effect gone.
	/// </summary>
	static GameObject Root(string name) { return Engine.Roots().Find(go => go.name == name); }

	[Fact]
	public void ResumingTheAppPausesTheRoundAndContinueGoesOn()
	{
		Play.Round("hud");
		// Pause then resume stand for the app leaving the foreground and coming back; the resume
		// must open the pause window and stop the round.
		Host.Command("pause");
		Host.Command("resume");
		Host.Command("wait 1");
		Assert.Contains("PopupPause", Host.Show());
		Assert.Equal(GameState.eStop, GameManager.instanse.State);
		float left = Global._leftGameTime;
		Host.Command("resume");		// a second resume opens no second window
		Host.Command("wait 2");
		// Time left unchanged over two seconds shows the round stayed stopped.
		Assert.Equal(left, Global._leftGameTime);
		Assert.Single(System.Text.RegularExpressions.Regex.Matches(Host.Show(), @"\[PopupPause\]"));

		Host.Command("click PopupPause OnContinue");
		Host.Command("wait 1");
		Assert.DoesNotContain("PopupPause", Host.Show());
		Assert.Equal(GameState.ePlay, GameManager.instanse.State);
		// Less time left after Continue shows the clock runs again.
		Assert.True(Global._leftGameTime < left);
	}

	[Fact]
	public void ThePauseButtonOpensNothingOutsidePlay()
	{
		Play.Round("hud");
		// With the state forced to eEnd, the pause button must do nothing.
		GameManager.instanse.State = GameState.eEnd;
		Host.Command("click UIManager OnPause");
		Host.Command("wait 1");
		Assert.DoesNotContain("PopupPause", Host.Show());
	}

	[Fact]
	public void ACherryOnAPoppedBlockFliesToTheCounterAndCounts()
	{
		Play.Round("hud");
		Block block = AnyBlock();
		block.SetCherry();
		// Setting eDeltaPang pops the block; after 0.2 s the cherry is in flight (ItemCherry count
		// 1) but not counted, and after another second it has landed and the counter label shows
		// the round's total.
		block.State = BlockState.eDeltaPang;
		Host.Command("wait 0.2");
		Assert.Equal(1, ItemCherry._cherryCount);
		Assert.Equal(0, Global._cherryCount);
		Host.Command("wait 1");
		Assert.Equal(0, ItemCherry._cherryCount);
		Assert.Equal(Global._getCherryCount, Global._cherryCount);
		Assert.Contains("Cherry [UILabel \"" + Global._getCherryCount + "\"]", Host.Show());
	}

	[Fact]
	public void ABigCherryIsWorthMoreAndARemovedOneNothing()
	{
		Play.Round("hud");
		Block block = AnyBlock();
		block.SetCherry(true);
		block.State = BlockState.eDeltaPang;
		Block other = BlockManager.instanse._block[5][1];
		other.SetCherry();
		// The cherry removed before any pop adds nothing, so the total equals the big cherry's
		// worth alone, 10 here.
		other.RemoveCherry();
		Host.Command("wait 1.5");
		Assert.Equal(10, Global._getBlueberryCount);
		Assert.Equal(Global._getBlueberryCount, Global._cherryCount);
		Assert.Equal(0, ItemCherry._cherryCount);
	}

	[Fact]
	public void ATimeItemOnAPoppedBlockAddsItsSeconds()
	{
		Play.Round("hud");
		Block block = AnyBlock();
		block.SetItem();
		float left = Global._leftGameTime;
		block.State = BlockState.eDeltaPang;
		// The round clock keeps running during the wait, so the gain is a little under the 5
		// seconds the label shows.
		Host.Command("wait 0.2");
		Assert.InRange(Global._leftGameTime, left + 4.7f, left + 5f);
		Assert.Contains("[UILabel \"+5s\"]", Host.Show());
	}

	// an ice block's score through UIManager.AddScore
	[Fact]
	public void BreakingIceScoresAndTheScoreFloatsAway()
	{
		Play.Round("hud");
		int score = Global._score;
		Block block = AnyBlock();
		block.SetIce();
		Host.Command("wait 0.1");
		// The wait after SetIce lets the ice settle before it breaks; the score rises by iceScore
		// and a floating label shows it, gone after 1.5 s.
		block.PangIce();
		Host.Command("wait 0.1");
		Assert.Equal(score + Global.iceScore, Global._score);
		Assert.Contains("ScoreText(Clone) [UILabel \"2,000\"]", Host.Show());
		Host.Command("wait 1.5");
		Assert.DoesNotContain("ScoreText", Host.Show());
	}

	[Fact]
	public void APoisonAnimalsHitPoisonsTheFrontBossOverTime()
	{
		Play.Round("hud");
		Host.Command("wait 1");
		Boss boss = EnemyManager.instanse._targetEnemy[0];
		Animal animal = Animal._animalList[0];
		foreach (AnimalInfo info in Global.instanse._animalLevelData)
			if (info._property == AnimalProperty.POISON) { animal._info = info; break; }
		// Energy this high keeps the boss alive; the hit is what the collision takes at once, kept
		// apart from the poison's damage.
		boss._energy = 100000f;
		// A collider on the body gives OnTriggerEnter a part of the boss to hit.
		Collider part = boss._model.transform.FindChild("body").gameObject.AddComponent<BoxCollider>();
		animal.SendMessage("OnTriggerEnter", part);
		float hit = 100000f - boss._energy;
		ItemPoison poison = Root("EffectPoison(Clone)").GetComponent<ItemPoison>();
		Assert.Equal(animal._info._propertyPower, poison.damage);

		Host.Command("wait 1.1");
		// After 1.1 s some but not all of the poison has landed, each tick shown as damage divided
		// by _tickCount.
		Assert.True(100000f - boss._energy - hit < poison.damage);
		Assert.Contains("ScoreText(Clone) [UILabel \"" + poison.damage / poison._tickCount + "\"]", Host.Show());
		GameManager.instanse.State = GameState.eStop;	// paused: the poison waits
		float energy = boss._energy;
		Host.Command("wait 3");
		Assert.Equal(energy, boss._energy);
		GameManager.instanse.State = GameState.ePlay;
		Host.Command("wait 3");
		// In the end the boss has lost the hit plus the animal's full property power, to two
		// decimals, and the effect is gone.
		Assert.Equal(100000f - hit - animal._info._propertyPower, boss._energy, 2);
		Assert.Null(Root("EffectPoison(Clone)"));
	}

	[Fact]
	public void TheLastSecondsHurryAndTimesUpFinishesBeforeTheResult()
	{
		Play.Round("hud");
		// Four seconds left brings up the hurry label.
		Global._leftGameTime = 4f;
		Host.Command("wait 0.1");
		Assert.Contains("HurryUp [UILabel \"HURRY UP!\"]", Host.Show());
		// As time runs out the times-up label replaces the hurry one; popupEnd stays false until
		// it has played, about two seconds on.
		Global._leftGameTime = 0.1f;
		Host.Command("wait 0.5");
		Assert.False(TimesUp.popupEnd);
		string shown = Host.Show();
		Assert.Contains("TimesUp(Clone) [TimesUp] [UILabel \"TIME'S UP!\"]", shown);
		Assert.DoesNotContain("HURRY UP!", shown);
		Host.Command("wait 2");
		Assert.True(TimesUp.popupEnd);
		Assert.DoesNotContain("TimesUp", Host.Show());
	}

	[Fact]
	public void LeavingTheRoundEndsItsTutorial()
	{
		Play.Round("hud");
		LevelManager._tutorial = true;
		// Leaving for the Menu scene must clear the tutorial flag.
		Global.LoadingScene("Menu");
		Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "Menu", 10));
		Assert.False(LevelManager._tutorial);
	}

	[Fact]
	public void AskingAFriendForACloverSendsTheMessageAndTakesTheRowAway()
	{
		Play.Lobby("hud");
		Host.Command("open PopupRequest");
		Assert.True(Engine.RunUntil(() => PopupRequest.instance != null && PopupRequest.instance._grid.transform.childCount > 0, 5));
		RequestItem row = PopupRequest.instance._grid.transform.GetChild(0).GetComponent<RequestItem>();
		long friend = row._fsno;
		Host.Command("click RequestItem#1 BtnRequest");
		Host.Command("wait 1");
		Host.Command("click PopupMessage BtnYes");
		Host.Command("wait 1");
		Assert.Contains(HSPStandIn.Sent, s => s.Contains("asking you for a clover"));
		// The request stores a cooldown for that friend ending after the current time.
		Assert.True(SaveManager.GetInt("Request_" + friend) > Global.GetTime());
		// Unity's overloaded == makes a destroyed row compare equal to null, so this shows the row
		// was removed.
		Assert.True(row == null);
	}
}
