using UnityEngine;

/// <summary>
/// Screen shake: while playing it moves its object around where it is by up to `amount`, fading
/// out toward the end, and puts it back when it ends. The shake is added as an offset, so another
/// tween moving the same object keeps its own motion.
/// </summary>
public class TweenNoise : UITweener {

	public float amount = 10f;

	Vector3 _offset = Vector3.zero;		// what the last frame added to localPosition

	public TweenNoise () {
		duration = 0.5f;
	}

	// Nothing to author: it shakes only once the code plays or resets it.
	protected override bool HasValues () {
		return false;
	}

	protected override void OnUpdate (float factor, bool isFinished) {
		Vector3 offset = Vector3.zero;
		if(!isFinished && factor < 1f) {
			float strength = amount * (1f - factor);
			offset = new Vector3(Random.Range(-strength, strength), Random.Range(-strength, strength), 0f);
		}
		cachedTransform.localPosition = cachedTransform.localPosition - _offset + offset;
		_offset = offset;
	}
}
