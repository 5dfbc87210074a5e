// Stand-in for CameraFade (the Unify-wiki screen-fade script used with iTween): the overlay colour changes over game time; nothing is drawn.
using UnityEngine;

/// <summary>
/// One "CameraFade" object holds the full-screen overlay colour. A fade in goes from the colour to
/// its transparent self, a fade out the other way, over the duration after the delay. The object
/// goes away when a fade ends fully transparent.
/// </summary>
public class CameraFade : MonoBehaviour
{
	static CameraFade mInstance;

	public Color m_CurrentScreenOverlayColor = new Color(0, 0, 0, 0);
	[SerializeField] Color mFromColor;
	[SerializeField] Color mTargetColor;
	[SerializeField] float mStartTime;
	[SerializeField] float mDuration;
	[SerializeField] bool mFading;

	/// <summary>The overlay, made when first needed.</summary>
	public static CameraFade instance
	{
		get
		{
			if (mInstance == null) mInstance = new GameObject("CameraFade").AddComponent<CameraFade>();
			return mInstance;
		}
	}

	public static void StartAlphaFade(Color newScreenOverlayColor, bool isFadeIn, float fadeDuration, float fadeDelay)
	{
		Color c = newScreenOverlayColor;
		Color clear = new Color(c.r, c.g, c.b, 0);
		CameraFade f = instance;
		f.mFromColor = isFadeIn ? c : clear;
		f.mTargetColor = isFadeIn ? clear : c;
		f.m_CurrentScreenOverlayColor = fadeDuration > 0f ? f.mFromColor : c;
		f.mStartTime = Time.time + fadeDelay;
		f.mDuration = fadeDuration;
		f.mFading = fadeDuration > 0f;
	}

	void Update()
	{
		if (!mFading || Time.time < mStartTime) return;
		float t = Mathf.Clamp01((Time.time - mStartTime) / mDuration);
		m_CurrentScreenOverlayColor = Color.Lerp(mFromColor, mTargetColor, t);
		if (t < 1f) return;
		mFading = false;
		if (m_CurrentScreenOverlayColor.a <= 0f)
		{
			if (ReferenceEquals(mInstance, this)) mInstance = null;
			Destroy(gameObject);
		}
	}
}
