// Stand-in for Unity's runtime services: Application, Time, Input, PlayerPrefs, Resources, WWW, GUI and friends.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;

namespace UnityEngine
{
	public enum RuntimePlatform { OSXEditor = 0, WindowsEditor = 7, IPhonePlayer = 8, Android = 11 }
	public enum SystemLanguage { English = 10, Japanese = 22 }
	public enum KeyCode { None = 0, Escape = 27 }
	public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
	}

	public sealed class Application
	{
		public static RuntimePlatform platform { get { return Engine.Platform; } }
		public static SystemLanguage systemLanguage { get { return Engine.Language; } }
		public static int targetFrameRate { get; set; }
		public static string loadedLevelName { get { return Engine.loadedLevel; } }
		public static string persistentDataPath
		{
			get { Directory.CreateDirectory(Engine.PersistentDataPath); return Engine.PersistentDataPath; }
		}
		public static AsyncOperation LoadLevelAsync(string levelName) { return Engine.LoadLevelAsync(levelName); }
		public static void OpenURL(string url) { Engine.Print("[engine] OpenURL " + url); }
		public static void Quit() { Engine.Print("[engine] Quit"); Engine.QuitRequested = true; }
	}

	public sealed class Time
	{
		public static float deltaTime { get { return Engine.FrameTime * Engine.timeScale; } }
		public static float time { get { return Engine.time; } }
		public static float realtimeSinceStartup { get { return Engine.realTime; } }
		public static float timeScale { get { return Engine.timeScale; } set { Engine.timeScale = value; } }
		public static int frameCount { get { return Engine.frameCount; } }
	}

	public sealed class Input
	{
		public static Vector3 mousePosition { get { return Engine.touch.position; } }
		public static int touchCount { get { return Engine.touching ? 1 : 0; } }
		/// <summary>
		/// The index is ignored and the single touch is returned, whereas Unity returns the touch
		/// at that index.
		/// </summary>
		public static Touch GetTouch(int index) { return Engine.touch; }
		public static bool GetButton(string buttonName) { return buttonName == "Fire1" && Engine.touching && Engine.touch.phase != TouchPhase.Ended; }
		public static bool GetButtonDown(string buttonName) { return buttonName == "Fire1" && Engine.touching && Engine.touch.phase == TouchPhase.Began; }
		public static bool GetKeyDown(KeyCode key) { return Engine.keysDown.Contains(key); }
	}

	public sealed class Screen
	{
		/// <summary>
		/// Fixed at 640 × 960 here, where Unity reports the real screen size.
		/// </summary>
		public static int width { get { return 640; } }
		public static int height { get { return 960; } }
	}

	public sealed class SystemInfo
	{
		public static string deviceModel { get { return "StandInDevice"; } }
	}

	public class Handheld
	{
		public static void Vibrate() { Engine.Print("[engine] Vibrate"); }
	}

	public struct LayerMask
	{
		static List<string> names = new List<string> { "Default" };
		/// <summary>
		/// An unknown name is added and given a new index here, where Unity returns -1 for a layer
		/// that is not defined.
		/// </summary>
		public static int NameToLayer(string layerName)
		{
			if (!names.Contains(layerName)) names.Add(layerName);
			return names.IndexOf(layerName);
		}
	}

	public sealed class Debug
	{
		public static void Log(object message) { Engine.Print("[log] " + message); }
	}

	public class GUI
	{
		/// <summary>True when the start clicked the button with this text for this frame.</summary>
		public static bool Button(Rect position, string text) { return GUILayout.Button(text); }
	}

	public class GUILayout
	{
		public static bool Button(string text)
		{
			Engine.GuiDrawn("[" + text + "]");
			return Engine.guiClicks.Remove(text);
		}
		public static void Label(string text) { Engine.GuiDrawn(text); }
		public static void BeginHorizontal() { }
		public static void EndHorizontal() { }
	}

	/// <summary>Kept in a file under persistentDataPath, written on every change.</summary>
	public sealed class PlayerPrefs
	{
		internal static string loadedFrom;
		static Dictionary<string, string> values = new Dictionary<string, string>();

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

		static Dictionary<string, string> Values
		{
			get
			{
				if (loadedFrom != FilePath)
				{
					loadedFrom = FilePath;
					values = new Dictionary<string, string>();
					if (File.Exists(loadedFrom))
						foreach (string line in File.ReadAllLines(loadedFrom))
						{
							int tab = line.IndexOf('\t');
							if (tab > 0) values[Uri.UnescapeDataString(line.Substring(0, tab))] = Uri.UnescapeDataString(line.Substring(tab + 1));
						}
				}
				return values;
			}
		}

		static void Write()
		{
			StringBuilder sb = new StringBuilder();
			foreach (KeyValuePair<string, string> p in values) sb.Append(Uri.EscapeDataString(p.Key)).Append('\t').Append(Uri.EscapeDataString(p.Value)).Append('\n');
			File.WriteAllText(FilePath, sb.ToString());
		}

		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { return Values.TryGetValue(key, out string v) && int.TryParse(v, out int i) ? i : defaultValue; }
		public static void SetInt(string key, int value) { SetString(key, value.ToString()); }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { return Values.TryGetValue(key, out string v) ? v : defaultValue; }
		public static void SetString(string key, string value) { Values[key] = value; Write(); }
		public static void DeleteKey(string key) { if (Values.Remove(key)) Write(); }
		public static void DeleteAll() { Values.Clear(); Write(); }
		/// <summary>
		/// Empty because every set and delete already writes the file, whereas Unity writes its
		/// preferences to disk on Save or on quit.
		/// </summary>
		public static void Save() { }
	}

	public sealed class Resources
	{
		public static Object Load(string path)
		{
			// A path with no file and no prefab still yields an AudioClip or a Texture2D here,
			// where Unity returns null.
			if (Engine.assets.TryGetValue(path, out Object found)) return found;
			Object o;
			string text = Path.Combine(Engine.ResourcesPath, path);
			if (File.Exists(text + ".xml") || File.Exists(text + ".txt"))
				o = new TextAsset { name = path, data = File.ReadAllBytes(File.Exists(text + ".xml") ? text + ".xml" : text + ".txt") };
			else if (Engine.IsPrefab(path)) return Engine.Prefab(path);
			else if (path.StartsWith("Audio/")) o = new AudioClip { name = path };
			else o = new Texture2D { name = path };
			Engine.assets[path] = o;
			return o;
		}

		public static void UnloadAsset(Object assetToUnload) { }
	}

	/// <summary>http GET to this machine only (the request is waited for), or a file:// read.</summary>
	public sealed class WWW : IDisposable
	{
		static HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
		byte[] data;
		string mError;

		/// <summary>
		/// The request finishes inside the constructor, so isDone is always true, whereas Unity's
		/// WWW downloads in the background. This one also reports an error for any host other than
		/// loopback.
		/// </summary>
		public WWW(string url)
		{
			try
			{
				if (url.StartsWith("file://")) data = File.ReadAllBytes(Uri.UnescapeDataString(url.Substring(7)));
				else
				{
					Uri uri = new Uri(url);
					if (!uri.IsLoopback) throw new Exception("host not reachable: " + uri.Host);
					HttpResponseMessage r = client.GetAsync(uri).GetAwaiter().GetResult();
					if (!r.IsSuccessStatusCode) throw new Exception((int)r.StatusCode + " " + r.ReasonPhrase);
					data = r.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
				}
			}
			catch (Exception e)
			{
				mError = e.InnerException != null ? e.InnerException.Message : e.Message;
				data = new byte[0];
			}
		}

		public bool isDone { get { return true; } }
		public string error { get { return mError; } }
		public byte[] bytes { get { return data; } }
		public string text { get { return Encoding.UTF8.GetString(data); } }
		public Texture2D texture { get { return mError == null ? new Texture2D { name = "www", data = data } : null; } }
		public void Dispose() { }
	}
}
