// Stand-in for NGUI 2.x tweens (UITweener, TweenColor, TweenPosition, TweenRotation, TweenScale), in game time.
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Plays while enabled, as NGUI's do: waits `delay` after its first frame (or after Reset), then
/// moves mFactor toward 1 (forward) or 0 by deltaTime/duration and applies the eased value. A Once
/// tween that ends disables itself and sends callWhenFinished to eventReceiver.
/// A tween the engine made for a built object has no authored values: until the code plays it,
/// resets it or gives it values, it runs its time without touching its object.
/// </summary>
public abstract class UITweener : MonoBehaviour
{
	public enum Method { Linear, EaseIn, EaseOut, EaseInOut }
	public enum Style { Once, Loop, PingPong }

	public Method method = Method.Linear;
	public Style style = Style.Once;
	public float delay = 0f;
	public float duration = 1f;
	public string callWhenFinished;
	public float mFactor = 0f;				// 0 at from, 1 at to
	[SerializeField] Object mEventReceiver;	// an Object field: the engine leaves it empty on built objects

	float mDirection = 1f;					// +1 toward to, -1 toward from
	bool mStarted;							// the delay has been measured from this frame
	float mStartTime;
	bool mTouched;							// played or reset by the code

	public GameObject eventReceiver { get { return mEventReceiver as GameObject; } set { mEventReceiver = value; } }
	public Transform cachedTransform { get { return transform; } }

	/// <summary>Enables it and plays from the current factor toward 1 (forward) or 0.</summary>
	public void Play(bool forward)
	{
		mTouched = true;
		mDirection = forward ? 1f : -1f;
		enabled = true;
	}

	/// <summary>Back to the start of the current direction; the delay counts again.</summary>
	public void Reset()
	{
		mTouched = true;
		mStarted = false;
		mFactor = mDirection < 0f ? 1f : 0f;
		Sample(mFactor, false);
	}

	void Update()
	{
		float time = Time.time;
		if (!mStarted) { mStarted = true; mStartTime = time + delay; }
		if (time < mStartTime) return;

		mFactor += mDirection * (duration > 0f ? 1f / duration : 1000f) * Time.deltaTime;
		if (style == Style.Loop)
		{
			if (mFactor > 1f) mFactor -= Mathf.FloorToInt(mFactor);
			else if (mFactor < 0f) mFactor -= Mathf.FloorToInt(mFactor);
		}
		else if (style == Style.PingPong)
		{
			if (mFactor > 1f) { mFactor = 1f - (mFactor - Mathf.FloorToInt(mFactor)); mDirection = -mDirection; }
			else if (mFactor < 0f) { mFactor = -mFactor; mFactor -= Mathf.FloorToInt(mFactor); mDirection = -mDirection; }
		}

		if (style == Style.Once && (mFactor > 1f || mFactor < 0f))
		{
			mFactor = Mathf.Clamp01(mFactor);
			Sample(mFactor, true);
			enabled = false;
			GameObject receiver = eventReceiver;
			if (receiver != null && !string.IsNullOrEmpty(callWhenFinished))
				receiver.SendMessage(callWhenFinished, this, SendMessageOptions.DontRequireReceiver);
		}
		else Sample(mFactor, false);
	}

	/// <summary>Applies the eased factor.</summary>
	void Sample(float factor, bool isFinished)
	{
		if (!mTouched && !HasValues()) return;
		float v = Mathf.Clamp01(factor);
		const float halfPi = Mathf.PI * 0.5f;
		if (method == Method.EaseIn) v = 1f - Mathf.Cos(v * halfPi);				// slow start
		else if (method == Method.EaseOut) v = Mathf.Sin(v * halfPi);				// slow end
		else if (method == Method.EaseInOut) v = 0.5f - 0.5f * Mathf.Cos(v * Mathf.PI);	// slow both ends
		OnUpdate(v, isFinished);
	}

	/// <summary>False while from and to still hold their defaults.</summary>
	protected virtual bool HasValues() { return true; }

	protected abstract void OnUpdate(float factor, bool isFinished);
}

/// <summary>Tweens the colour of the widget on its object or below it.</summary>
public class TweenColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;

	protected override bool HasValues() { return !Same(from, Color.white) || !Same(to, Color.white); }

	static bool Same(Color a, Color b) { return a.r == b.r && a.g == b.g && a.b == b.b && a.a == b.a; }

	protected override void OnUpdate(float factor, bool isFinished)
	{
		UIWidget w = NGUITools.FindWidget(gameObject);
		if (w != null) w.color = Color.Lerp(from, to, factor);
	}
}

public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	protected override bool HasValues() { return from != Vector3.zero || to != Vector3.zero; }

	protected override void OnUpdate(float factor, bool isFinished)
	{
		cachedTransform.localPosition = from * (1f - factor) + to * factor;
	}
}

/// <summary>from and to are Euler angles; the angles themselves are interpolated.</summary>
public class TweenRotation : UITweener
{
	public Vector3 from;
	public Vector3 to;

	protected override bool HasValues() { return from != Vector3.zero || to != Vector3.zero; }

	protected override void OnUpdate(float factor, bool isFinished)
	{
		cachedTransform.localRotation = Quaternion.Euler(from * (1f - factor) + to * factor);
	}
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	protected override bool HasValues() { return from != Vector3.one || to != Vector3.one; }

	protected override void OnUpdate(float factor, bool isFinished)
	{
		cachedTransform.localScale = from * (1f - factor) + to * factor;
	}
}
