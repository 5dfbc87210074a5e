// Stand-in for NGUI 2.x (Tasharen) widgets, panels, layout and NGUITools: no rendering; widgets keep their values.
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

// Values live in saved fields so Instantiate copies them. Asset references are kept in fields of
// type Object, which the engine leaves empty on built objects (a Texture or UIFont field would get
// a blank stand-in made for it).
public abstract class UIWidget : MonoBehaviour
{
	public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

	[SerializeField] Color mColor = Color.white;
	[SerializeField] Pivot mPivot = Pivot.Center;
	[SerializeField] int mDepth = 0;
	[SerializeField] Object mMat;
	[SerializeField] Object mTex;

	public Color color { get { return mColor; } set { mColor = value; } }
	public Pivot pivot { get { return mPivot; } set { mPivot = value; } }
	public int depth { get { return mDepth; } set { mDepth = value; } }
	public Transform cachedTransform { get { return transform; } }

	/// <summary>Never null once asked for, as NGUI makes a material for a widget that needs one.</summary>
	public virtual Material material
	{
		get
		{
			if ((mMat as Material) == null) mMat = new Material { name = name, mainTexture = mTex as Texture };
			return (Material)mMat;
		}
		set { mMat = value; }
	}

	public virtual Texture mainTexture
	{
		get
		{
			Texture t = mTex as Texture;
			if (t != null) return t;
			Material m = mMat as Material;
			return m != null ? m.mainTexture : null;
		}
		set
		{
			mTex = value;
			material.mainTexture = value;
		}
	}

	/// <summary>Nothing to snap without rendering; UITexture takes its texture's size.</summary>
	public virtual void MakePixelPerfect() { }
}

public class UISprite : UIWidget
{
	[SerializeField] string mSpriteName = "";
	public string spriteName { get { return mSpriteName; } set { mSpriteName = value; } }
}

public class UISlicedSprite : UISprite { }

public class UILabel : UIWidget
{
	[SerializeField] string mText = "";
	[SerializeField] Object mFont;
	[SerializeField] int mSpacingX = 0;
	[SerializeField] int mSpacingY = 0;

	public string text { get { return mText; } set { mText = value ?? ""; } }
	public UIFont font { get { return mFont as UIFont; } set { mFont = value; } }
	public int SpacingX { get { return mSpacingX; } set { mSpacingX = value; } }
	public int SpacingY { get { return mSpacingY; } set { mSpacingY = value; } }
}

public class UITexture : UIWidget
{
	/// <summary>As NGUI: the scale becomes the texture's size in pixels.</summary>
	public override void MakePixelPerfect()
	{
		Texture tex = mainTexture;
		if (tex == null) return;
		transform.localScale = new Vector3(tex.width, tex.height, 1f);
	}
}

public class UIPanel : MonoBehaviour { }
public class UIAnchor : MonoBehaviour { }
public class UIRoot : MonoBehaviour { }
public class UIFont : MonoBehaviour { }

public class UISlider : MonoBehaviour
{
	[SerializeField] float rawValue = 1f;
	public float sliderValue { get { return rawValue; } set { rawValue = Mathf.Clamp01(value); } }
}

/// <summary>Lays its active children out in cells, row by row (Horizontal) or column by column.</summary>
public class UIGrid : MonoBehaviour
{
	public enum Arrangement { Horizontal, Vertical }

	public Arrangement arrangement = Arrangement.Horizontal;
	public int maxPerLine = 0;			// cells per line; 0 puts everything on one line
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool sorted = false;			// by name
	public bool hideInactive = true;

	void Start() { Reposition(); }

	public void Reposition()
	{
		int x = 0, y = 0;
		foreach (Transform t in NGUITools.Children(transform, hideInactive, sorted))
		{
			float z = t.localPosition.z;
			t.localPosition = arrangement == Arrangement.Horizontal
				? new Vector3(cellWidth * x, -cellHeight * y, z)
				: new Vector3(cellWidth * y, -cellHeight * x, z);
			if (++x >= maxPerLine && maxPerLine > 0) { x = 0; ++y; }
		}
	}
}

/// <summary>Lays its active children out in a table. Without widget bounds every cell is
/// cellWidth by cellHeight, plus padding on each side.</summary>
public class UITable : MonoBehaviour
{
	public enum Direction { Down, Up }

	public int columns = 0;				// 0 puts everything in one row
	public Direction direction = Direction.Down;
	public Vector2 padding = Vector2.zero;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool sorted = false;			// by name
	public bool hideInactive = true;

	void Start() { Reposition(); }

	public void Reposition()
	{
		float w = cellWidth + padding.x * 2f, h = cellHeight + padding.y * 2f;
		int x = 0, y = 0;
		foreach (Transform t in NGUITools.Children(transform, hideInactive, sorted))
		{
			float py = padding.y + h * y;
			t.localPosition = new Vector3(padding.x + w * x, direction == Direction.Down ? -py : py, t.localPosition.z);
			if (++x >= columns && columns > 0) { x = 0; ++y; }
		}
	}
}

/// <summary>Sits on the clipped panel: moving the panel's transform moves its content.</summary>
public class UIDraggablePanel : MonoBehaviour
{
	public Vector3 scale = new Vector3(0f, 1f, 0f);	// the axes it scrolls along
	public float scrollWheelFactor = 1000f;			// local units per unit of Scroll delta

	public void MoveRelative(Vector3 relative)
	{
		transform.localPosition = transform.localPosition + relative;
	}

	/// <summary>A negative delta (wheel down) moves the content up, as NGUI's momentum does.</summary>
	public void Scroll(float delta)
	{
		if (!enabled || !gameObject.activeInHierarchy) return;
		MoveRelative(scale * (-delta * scrollWheelFactor));
	}
}

public static class NGUITools
{
	/// <summary>Instantiates the prefab under the parent, at its origin, unrotated, unscaled, on its layer.</summary>
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = Object.Instantiate(prefab) as GameObject;
		if (go != null && parent != null)
		{
			Transform t = go.transform;
			t.parent = parent.transform;
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
			go.layer = parent.layer;
		}
		return go;
	}

	/// <summary>The live children of t (active ones only when asked), in order or by name.</summary>
	internal static List<Transform> Children(Transform t, bool activeOnly, bool byName)
	{
		List<Transform> list = new List<Transform>();
		foreach (Transform c in t)
			if (c != null && (!activeOnly || c.gameObject.active)) list.Add(c);
		if (byName) list.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
		return list;
	}

	/// <summary>The first widget on go or below it, without making one.</summary>
	internal static UIWidget FindWidget(GameObject go)
	{
		UIWidget w = go.GetComponent(typeof(UIWidget)) as UIWidget;
		if (w != null) return w;
		foreach (Transform c in go.transform)
		{
			if (c == null) continue;
			w = FindWidget(c.gameObject);
			if (w != null) return w;
		}
		return null;
	}
}
