// Stand-in for the SysFont plug-in for NGUI (native system-font labels and input): no rendering; they keep their values.
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

public class SysFont
{
	public enum Alignment { Left, Center, Right }
}

public class UISysFontLabel : UIWidget
{
	[SerializeField] string mText = "";
	[SerializeField] SysFont.Alignment mAlignment = SysFont.Alignment.Center;
	[SerializeField] int mMaxWidthPixels = 2048;
	[SerializeField] int mMaxHeightPixels = 2048;

	public string Text { get { return mText; } set { mText = value ?? ""; } }
	public SysFont.Alignment Alignment { get { return mAlignment; } set { mAlignment = value; } }
	public int MaxWidthPixels { get { return mMaxWidthPixels; } set { mMaxWidthPixels = value; } }
	public int MaxHeightPixels { get { return mMaxHeightPixels; } set { mMaxHeightPixels = value; } }
}

/// <summary>
/// A text field. The start types into `selected` (the input last tapped, or else the newest live
/// one) with Submit, which sets `text` and sends OnSubmit(text) to the event receiver. Without a
/// receiver set, it goes up the tree from this object (in the prefab the receiver was the item
/// holding the field, e.g. ItemRank).
/// </summary>
public class UIInputSysFont : MonoBehaviour
{
	public int maxChars = 0;				// 0: no limit
	public string mDefaultText = "";		// shown while empty
	public string functionName = "OnSubmit";
	[SerializeField] string mText = "";
	[SerializeField] Object mEventReceiver;	// an Object field: the engine leaves it empty on built objects

	static UIInputSysFont mSelected;
	static List<UIInputSysFont> mLive = new List<UIInputSysFont>();

	public string text { get { return mText; } set { mText = Cut(value ?? ""); } }
	public GameObject eventReceiver { get { return mEventReceiver as GameObject; } set { mEventReceiver = value; } }

	public static UIInputSysFont selected
	{
		get
		{
			if (mSelected != null && mSelected.gameObject.activeInHierarchy) return mSelected;
			mLive.RemoveAll(i => i == null);
			for (int i = mLive.Count - 1; i >= 0; i--)
				if (mLive[i].enabled && mLive[i].gameObject.activeInHierarchy) return mLive[i];
			return null;
		}
		set { mSelected = value; }
	}

	void Awake() { mLive.Add(this); }
	void OnDestroy() { mLive.Remove(this); if (ReferenceEquals(mSelected, this)) mSelected = null; }

	void OnSelect(bool isSelected)
	{
		if (isSelected) mSelected = this;
		else if (ReferenceEquals(mSelected, this)) mSelected = null;
	}

	void OnPress(bool isPressed) { if (isPressed) OnSelect(true); }

	/// <summary>Typed text confirmed: sets text (cut to maxChars) and sends OnSubmit(text).</summary>
	public void Submit(string typed)
	{
		text = typed;
		if (eventReceiver != null)
		{
			eventReceiver.SendMessage(functionName, mText, SendMessageOptions.DontRequireReceiver);
			return;
		}
		// No receiver set: up the tree, as Unity's SendMessageUpwards.
		for (Transform t = transform; t != null; t = t.parent)
			t.gameObject.SendMessage(functionName, mText, SendMessageOptions.DontRequireReceiver);
	}

	string Cut(string s) { return maxChars > 0 && s.Length > maxChars ? s.Substring(0, maxChars) : s; }
}
