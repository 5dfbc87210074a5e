// Stand-in for the Unity player loop: scenes, prefabs, frames, lifecycle calls, coroutines, Invoke, input.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		public static float FrameTime = 1f / 30f;
		public static Action<string> Output = Console.WriteLine;
		public static string ResourcesPath = "";
		public static string PersistentDataPath = Path.Combine(Path.GetTempPath(), "unity-standin");
		public static RuntimePlatform Platform = RuntimePlatform.Android;
		public static SystemLanguage Language = SystemLanguage.English;
		public static bool QuitRequested;
		/// <summary>The game's own classes, which the start names: a live object that the scene or the start
		/// made answers null for one it does not hold, as in Unity.</summary>
		public static Predicate<Type> GameClass = t => false;

		internal enum Mode { None, Scene, Asset }
		internal static Mode building = Mode.None;
		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static List<Coroutine> coroutines = new List<Coroutine>();
		static List<Timed> timed = new List<Timed>();
		static List<Action> later = new List<Action>();
		static List<Animation> animating = new List<Animation>();
		static HashSet<(Collider, Collider)> overlaps = new HashSet<(Collider, Collider)>();
		static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static Dictionary<string, Action<GameObject>> prefabBuilders = new Dictionary<string, Action<GameObject>>();
		internal static Dictionary<string, Object> assets = new Dictionary<string, Object>();
		static string pendingScene;
		static AsyncOperation pendingOp;

		internal static string loadedLevel = "";
		internal static float time, realTime, timeScale = 1;
		internal static int frameCount;

		// input: one finger (or the mouse), keys and OnGUI buttons
		internal static Touch touch;
		internal static bool touching;
		static Touch? pendingTouch;
		internal static List<KeyCode> keysDown = new List<KeyCode>();
		static List<KeyCode> pendingKeys = new List<KeyCode>();
		internal static List<string> guiClicks = new List<string>();
		/// <summary>The OnGUI buttons and labels drawn in the last frame.</summary>
		public static List<string> GuiShown = new List<string>();
		static List<string> guiDrawing = new List<string>();

		class Timed { public MonoBehaviour owner; public string method; public Object target; public float at; }

		internal class Calls { public Action update, lateUpdate, onGUI; public MethodInfo start; }

		public static void Print(string text) { Output(text); }

		public static void RegisterScene(string name, Action build) { scenes[name] = build; }
		public static void RegisterPrefab(string path, Action<GameObject> build) { prefabBuilders[path] = build; assets.Remove(path); }

		/// <summary>The asset Resources.Load returns for a prefab path.</summary>
		public static GameObject Prefab(string path)
		{
			if (assets.TryGetValue(path, out Object o)) return (GameObject)o;
			string last = path.Substring(path.LastIndexOf('/') + 1);
			Mode was = building;
			building = Mode.Asset;
			GameObject go = new GameObject(last, false);
			assets[path] = go;
			try
			{
				Type t = FindType(last);
				if (t != null) go.AddComponent(t);
				if (prefabBuilders.TryGetValue(path, out Action<GameObject> build)) build(go);
			}
			catch (Exception e) { Report("prefab " + path, e); }
			finally { building = was; }
			Cloner.FillTree(go);
			return go;
		}

		internal static bool IsPrefab(string path)
		{
			return prefabBuilders.ContainsKey(path) || path.StartsWith("Prefab/") || (!path.Contains("/") && FindType(path) != null);
		}

		static Dictionary<string, Type> typeCache = new Dictionary<string, Type>();
		/// <summary>The Component type of that name in the loaded assemblies.</summary>
		internal static Type FindType(string name)
		{
			if (typeCache.TryGetValue(name, out Type found)) return found;
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type t;
				try { t = a.GetType(name, false); } catch { continue; }
				if (t != null && typeof(Component).IsAssignableFrom(t) && !t.IsAbstract) { found = t; break; }
			}
			if (found != null) typeCache[name] = found;
			return found;
		}

		public static void LoadScene(string name)
		{
			if (!scenes.TryGetValue(name, out Action build))
			{
				Print("[engine] scene '" + name + "' is not registered");
				return;
			}
			// The old roots go at once and the new scene is built within this call; Unity's
			// LoadScene finishes only in the next frame.
			foreach (GameObject go in objects.ToArray())
				if (go.transform.parent == null && !go.keep) DestroyNow(go);
			loadedLevel = name;
			int first = objects.Count;
			building = Mode.Scene;
			try { build(); }
			catch (Exception e) { Report("scene " + name, e); }
			finally { building = Mode.None; }
			List<GameObject> made = objects.GetRange(first, objects.Count - first);
			foreach (GameObject go in made) if (go.transform.parent == null) Cloner.FillTree(go);
			foreach (GameObject go in made) AwakeObject(go);
		}

		internal static AsyncOperation LoadLevelAsync(string name)
		{
			// Only records the name. The next Step loads the whole scene at its start and then
			// marks the operation done, with no progress in between as Unity would report.
			pendingScene = name;
			pendingOp = new AsyncOperation();
			return pendingOp;
		}

		public static void Later(Action action) { later.Add(action); }

		/// <summary>The behaviours of live objects, oldest first.</summary>
		public static List<MonoBehaviour> Behaviours() { return behaviours.FindAll(mb => !mb.destroyed); }

		public static List<GameObject> Roots()
		{
			List<GameObject> r = new List<GameObject>();
			foreach (GameObject go in objects) if (!go.destroyed && go.transform.parent == null) r.Add(go);
			return r;
		}

		public static void Touch(Vector3 position, TouchPhase phase)
		{
			pendingTouch = new Touch { fingerId = 0, position = position, phase = phase };
		}
		public static void KeyDown(KeyCode key) { pendingKeys.Add(key); }
		public static void GuiClick(string text) { guiClicks.Add(text); }

		public static void Pause(bool paused)
		{
			foreach (MonoBehaviour mb in behaviours.ToArray())
			{
				if (mb.destroyed || !mb.go.activeInHierarchy) continue;
				MethodInfo m = FindMethod(mb.GetType(), "OnApplicationPause");
				if (m != null) Call(mb, m, new object[] { paused });
			}
		}

		public static void Run(float seconds)
		{
			int n = Math.Max(1, (int)Math.Round(seconds / FrameTime));
			for (int i = 0; i < n; i++) Step();
		}

		public static bool RunUntil(Func<bool> done, float maxSeconds)
		{
			for (float t = 0; t < maxSeconds; t += FrameTime)
			{
				if (done()) return true;
				Step();
			}
			return done();
		}

		public static void Reset()
		{
			foreach (GameObject go in objects) { go.destroyed = true; foreach (Component c in go.components) c.destroyed = true; }
			objects.Clear(); behaviours.Clear(); coroutines.Clear(); timed.Clear(); later.Clear();
			animating.Clear(); overlaps.Clear();
			assets.Clear(); pendingScene = null; pendingOp = null; loadedLevel = "";
			time = realTime = 0; timeScale = 1; frameCount = 0; QuitRequested = false;
			touching = false; pendingTouch = null; keysDown.Clear(); pendingKeys.Clear(); guiClicks.Clear(); GuiShown.Clear();
			PlayerPrefs.loadedFrom = null;
		}

		public static void Step()
		{
			List<Action> now = later;
			later = new List<Action>();
			foreach (Action a in now)
			{
				try { a(); } catch (Exception e) { Report("later", e); }
			}
			if (pendingScene != null)
			{
				DestroyDue();
				string s = pendingScene; AsyncOperation op = pendingOp;
				pendingScene = null; pendingOp = null;
				LoadScene(s);
				op.isDone = true;
			}

			frameCount++;
			// Both clocks move by the fixed FrameTime, and only time is scaled. Real time is
			// therefore simulated, not the wall clock Unity reads for realtimeSinceStartup.
			realTime += FrameTime;
			time += FrameTime * timeScale;
			UpdateInput();

			MonoBehaviour[] list = behaviours.ToArray();
			foreach (MonoBehaviour mb in list)
			{
				if (mb.started || !Live(mb)) continue;
				mb.started = true;
				if (mb.calls.start != null)
				{
					object ret = Call(mb, mb.calls.start, null);
					if (ret is IEnumerator e) mb.StartCoroutine(e);
				}
			}
			Triggers();
			foreach (MonoBehaviour mb in list) if (mb.started && Live(mb) && mb.calls.update != null) Run(mb, mb.calls.update);
			RunCoroutines();
			RunTimed();
			animating.RemoveAll(a => !a.Sample());
			foreach (MonoBehaviour mb in list) if (mb.started && Live(mb) && mb.calls.lateUpdate != null) Run(mb, mb.calls.lateUpdate);
			guiDrawing = new List<string>();
			// OnGUI runs once a frame here; Unity calls it several times a frame, once for each
			// GUI event such as layout and repaint.
			foreach (MonoBehaviour mb in list) if (Live(mb) && mb.calls.onGUI != null) Run(mb, mb.calls.onGUI);
			GuiShown = guiDrawing;
			guiClicks.Clear();

			DestroyDue();
		}

		static void DestroyDue()
		{
			foreach (Timed t in timed.ToArray())
				if ((object)t.target != null && t.at <= time) { timed.Remove(t); DestroyNow(t.target); }
		}

		internal static void Animate(Animation a) { if (!animating.Contains(a)) animating.Add(a); }

		/// <summary>The physics stand-in: no forces, only triggers. Two enabled colliders of active
		/// objects, one a trigger and either with a Rigidbody (not the same one), whose bounds overlap
		/// now but did not in the last frame: each collider's object gets OnTriggerEnter(the other).</summary>
		static void Triggers()
		{
			List<Collider> all = new List<Collider>();
			foreach (GameObject go in objects)
				if (!go.destroyed && go.activeInHierarchy)
					foreach (Component c in go.components)
						if (c is Collider col && !c.destroyed && col.enabled) all.Add(col);
			HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
			foreach (Collider a in all)
			{
				if (!a.isTrigger) continue;
				Bounds ab = a.bounds;
				Rigidbody ra = a.attachedRigidbody;
				foreach (Collider b in all)
				{
					if (b == a || (b.isTrigger && now.Contains((b, a)))) continue;
					Rigidbody rb = b.attachedRigidbody;
					if ((ra == null && rb == null) || ra == rb || !ab.Intersects(b.bounds)) continue;
					now.Add((a, b));
					// Only the first overlapping frame sends anything. There is no OnTriggerStay,
					// OnTriggerExit or OnCollision call, all of which Unity sends.
					if (overlaps.Contains((a, b)) || overlaps.Contains((b, a))) continue;
					SendTrigger(a, b);
					SendTrigger(b, a);
				}
			}
			overlaps = now;
		}

		static void SendTrigger(Collider to, Collider other)
		{
			if (to.destroyed || other.destroyed) return;
			foreach (Component c in to.go.components.ToArray())
			{
				if (!(c is MonoBehaviour mb) || !Live(mb)) continue;
				MethodInfo m = FindMethod(mb.GetType(), "OnTriggerEnter");
				if (m != null && m.GetParameters().Length == 1) Call(mb, m, new object[] { other });
			}
		}

		static bool Live(MonoBehaviour mb) { return !mb.destroyed && mb.enabled && mb.go.activeInHierarchy; }

		static void Run(MonoBehaviour mb, Action a)
		{
			try { a(); } catch (Exception e) { Report(mb.GetType().Name, e); }
		}

		internal static void Report(string where, Exception e)
		{
			if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
			string[] lines = (e.StackTrace ?? "").Split('\n');
			Print("[exception] " + where + ": " + e.GetType().Name + ": " + e.Message + (lines.Length > 0 ? " " + lines[0].Trim() : ""));
		}

		static void UpdateInput()
		{
			keysDown = pendingKeys;
			pendingKeys = new List<KeyCode>();
			if (pendingTouch.HasValue)
			{
				touch = pendingTouch.Value;
				touching = true;
				pendingTouch = null;
			}
			else if (touching)
			{
				if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled) touching = false;
				else touch.phase = TouchPhase.Stationary;
			}
		}

		internal static void GuiDrawn(string text) { guiDrawing.Add(text); }

		// ---- lifecycle ----

		static Dictionary<Type, Dictionary<string, MethodInfo>> methodCache = new Dictionary<Type, Dictionary<string, MethodInfo>>();

		/// <summary>The most derived instance method of that name, public or not.</summary>
		internal static MethodInfo FindMethod(Type type, string name)
		{
			if (!methodCache.TryGetValue(type, out var byName)) methodCache[type] = byName = new Dictionary<string, MethodInfo>();
			if (byName.TryGetValue(name, out MethodInfo found)) return found;
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethod) { found = m; break; }
				if (found != null) break;
			}
			byName[name] = found;
			return found;
		}

		internal static object Call(MonoBehaviour mb, MethodInfo m, object[] args)
		{
			try
			{
				if (args == null && m.GetParameters().Length == 1) args = new object[] { null };
				return m.Invoke(mb, args);
			}
			catch (Exception e) { Report(mb.GetType().Name + "." + m.Name, e); return null; }
		}

		static Action Bind(MonoBehaviour mb, string name)
		{
			MethodInfo m = FindMethod(mb.GetType(), name);
			if (m == null || m.GetParameters().Length != 0 || m.ReturnType != typeof(void)) return null;
			return (Action)Delegate.CreateDelegate(typeof(Action), mb, m);
		}

		/// <summary>Registers a behaviour of a live object and calls its Awake.</summary>
		internal static void Awake(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb == null || mb.awoken || mb.destroyed) return;
			mb.awoken = true;
			MethodInfo start = FindMethod(mb.GetType(), "Start");
			mb.calls = new Calls {
				update = Bind(mb, "Update"), lateUpdate = Bind(mb, "LateUpdate"), onGUI = Bind(mb, "OnGUI"),
				start = start != null && start.GetParameters().Length == 0 ? start : null };
			behaviours.Add(mb);
			MethodInfo awake = FindMethod(mb.GetType(), "Awake");
			// Only Awake is called here; Unity also sends OnEnable right after Awake.
			if (awake != null && awake.GetParameters().Length == 0) Call(mb, awake, null);
		}

		/// <summary>Awakes every component of an active object of the scene, children too.</summary>
		internal static void AwakeObject(GameObject go)
		{
			if (go.destroyed || !go.inScene || !go.activeInHierarchy) return;
			foreach (Component c in go.components.ToArray()) Awake(c);
			foreach (Transform t in go.transform.children.ToArray()) AwakeObject(t.gameObject);
		}

		internal static void ActiveChanged(GameObject go)
		{
			if (go.activeInHierarchy) AwakeObject(go);
			else StopTree(go);
		}

		/// <summary>Deactivating an object stops its coroutines, as Unity does.</summary>
		static void StopTree(GameObject go)
		{
			foreach (Component c in go.components) if (c is MonoBehaviour mb) StopCoroutines(mb);
			foreach (Transform t in go.transform.children) StopTree(t.gameObject);
		}

		internal static void EnterScene(GameObject go)
		{
			go.inScene = true;
			if (!objects.Contains(go)) objects.Add(go);
			foreach (Transform t in go.transform.children.ToArray()) EnterScene(t.gameObject);
		}

		// ---- destroy ----

		internal static void Destroy(Object obj, float t)
		{
			if ((object)obj == null || obj.destroyed) return;
			timed.Add(new Timed { target = obj, at = time + t });
		}

		internal static void DestroyNow(Object obj)
		{
			if ((object)obj == null || obj.destroyed) return;
			// A Transform given here is only marked destroyed and stays among its object's
			// components; Unity refuses to destroy a Transform.
			if (obj is GameObject go) DestroyObject(go);
			else if (obj is Component c && !(c is Transform))
			{
				c.go.components.Remove(c);
				DestroyComponent(c);
			}
			else obj.destroyed = true;
		}

		static void DestroyObject(GameObject go)
		{
			if (go.destroyed) return;
			go.transform.SetParentQuiet(null);
			DestroyTree(go);
		}

		static void DestroyTree(GameObject go)
		{
			go.destroyed = true;
			foreach (Component c in go.components.ToArray()) DestroyComponent(c);
			foreach (Transform t in go.transform.children.ToArray()) DestroyTree(t.gameObject);
			objects.Remove(go);
		}

		static void DestroyComponent(Component c)
		{
			if (c.destroyed) return;
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null && mb.awoken)
			{
				MethodInfo m = FindMethod(mb.GetType(), "OnDestroy");
				if (m != null) Call(mb, m, null);
				behaviours.Remove(mb);
				StopCoroutines(mb);
				CancelInvokes(mb);
			}
			c.destroyed = true;
		}

		// ---- coroutines and Invoke ----

		internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine)
		{
			if (routine == null) return null;
			if (!mb.go.activeInHierarchy || mb.destroyed)
			{
				Print("[engine] Coroutine couldn't be started because " + mb.name + " is inactive");
				return null;
			}
			Coroutine co = new Coroutine { owner = mb };
			co.stack.Push(routine);
			coroutines.Add(co);
			Advance(co);
			return co;
		}

		internal static void StopCoroutines(MonoBehaviour mb)
		{
			foreach (Coroutine co in coroutines.ToArray())
				if (co.owner == (object)mb) { co.done = true; coroutines.Remove(co); }
		}

		static void RunCoroutines()
		{
			foreach (Coroutine co in coroutines.ToArray())
			{
				if (co.done) continue;
				if (co.owner.destroyed) { co.done = true; coroutines.Remove(co); continue; }
				if (Ready(co)) Advance(co);
			}
		}

		static bool Ready(Coroutine co)
		{
			object w = co.wait;
			if (w is WaitForSeconds) return time >= co.waitUntil;
			if (w is AsyncOperation op) return op.isDone;
			if (w is Coroutine inner) return inner.done;
			// Any other yielded value, null included, resumes at the next frame's coroutine pass
			// after Update. Unity resumes a WaitForEndOfFrame at the end of the same frame and a
			// WaitForFixedUpdate at the next physics step.
			return true;
		}

		/// <summary>Runs the routine on top of the stack to its next yield.</summary>
		static void Advance(Coroutine co)
		{
			while (!co.done)
			{
				IEnumerator top = co.stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Report("coroutine of " + co.owner.GetType().Name, e); more = false; co.stack.Clear(); }
				if (!more)
				{
					if (co.stack.Count > 0) co.stack.Pop();
					if (co.stack.Count == 0) { co.done = true; coroutines.Remove(co); return; }
					continue;
				}
				object w = top.Current;
				if (w is IEnumerator nested) { co.stack.Push(nested); continue; }
				co.wait = w;
				if (w is WaitForSeconds ws) co.waitUntil = time + ws.seconds;
				return;
			}
		}

		internal static void Invoke(MonoBehaviour mb, string method, float t)
		{
			timed.Add(new Timed { owner = mb, method = method, at = time + t });
		}

		internal static void CancelInvokes(MonoBehaviour mb) { timed.RemoveAll(t => t.owner == (object)mb); }

		static void RunTimed()
		{
			foreach (Timed t in timed.ToArray())
			{
				if (t.owner == null || t.at > time) continue;
				timed.Remove(t);
				if (t.owner.destroyed) continue;
				MethodInfo m = FindMethod(t.owner.GetType(), t.method);
				if (m == null) Print("[engine] Invoke: " + t.owner.GetType().Name + "." + t.method + " not found");
				else Call(t.owner, m, null);
			}
		}
	}
}
