// Stand-in for the HSP SDK: its settings (the player, the login, the LINE friends and their scores) and the record of what it sent.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

public static class HSPStandIn
{
	public class Score { public double score; public string extra = ""; }
	public class Friend
	{
		public string mid, name, photoUrl = "";
		public long memberNo = -1;                  // -1: a LINE friend without a game account
		public Score week, lastWeek, allTime;       // null: no score in that period
	}
	public class Settings
	{
		public long memberNo = 1001;
		public string nickname = "Player", photoUrl = "", login = "line";   // login "line" or "guest"
		public Score week, lastWeek, allTime;
		public string hspVersion = "1.0.0", deviceId = "standin-device-0001", countryCode = "JP", carrierName = "Stand-in Carrier", carrierCode = "00101";
		public List<Friend> friends = new List<Friend>();
	}

	public static Settings Current = new Settings();   // the working copy: logins and reported scores change it
	public static string SettingsPath;                   // the file last loaded (Reset reads it again)
	public static string GameServerAddress = "";          // GetServerAddress(HSP_SERVER_GAME)
	public static string ReportsPath;                    // the file the player's reported scores are kept in (the start sets it)
	public static bool PaymentPays;                      // false: HSPPayment.Purchase answers unpaid; only a test sets it
	public static int ReportFailures;                    // the next n score reports fail (a test sets it)
	public static List<string> Sent = new List<string>(); // app-link messages, timeline posts, web view URLs

	public static void Load(string path)
	{
		Current = JsonConvert.DeserializeObject<Settings>(File.ReadAllText(path)) ?? new Settings();
		if (Current.friends == null) Current.friends = new List<Friend>();
		SettingsPath = path;
	}

	// Back to the state just after Load: settings read again (a mapped login dropped) with the scores kept
	// in ReportsPath, no HSPCore instance, nothing sent, payment unpaid, web views closed, no pending handler.
	// GameServerAddress is kept (it is where the start's server listens).
	public static void Reset()
	{
		if (SettingsPath != null) Load(SettingsPath); else Current = new Settings();
		if (ReportsPath != null && File.Exists(ReportsPath))
		{
			Settings kept = JsonConvert.DeserializeObject<Settings>(File.ReadAllText(ReportsPath));
			Current.week = kept.week;
			Current.allTime = kept.allTime;
		}
		PaymentPays = false;
		ReportFailures = 0;
		Sent.Clear();
		HSPCore.instance = null;
		HSPUiLauncher.instance = null;
		HSPUnityPluginController.sHandlerMap.Clear();
	}

	// The player's reported scores (their extra data holds the comment and the LINE-message setting).
	public static void SaveReports()
	{
		if (ReportsPath != null) File.WriteAllText(ReportsPath, JsonConvert.SerializeObject(new { Current.week, Current.allTime }));
	}

	public static void Record(string text) { Sent.Add(text); Print(text); }
	public static void Print(string text) { UnityEngine.Engine.Print("[HSP] " + text); }
	public static void Later(Action action) { UnityEngine.Engine.Later(action); }
	public static bool IsLine() { return Current.login == "line"; }
}
