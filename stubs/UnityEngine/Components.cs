// Stand-in for Unity's built-in components and assets: no rendering, no sound, of physics only triggers; they keep their values.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
	public class Texture : Object
	{
		/// <summary>
		/// Every texture reports 64 by 64 here, whatever its data; Unity reports the real size.
		/// </summary>
		public virtual int width { get { return 64; } }
		public virtual int height { get { return 64; } }
	}

	public sealed class Texture2D : Texture
	{
		internal byte[] data = new byte[0];
		/// <summary>
		/// Returns the stored bytes as they are; Unity encodes the image as PNG.
		/// </summary>
		public byte[] EncodeToPNG() { return data; }
	}

	public sealed class AudioClip : Object
	{
		public float length = 1f;
	}

	public class TextAsset : Object
	{
		internal byte[] data;
		public byte[] bytes { get { return data; } }
		public string text { get { return Encoding.UTF8.GetString(data); } }
	}

	public sealed class Mesh : Object { }

	public class Material : Object
	{
		public Color color = Color.white;
		public Texture mainTexture;
		public Vector2 mainTextureOffset;
		public Vector2 mainTextureScale = Vector2.one;
		public int renderQueue = 3000;
		/// <summary>
		/// The property name is ignored and the texture always becomes mainTexture; Unity sets the
		/// named property.
		/// </summary>
		public void SetTexture(string propertyName, Texture texture) { mainTexture = texture; }
	}

	public class Renderer : Component
	{
		[SerializeField] Material mMaterial;
		public bool enabled = true;
		public Material material
		{
			get { if (mMaterial == null) mMaterial = new Material { name = name }; return mMaterial; }
			set { mMaterial = value; }
		}
	}

	public sealed class MeshRenderer : Renderer { }

	public sealed class LineRenderer : Renderer
	{
		public Vector3[] positions = new Vector3[2];
		public void SetPosition(int index, Vector3 position)
		{
			if (index >= positions.Length) Array.Resize(ref positions, index + 1);
			positions[index] = position;
		}
	}

	public sealed class MeshFilter : Component
	{
		public Mesh mesh;
	}

	public class Collider : Component
	{
		[SerializeField] bool mEnabled = true;
		public bool enabled { get { return mEnabled; } set { mEnabled = value; } }
		public bool isTrigger;	// with a Rigidbody on either side, a first overlap sends OnTriggerEnter (Engine.Step)
		public virtual Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
		public Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
					foreach (Component c in t.gameObject.components)
						if (c is Rigidbody r && !r.destroyed) return r;
				return null;
			}
		}
	}

	public sealed class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;
		public override Bounds bounds
		{
			get { return new Bounds(transform.TransformPoint(center), Vector3.Scale(transform.lossyScale, size)); }
		}
	}

	public class Collision
	{
		public Rigidbody rigidbody;
		public Transform transform;
	}

	public sealed class Rigidbody : Component
	{
		public Vector3 velocity;
		public bool isKinematic;
		/// <summary>
		/// The force goes straight into velocity, with no mass or time step, and AddTorque does
		/// nothing; Unity applies both in the physics step.
		/// </summary>
		public void AddForce(Vector3 force) { velocity = velocity + force; }
		public void AddTorque(Vector3 torque) { }
	}

	public sealed class ParticleSystem : Component
	{
		public bool loop = true;
		public bool isPlaying;
		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
	}

	public sealed class Light : Behaviour
	{
		public Color color = Color.white;
	}

	public enum QueueMode { CompleteOthers = 0, PlayNow = 2 }

	public sealed class AnimationState
	{
		internal float start;
		public float length = 1f;
		public float speed = 1f;
		public string name;
		public float time { get { return (Time.time - start) * speed; } set { start = Time.time - value / (speed == 0 ? 1 : speed); } }
	}

	/// <summary>Stand-in extra: the local positions a clip moves its object through, evenly over the clip's length.</summary>
	[Serializable]
	public sealed class ClipPath
	{
		public string clip;
		public Vector3[] points;
	}

	/// <summary>Clips have no curves here: a clip "plays" for its length in game time, moving its
	/// object along its path when the prefab table gave it one.</summary>
	public sealed class Animation : Behaviour
	{
		Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
		AnimationState current;
		public List<ClipPath> paths = new List<ClipPath>();

		public AnimationState this[string name]
		{
			get
			{
				if (!states.TryGetValue(name, out AnimationState s)) states[name] = s = new AnimationState { name = name };
				return s;
			}
		}

		public bool isPlaying { get { return current != null && current.time < current.length; } }

		public bool Play() { return Play("default"); }
		public bool Play(string animation)
		{
			current = this[animation];
			current.time = 0;
			if (paths.Exists(p => p.clip == animation)) Engine.Animate(this);
			return true;
		}

		/// <summary>Puts the object where the playing clip's path has it; false once the clip is over.</summary>
		internal bool Sample()
		{
			ClipPath path = current == null || destroyed ? null : paths.Find(p => p.clip == current.name);
			if (path == null) return false;
			float t = Mathf.Clamp01(current.time / current.length) * (path.points.Length - 1);
			int i = Mathf.Min((int)t, path.points.Length - 2);
			transform.localPosition = Vector3.Lerp(path.points[i], path.points[i + 1], t - i);
			return current.time < current.length;
		}

		/// <summary>
		/// Plays at once whatever the queue mode, and CrossFade switches with no fade; Unity queues
		/// or blends.
		/// </summary>
		public AnimationState PlayQueued(string animation, QueueMode queue) { Play(animation); return current; }
		public void CrossFade(string animation, float fadeLength) { Play(animation); }
		public void Rewind(string name) { this[name].time = 0; }
		public void Stop() { current = null; }
	}

	public sealed class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public int priority = 128;
		public bool loop;
		float started = -1;

		public bool isPlaying { get { return started >= 0 && (loop || clip == null || Time.time - started < clip.length); } }
		public void Play() { started = Time.time; }
		/// <summary>
		/// Pause forgets the play position just as Stop does; Unity's Pause keeps it for UnPause.
		/// </summary>
		public void Pause() { started = -1; }
		public void Stop() { started = -1; }
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
	}
}
