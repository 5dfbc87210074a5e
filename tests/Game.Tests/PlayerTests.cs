/*
 * Drives the game's start from the title scene to the lobby through Host and the engine clock. It
 * checks that values set on the server's member record reach Global and the lobby's top bar, and
 * that a new member goes through the Prologue scene into a round. Each test starts on a fresh data
 * folder and stops the host at its end.
 */
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>The start: from the title through login and data loading to the lobby.</summary>
[Collection("Engine")]
public class PlayerTests
{
	[Fact]
	public void StartLogsInAndReachesTheLobbyWithThePlayersValuesFromTheServer()
	{
		Host.Start(Play.Folder("player"), true);
		GameServer.Member m = Play.Me();
		// These are set while the Load scene is still showing, before any wait moves the clock on.
		// The login that follows therefore reads them. Clovers are left as the member already had
		// them, so they are compared as they stand.
		m.lev = 7; m.coin = 4321; m.jewel = 12; m.fp = 45; m.mlev = 2;
		Assert.Equal("Load", Application.loadedLevelName);

		Host.Command("wait 10");
		Assert.Equal("Menu", Application.loadedLevelName);
		Assert.True(DataManager._instance._isDataManagerInfoLoaded);
		Assert.Equal(7, Global._level);
		Assert.Equal(4321, Global._allCherryCount);
		Assert.Equal(12, Global._gemCount);
		Assert.Equal(45, Global._FPoint);
		Assert.Equal(m.clover, Global._cloverCount);
		// the lobby's own top bar
		string shown = Host.Show();
		Assert.Contains("TopUIManager", shown);
		Assert.Contains("_lblCurrGem [UILabel \"12\"]", shown);
		Assert.Contains("_lblCurrCherry [UILabel \"4321\"]", shown);
		Host.Stop();
	}

	[Fact]
	public void ANewPlayerJoinsAndGoesToThePrologueThenTheRound()
	{
		Host.Start(Play.Folder("player"), true, newPlayer: true);
		Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "Prologue", 10));
		Assert.True(Play.Me().joined);
		Assert.True(DataManager._instance.firstJoin);
		Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "Game", 10));
		Host.Stop();
	}
}
