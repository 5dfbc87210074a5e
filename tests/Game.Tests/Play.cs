using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>The ways into the game the tests take, through the start as a player gets there.</summary>
static class Play
{
	/// <summary>A test's data folder, its own for each run of the suite.</summary>
	public static string Folder(string name) { return Path.Combine(Path.GetTempPath(), "game-tests-" + System.Environment.ProcessId, name); }

	/// <summary>The player's state in the game server stand-in.</summary>
	public static GameServer.Member Me() { return Host.Server.Members[HSPStandIn.Current.memberNo]; }

	/// <summary>From here on what the game prints (server commands, HSP, logs) is kept in the list returned.</summary>
	public static List<string> Printed()
	{
		List<string> lines = new List<string>();
		Engine.Output = lines.Add;
		return lines;
	}

	/// <summary>A fresh start (its own data folder; fresh false: as the last start left it) up to the HSP login.</summary>
	public static void Start(string name, bool newPlayer = false, bool fresh = true)
	{
		Engine.Output = t => { };
		Host.Start(Folder(name), fresh, newPlayer: newPlayer);
		Assert.True(Engine.RunUntil(() => DataManager._instance != null && DataManager._instance._isMyLogin, 30));
	}

	/// <summary>A returning player in the lobby, the first visit's windows answered, none open.</summary>
	public static void Lobby(string name, bool fresh = true)
	{
		Start(name, fresh: fresh);
		Assert.True(Engine.RunUntil(() => {
			Engine.Run(0.5f);
			if (PopupNotice.instance != null) UICamera.Click(PopupNotice.instance, "BtnClose");
			else if (PopupLastWeekRanking.instance != null) UICamera.Click(PopupLastWeekRanking.instance, "BtnClose");
			else if (PopupMessage.instance != null) UICamera.Click(PopupMessage.instance, "BtnYes");
			return ViewRank._instance != null && ViewRank.startWorkEnd && PopupBase.sDepthCount == 0;
		}, 90));
	}

	/// <summary>The lobby loaded again, until its start work ends.</summary>
	public static void Visit(float seconds = 30)
	{
		ViewRank lobby = ViewRank._instance;
		Global.LoadingScene("Menu");
		Assert.True(Engine.RunUntil(() => ViewRank._instance != lobby && ViewRank._instance != null && ViewRank.startWorkEnd, seconds));
	}

	/// <summary>A returning player's round, started from the lobby with no item offer first, playing.</summary>
	public static void Round(string name)
	{
		Lobby(name);
		Global.randomItemPro = 0;
		Global.LoadingScene("Game");
		Assert.True(Engine.RunUntil(() => GameManager.instanse != null && GameManager.instanse.State == GameState.ePlay, 30));
	}
}
