using System;
using UnityEngine;

/// <summary>
/// dotnet run --project Player [--lang en|ja] [--platform android|iphone] [--data folder] [--fresh] [--new]
/// then one command a line on standard input until quit or its end.
/// </summary>
public static class Program
{
	public static int Main(string[] args)
	{
		string data = null;
		bool fresh = false, newPlayer = false;
		SystemLanguage language = SystemLanguage.English;
		RuntimePlatform platform = RuntimePlatform.Android;
		for (int i = 0; i < args.Length; i++)
		{
			switch (args[i])
			{
				case "--lang": language = args[++i] == "ja" ? SystemLanguage.Japanese : SystemLanguage.English; break;
				case "--platform": platform = args[++i] == "iphone" ? RuntimePlatform.IPhonePlayer : RuntimePlatform.Android; break;
				case "--data": data = args[++i]; break;
				case "--fresh": fresh = true; break;
				case "--new": newPlayer = true; break;
				default:
					Console.Error.WriteLine("usage: Player [--lang en|ja] [--platform android|iphone] [--data folder] [--fresh] [--new] < commands");
					return 2;
			}
		}

		Host.Start(data, fresh, language, platform, newPlayer);
		string line;
		while ((line = Console.ReadLine()) != null && line.Trim() != "quit" && !Engine.QuitRequested)
		{
			if (line.Trim().Length > 0) Engine.Print("> " + line.Trim());
			Host.Command(line);
		}
		Host.Stop();
		return 0;
	}
}
