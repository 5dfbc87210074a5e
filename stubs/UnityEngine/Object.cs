// Stand-in for Unity's object model: Object, GameObject, Component, Behaviour, MonoBehaviour, Transform.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;
		string mName = "";

		public virtual string name { get { return mName; } set { mName = value; } }

		public static bool operator ==(Object x, Object y)
		{
			bool xn = (object)x == null || x.destroyed;
			bool yn = (object)y == null || y.destroyed;
			if (xn || yn) return xn && yn;
			return ReferenceEquals(x, y);
		}
		public static bool operator !=(Object x, Object y) { return !(x == y); }
		public static implicit operator bool(Object exists) { return exists != null; }
		public override bool Equals(object o) { return ReferenceEquals(this, o); }
		public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }
		public override string ToString() { return name; }

		public static Object Instantiate(Object original) { return Cloner.Instantiate(original, null, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Cloner.Instantiate(original, position, rotation); }
		public static void Destroy(Object obj) { Engine.Destroy(obj, 0); }
		public static void Destroy(Object obj, float t) { Engine.Destroy(obj, t); }
		public static void DestroyImmediate(Object obj) { Engine.DestroyNow(obj); }
		/// <summary>
		/// allowDestroyingAssets is ignored, so an asset is destroyed like any other object. Unity
		/// refuses to destroy an asset unless the flag is true.
		/// </summary>
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) { Engine.DestroyNow(obj); }
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go != null) go.transform.root.gameObject.keep = true;
		}
	}

	/// <summary>Marks a private field as saved with the scene or prefab (copied by Instantiate).</summary>
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }

	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

	public sealed class GameObject : Object
	{
		internal List<Component> components = new List<Component>();
		internal Transform mTransform;
		internal bool activeSelf = true;
		internal bool inScene;		// part of the live scene (assets are not)
		internal bool built;		// built by the engine for a scene or a prefab: holds what the code asks of it
		internal int depth;			// how many auto-made levels below a built object this one sits
		internal bool keep;			// DontDestroyOnLoad

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, Engine.building != Engine.Mode.Asset) { }
		internal GameObject(string name, bool scene)
		{
			this.name = name;
			inScene = scene;
			built = Engine.building != Engine.Mode.None;
			mTransform = new Transform();
			mTransform.go = this;
			components.Add(mTransform);
			if (scene) Engine.objects.Add(this);
		}

		public Transform transform { get { return mTransform; } }
		public GameObject gameObject { get { return this; } }
		public bool active { get { return activeSelf; } set { SetActive(value); } }
		public bool activeInHierarchy { get { return activeSelf && (mTransform.parent == null || mTransform.parent.gameObject.activeInHierarchy); } }
		public int layer;

		public Animation animation { get { return GetComponent<Animation>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }

		public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }

		/// <summary>
		/// Unity returns null for a missing component. Here a built object that is not destroyed
		/// makes one instead: Collider becomes BoxCollider, and an abstract type still gives null.
		/// Cloner fills the new part, and a live scene object at run time is then awoken. A depth-0
		/// scene object at run time still gives null for types that Engine.GameClass accepts.
		/// </summary>
		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
				if (!c.destroyed && type.IsInstanceOfType(c)) return c;
			if (!built || destroyed) return null;
			if (depth == 0 && inScene && Engine.building == Engine.Mode.None && Engine.GameClass(type)) return null;
			// The prefab held what the code asks of it (a blank made for a field's prefab, or an engine or plug-in part).
			Type make = type == typeof(Collider) ? typeof(BoxCollider) : type;
			if (make.IsAbstract) return null;
			Component added = AddQuiet(make);
			Cloner.Fill(this, added);
			if (inScene && Engine.building == Engine.Mode.None) Engine.AwakeObject(this);
			return added;
		}

		/// <summary>The components this object holds (nothing is added).</summary>
		public Component[] GetComponents(Type type) { return components.FindAll(c => !c.destroyed && type.IsInstanceOfType(c)).ToArray(); }

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type type)
		{
			Component c = AddQuiet(type);
			if (inScene && Engine.building == Engine.Mode.None && activeInHierarchy) Engine.Awake(c);
			return c;
		}

		/// <summary>Adds a component without calling its Awake.</summary>
		internal Component AddQuiet(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			c.go = this;
			components.Add(c);
			return c;
		}

		public void SetActive(bool value)
		{
			if (activeSelf == value) return;
			activeSelf = value;
			Engine.ActiveChanged(this);
		}

		public void SetActiveRecursively(bool state)
		{
			activeSelf = state;
			foreach (Transform t in mTransform.children.ToArray()) t.gameObject.SetActiveRecursively(state);
			Engine.ActiveChanged(this);
		}

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			foreach (Component c in components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null || mb.destroyed) continue;
				MethodInfo m = Engine.FindMethod(mb.GetType(), methodName);
				if (m == null) continue;
				received = true;
				ParameterInfo[] ps = m.GetParameters();
				object[] args = ps.Length == 0 ? null : new object[] { value };
				object ret = Engine.Call(mb, m, args);
				if (ret is IEnumerator e) mb.StartCoroutine(e);
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
				Engine.Print("[engine] SendMessage " + methodName + " has no receiver on " + name);
		}
	}

	public class Component : Object
	{
		internal GameObject go;

		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.mTransform; } }
		public override string name { get { return go.name; } set { go.name = value; } }
		public bool active { get { return go.active; } set { go.active = value; } }

		public Animation animation { get { return go.animation; } }
		public AudioSource audio { get { return go.audio; } }
		public Collider collider { get { return go.collider; } }
		public Renderer renderer { get { return go.renderer; } }
		public Rigidbody rigidbody { get { return go.rigidbody; } }
		public ParticleSystem particleSystem { get { return go.GetComponent<ParticleSystem>(); } }

		public T GetComponent<T>() where T : Component { return go.GetComponent<T>(); }
		public Component GetComponent(Type type) { return go.GetComponent(type); }
		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { go.SendMessage(methodName, value, options); }
	}

	public class Behaviour : Component
	{
		[SerializeField] bool mEnabled = true;
		/// <summary>
		/// Setting enabled only stores the flag. Unity also calls OnEnable or OnDisable when it
		/// changes, and this stub does not.
		/// </summary>
		public bool enabled { get { return mEnabled; } set { mEnabled = value; } }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object wait;		// what the top routine waits for
		internal float waitUntil;
		internal bool done;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started;
		internal Engine.Calls calls;

		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }

		public Coroutine StartCoroutine(string methodName)
		{
			MethodInfo m = Engine.FindMethod(GetType(), methodName);
			if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
			{
				Engine.Print("[engine] Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			return StartCoroutine((IEnumerator)Engine.Call(this, m, null));
		}

		public void StopAllCoroutines() { Engine.StopCoroutines(this); }

		public void Invoke(string methodName, float time) { Engine.Invoke(this, methodName, time); }

		public void CancelInvoke() { Engine.CancelInvokes(this); }
	}

	public class Transform : Component, IEnumerable
	{
		internal Transform mParent;
		internal List<Transform> children = new List<Transform>();
		[SerializeField] Vector3 mLocalPosition = Vector3.zero;
		[SerializeField] Quaternion mLocalRotation = Quaternion.identity;
		[SerializeField] Vector3 mLocalScale = Vector3.one;

		public Vector3 localPosition { get { return mLocalPosition; } set { mLocalPosition = value; } }
		public Quaternion localRotation { get { return mLocalRotation; } set { mLocalRotation = value; } }
		public Vector3 localScale { get { return mLocalScale; } set { mLocalScale = value; } }
		public Vector3 localEulerAngles { get { return mLocalRotation.eulerAngles; } set { mLocalRotation = Quaternion.Euler(value); } }

		public Transform root { get { return mParent == null ? this : mParent.root; } }
		public int childCount { get { return children.Count; } }

		public Vector3 lossyScale
		{
			get { return mParent == null ? mLocalScale : Vector3.Scale(mParent.lossyScale, mLocalScale); }
		}

		public Quaternion rotation
		{
			get { return mParent == null ? mLocalRotation : mParent.rotation * mLocalRotation; }
			set { mLocalRotation = mParent == null ? value : Quaternion.Inverse(mParent.rotation) * value; }
		}

		public Vector3 position
		{
			get { return mParent == null ? mLocalPosition : mParent.TransformPoint(mLocalPosition); }
			set { mLocalPosition = mParent == null ? value : mParent.InverseTransformPoint(value); }
		}

		public Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(lossyScale, p); }

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 s = lossyScale;
			Vector3 q = Quaternion.Inverse(rotation) * (p - position);
			return new Vector3(s.x == 0 ? 0 : q.x / s.x, s.y == 0 ? 0 : q.y / s.y, s.z == 0 ? 0 : q.z / s.z);
		}

		/// <summary>Setting the parent keeps the world position, rotation and scale, as Unity does.</summary>
		public Transform parent
		{
			get { return mParent; }
			set
			{
				Vector3 p = position; Quaternion r = rotation; Vector3 s = lossyScale;
				SetParent(value);
				position = p; rotation = r;
				Vector3 ps = mParent == null ? Vector3.one : mParent.lossyScale;
				mLocalScale = new Vector3(ps.x == 0 ? s.x : s.x / ps.x, ps.y == 0 ? s.y : s.y / ps.y, ps.z == 0 ? s.z : s.z / ps.z);
			}
		}

		internal void SetParent(Transform p)
		{
			if (mParent == p) return;
			bool wasActive = go.activeInHierarchy;
			if (mParent != null) mParent.children.Remove(this);
			mParent = p;
			if (p != null) p.children.Add(this);
			if (!go.inScene && p != null && p.go.inScene) Engine.EnterScene(go);
			if (wasActive != go.activeInHierarchy) Engine.ActiveChanged(go);
		}

		internal void SetParentQuiet(Transform p)
		{
			if (mParent != null) mParent.children.Remove(this);
			mParent = p;
			if (p != null) p.children.Add(this);
		}

		public void Rotate(Vector3 eulerAngles) { mLocalRotation = mLocalRotation * Quaternion.Euler(eulerAngles); }

		/// <summary>A built object holds the child the code asks for.</summary>
		public Transform FindChild(string name)
		{
			// Unity's Find also takes a slash-separated path and gives null when nothing matches.
			// Here only a direct child's name is compared, and a built object makes a missing
			// child through Cloner.MakeChild.
			foreach (Transform t in children)
				if (!t.destroyed && t.name == name) return t;
			if (!go.built) return null;
			return Cloner.MakeChild(go, name).transform;
		}

		public Transform Find(string name) { return FindChild(name); }

		/// <summary>
		/// Unity throws for an index past the last child. On a built object this adds children
		/// named Child0, Child1 and so on until the index exists, so GetChild(2) on an empty built
		/// object makes three.
		/// </summary>
		public Transform GetChild(int index)
		{
			while (go.built && children.Count <= index) Cloner.MakeChild(go, "Child" + children.Count);
			return children[index];
		}

		public int GetChildCount() { return children.Count; }

		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }
	}
}
