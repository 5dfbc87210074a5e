// Stand-in for iTween (pixelplacement): MoveTo in game time, and the Catmull-Rom path helpers the game's copy made public.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// MoveTo puts an iTween component on the target. After `delay` seconds it moves the target from
/// where it then is to `position` in `time` seconds along the ease curve, sends `oncomplete` (when
/// given) and removes itself. A newer MoveTo on the same object replaces a running one.
/// </summary>
public class iTween : MonoBehaviour
{
	public enum EaseType { easeInBack, easeOutBack, linear }

	static List<iTween> running = new List<iTween>();

	// saved, so a clone of a moving object carries on the same move
	[SerializeField] Vector3 mFrom;
	[SerializeField] Vector3 mTo;
	[SerializeField] float mTime = 1f;
	[SerializeField] float mDelay;
	[SerializeField] float mClock;			// game seconds since the move was given
	[SerializeField] bool mLocal;
	[SerializeField] bool mStarted;
	[SerializeField] bool mDone;
	[SerializeField] EaseType mEase = EaseType.linear;
	[SerializeField] string mOnComplete;
	[SerializeField] Object mOnCompleteTarget;

	/// <summary>Keys: time (1), position, delay (0), islocal (false), easetype (linear),
	/// oncomplete and oncompletetarget (the target).</summary>
	public static void MoveTo(GameObject target, Hashtable args)
	{
		if (target == null) return;
		running.RemoveAll(t => t == null);
		foreach (iTween old in running.ToArray())
			if (old.gameObject == target) { old.mDone = true; running.Remove(old); Destroy(old); }

		iTween it = target.AddComponent<iTween>();
		it.mTime = args.ContainsKey("time") ? Convert.ToSingle(args["time"]) : 1f;
		it.mDelay = args.ContainsKey("delay") ? Convert.ToSingle(args["delay"]) : 0f;
		it.mLocal = args.ContainsKey("islocal") && (bool)args["islocal"];
		it.mTo = args.ContainsKey("position") ? (Vector3)args["position"] : (it.mLocal ? target.transform.localPosition : target.transform.position);
		object ease = args["easetype"];
		if (ease is EaseType e) it.mEase = e;
		else if (ease is string s && Enum.TryParse(s, out EaseType named)) it.mEase = named;
		it.mOnComplete = args["oncomplete"] as string;
		it.mOnCompleteTarget = args.ContainsKey("oncompletetarget") ? args["oncompletetarget"] as GameObject : target;
		running.Add(it);
	}

	void Update()
	{
		if (mDone) return;
		mClock += Time.deltaTime;
		if (mClock < mDelay) return;
		if (!mStarted)
		{
			mStarted = true;
			mFrom = mLocal ? transform.localPosition : transform.position;
		}
		float p = mTime > 0f ? Mathf.Clamp01((mClock - mDelay) / mTime) : 1f;
		Put(p >= 1f ? mTo : Ease(mFrom, mTo, p));
		if (p < 1f) return;

		mDone = true;
		running.Remove(this);
		GameObject receiver = mOnCompleteTarget as GameObject;
		if (!string.IsNullOrEmpty(mOnComplete) && receiver != null)
			receiver.SendMessage(mOnComplete, null, SendMessageOptions.DontRequireReceiver);
		Destroy(this);
	}

	void Put(Vector3 p)
	{
		if (mLocal) transform.localPosition = p;
		else transform.position = p;
	}

	Vector3 Ease(Vector3 a, Vector3 b, float t)
	{
		// Back easing overshoots by the classic s = 1.70158 (10% of the distance).
		const float s = 1.70158f;
		float k = t;
		if (mEase == EaseType.easeInBack) k = t * t * ((s + 1f) * t - s);
		else if (mEase == EaseType.easeOutBack) { float u = t - 1f; k = u * u * ((s + 1f) * u + s) + 1f; }
		return a + (b - a) * k;
	}

	/// <summary>The path with one made-up point at each end, which a Catmull-Rom curve needs to pass
	/// through every given point: each end mirrored through its neighbour, or, for a closed path
	/// (first point == last), the points next to the join.</summary>
	public static Vector3[] PathControlPointGenerator(Vector3[] path)
	{
		int n = path.Length;
		Vector3[] pts = new Vector3[n + 2];
		Array.Copy(path, 0, pts, 1, n);
		if (n >= 3 && path[0] == path[n - 1])
		{
			pts[0] = path[n - 2];
			pts[n + 1] = path[1];
		}
		else
		{
			pts[0] = path[0] + (path[0] - path[1]);
			pts[n + 1] = path[n - 1] + (path[n - 1] - path[n - 2]);
		}
		return pts;
	}

	/// <summary>The point at t (0..1 over the whole path) of the uniform Catmull-Rom spline through
	/// pts[1]..pts[Length-2]; pts[0] and pts[Length-1] only shape the ends.</summary>
	public static Vector3 Interp(Vector3[] pts, float t)
	{
		int sections = pts.Length - 3;
		int i = Mathf.Clamp(Mathf.FloorToInt(t * sections), 0, sections - 1);
		float u = t * sections - i;
		Vector3 p0 = pts[i], p1 = pts[i + 1], p2 = pts[i + 2], p3 = pts[i + 3];
		// C(u) = 1/2 (2 p1 + (p2 - p0) u + (2 p0 - 5 p1 + 4 p2 - p3) u^2 + (3 p1 - p0 - 3 p2 + p3) u^3)
		return 0.5f * (2f * p1
			+ (p2 - p0) * u
			+ (2f * p0 - 5f * p1 + 4f * p2 - p3) * (u * u)
			+ (3f * p1 - p0 - 3f * p2 + p3) * (u * u * u));
	}
}
