using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// The host's part: the engine's settings, the game server stand-in, the HSP stand-in, the scene and
/// prefab tables, scene Load; then one typed command at a time.
/// </summary>
public static class Host
{
	public static string Repo;				// the folder holding Game.csproj
	public static string DataPath;			// Application.persistentDataPath
	public static GameServer.Server Server;	// the game server stand-in on 127.0.0.1

	/// <summary>Starts the game at scene Load. The player has played before (level 5) unless newPlayer
	/// or the server's state in the data folder says otherwise.</summary>
	public static void Start(string dataPath = null, bool fresh = false, SystemLanguage language = SystemLanguage.English, RuntimePlatform platform = RuntimePlatform.Android, bool newPlayer = false)
	{
		Stop();
		Repo = FindRepo();
		DataPath = Path.GetFullPath(dataPath ?? Path.Combine(Repo, "Player", "data"));
		if (fresh && Directory.Exists(DataPath)) Directory.Delete(DataPath, true);
		Directory.CreateDirectory(DataPath);

		Engine.Reset();
		Engine.ResourcesPath = Path.Combine(Repo, "Resources");
		Engine.PersistentDataPath = DataPath;
		Engine.Language = language;
		Engine.Platform = platform;
		// the game's own classes (a file each): a live object made by a scene or the tables holds only those it was given
		HashSet<string> game = new HashSet<string>();
		foreach (string f in Directory.GetFiles(Path.Combine(Repo, "src"), "*.cs")) game.Add(Path.GetFileNameWithoutExtension(f));
		Engine.GameClass = t => game.Contains(t.Name);

		GameServer.Server.Log = Engine.Print;
		Server = new GameServer.Server(Path.Combine(Repo, "UpdateFile"), "YOUR_XML_KEY", Path.Combine(DataPath, "server.json"));
		string address = Server.Start();
		HSPStandIn.Load(Path.Combine(Repo, "stubs", "HSP", "hsp-settings.json"));
		HSPStandIn.ReportsPath = Path.Combine(DataPath, "hsp-reports.json");	// beside the server's state
		HSPStandIn.Reset();
		HSPStandIn.GameServerAddress = address;
		long player = HSPStandIn.Current.memberNo;
		if (!newPlayer && !(Server.Members.TryGetValue(player, out GameServer.Member m) && m.joined)) Returning(Server.Join(player));
		ResetGame();

		Scenes.Register();
		Popups.Register();
		Hud.Register();
		Board.Register();
		scene = "Load";
		Engine.LoadScene("Load");
	}

	/// <summary>A player who has played before, so the title goes on to the lobby rather than the prologue.</summary>
	static void Returning(GameServer.Member m)
	{
		m.lev = 5; m.exp = 150; m.coin = 12000; m.jewel = 20; m.fp = 30; m.blev = 2; m.mlev = 3; m.scnt = 2;
		m.animals.Add(new GameServer.Animal { ano = (int)BlockType.blockRabbit1, upg = 1, slot = 0 });
		m.animals.Add(new GameServer.Animal { ano = (int)BlockType.blockMole1, upg = 1, slot = 1 });
	}

	public static void Stop()
	{
		if (Server != null) Server.Stop();
		Server = null;
	}

	/// <summary>The game's statics that outlive a start in the same process (a new process starts
	/// them afresh) and would stop the next one.</summary>
	static void ResetGame()
	{
		ViewLoad._buttonStart = false;
		ViewRank.startWorkEnd = false;
		LevelManager._tutorial = false;
		TutorialMenu._tutorial = false;
		TutorialMenu._endSummons = false;
		ItemCherry._cherryCount = 0;
		EffectAttackBase._allCount = 0;
		PopupError._show = false;
		PopupExit._show = false;
		ViewRank.levelUpBonus = 0;
		// the first stone/ice help shows once a session (the PlayerPrefs key keeps it once ever)
		EffectEnemyAttack.check_checkHelpStone = EffectEnemyAttack.check_checkHelpIce = false;
		// the last round's items and helper (the next start would send or use them unchosen)
		Global._itemCoin = Global._itemFPoint = 0;
		Global.PowerUpItemReset();
		System.Array.Clear(Global._ItemUseTemp);
		System.Array.Clear(Global._freeItemUseTemp);
		PopupItemShop._selectFriend = null;
		GameManager.bShowRandomItem = false;	// an offer left open
		UICamera.UnlockInput();
	}

	static string FindRepo()
	{
		for (DirectoryInfo d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
			if (File.Exists(Path.Combine(d.FullName, "Game.csproj"))) return d.FullName;
		throw new DirectoryNotFoundException("Game.csproj not found above " + AppContext.BaseDirectory);
	}

	// ---- commands ----

	static string scene;

	/// <summary>Runs one command line; prints and returns what it shows.</summary>
	public static string Command(string line)
	{
		string[] w = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
		if (w.Length == 0 || w[0].StartsWith("#")) return "";
		string rest = line.Trim().Substring(w[0].Length).Trim();
		string result;
		try { result = Run(w, rest); }
		catch (Exception e) { result = "[start] " + w[0] + ": " + e.Message; }
		if (result.Length > 0) Engine.Print(result);
		return result;
	}

	static string Run(string[] w, string rest)
	{
		switch (w[0])
		{
			case "wait": Wait(Number(w, 1)); return "";
			case "show": return Show();
			case "click": return Click(w[1], w[2]);
			case "gui": Engine.GuiClick(rest); return "";
			case "press": return Touch(w, true);
			case "drag": return Touch(w, false);
			case "release": UICamera.Release(); Frame(); return "";
			case "type":
				UIInputSysFont input = UIInputSysFont.selected;
				if (input == null) return "[start] no text field";
				input.Submit(rest);
				return "";
			case "key":
				if (rest != "escape") return "[start] unknown key " + rest;
				Engine.KeyDown(KeyCode.Escape);
				return "";
			case "pause": Engine.Pause(true); return "";
			case "resume": Engine.Pause(false); return "";
			case "open": return Open(rest);
			case "quit": return "";
			default: return "[start] unknown command " + w[0];
		}
	}

	static float Number(string[] w, int i) { return float.Parse(w[i], CultureInfo.InvariantCulture); }

	/// <summary>Runs frames for that much game time, telling each scene as it loads.</summary>
	static void Wait(float seconds)
	{
		int n = Math.Max(1, (int)Math.Round(seconds / Engine.FrameTime));
		for (int i = 0; i < n && !Engine.QuitRequested; i++) Frame();
	}

	static void Frame()
	{
		Engine.Step();
		if (Application.loadedLevelName == scene) return;
		scene = Application.loadedLevelName;
		Engine.Print("[scene] " + scene);
	}

	/// <summary>A button press on the newest live component of that type (Type#n: the n-th, from 1).</summary>
	static string Click(string target, string method)
	{
		string[] parts = target.Split('#');
		List<MonoBehaviour> found = Live(parts[0]);
		int n = parts.Length > 1 ? int.Parse(parts[1]) : found.Count;
		if (n < 1 || n > found.Count) return "[start] no live " + target;
		UICamera.Click(found[n - 1], method);
		return "";
	}

	/// <summary>A touch on the board block at column x, row y; one frame runs.</summary>
	static string Touch(string[] w, bool press)
	{
		int x = (int)Number(w, 1), y = (int)Number(w, 2);
		Block block = null;
		foreach (MonoBehaviour mb in Live("Block"))
			if (((Block)mb)._indexX == x && ((Block)mb)._indexY == y) block = (Block)mb;
		if (block == null) return "[start] no block at " + x + " " + y;
		if (press) UICamera.Press(block.gameObject, block.transform.position);
		else UICamera.Drag(block.gameObject, block.transform.position);
		Frame();
		return "";
	}

	/// <summary>Creates a prefab (Prefab/name, or a path) that nothing opens; a popup goes under the top panel.</summary>
	static string Open(string name)
	{
		GameObject prefab = Resources.Load(name.Contains("/") ? name : "Prefab/" + name) as GameObject;
		if (prefab == null) return "[start] no prefab " + name;
		Type type = typeof(PopupBase).Assembly.GetType(prefab.name);
		if (type != null && type.IsSubclassOf(typeof(PopupBase)) && TopUIManager.instance != null && TopUIManager.instance._panelTop != null)
			NGUITools.AddChild(TopUIManager.instance._panelTop.gameObject, prefab);
		else
			Object.Instantiate(prefab);
		return "";
	}

	// ---- what the screen shows ----

	/// <summary>The live, active behaviours of that type name (or a base type of that name), oldest first.</summary>
	static List<MonoBehaviour> Live(string typeName)
	{
		List<MonoBehaviour> list = new List<MonoBehaviour>();
		foreach (MonoBehaviour mb in Engine.Behaviours())
		{
			if (mb == null || !mb.gameObject.activeInHierarchy) continue;
			for (Type t = mb.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
				if (t.Name == typeName) { list.Add(mb); break; }
		}
		return list;
	}

	/// <summary>The active objects, indented by depth, with their components' texts, sprites and textures; then the OnGUI controls.</summary>
	public static string Show()
	{
		StringBuilder sb = new StringBuilder();
		foreach (GameObject go in Engine.Roots()) Show(sb, go.transform, 0);
		if (Engine.GuiShown.Count > 0) sb.Append("[gui] ").Append(string.Join(" ", Engine.GuiShown).Replace("\n", "\\n")).Append('\n');
		return sb.ToString().TrimEnd('\n');
	}

	static void Show(StringBuilder sb, Transform t, int depth)
	{
		if (!t.gameObject.active) return;
		sb.Append(' ', depth * 2).Append(t.name);
		foreach (Component c in t.gameObject.GetComponents(typeof(Component)))
		{
			if (c == null || c is Transform) continue;
			sb.Append(" [").Append(c.GetType().Name);
			if (c is UILabel label && label.text.Length > 0) sb.Append(" \"").Append(label.text.Replace("\n", "\\n")).Append('"');
			if (c is UISysFontLabel font && font.Text.Length > 0) sb.Append(" \"").Append(font.Text.Replace("\n", "\\n")).Append('"');
			if (c is UISprite sprite && sprite.spriteName.Length > 0) sb.Append(' ').Append(sprite.spriteName);
			if (c is UITexture texture && texture.mainTexture != null) sb.Append(' ').Append(texture.mainTexture.name);
			sb.Append(']');
		}
		sb.Append('\n');
		foreach (Transform child in t) Show(sb, child, depth + 1);
	}
}
