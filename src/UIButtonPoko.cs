using UnityEngine;

/// <summary>
/// The game's button. A tap (NGUI's OnClick) sends functionName to target, or to this object when
/// no target is set; taps within nextClickDelay tenths of a second of the last one are ignored.
/// While bLoopAnimation is on the button gently pulses (_scale of its size, _scaleSpeed radians a
/// second), and it shrinks a little while pressed.
/// </summary>
public class UIButtonPoko : MonoBehaviour {

	// Kept as an Object so the engine does not give a built button a stand-in target of its own.
	[SerializeField] Object _target;
	public string functionName;
	public bool bLoopAnimation = true;
	public float _scale = 0.05f;
	public float _scaleSpeed = 5f;
	// Tenths of a second after a tap during which further taps are ignored; 0 lets every tap through.
	public int nextClickDelay = 0;

	float _nextClickTime = 0f;
	float _appliedScale = 1f;	// the factor last applied to localScale
	bool _pressed = false;

	public GameObject target {
		get { return _target as GameObject; }
		set { _target = value; }
	}

	void Update () {
		float factor = 1f;
		if(bLoopAnimation) {
			factor = 1f + _scale * Mathf.Sin(Time.realtimeSinceStartup * _scaleSpeed);
		}
		if(_pressed) {
			factor *= 0.9f;
		}
		// Applied relative to the last factor, so sizes the code sets in between are kept.
		if(_appliedScale != 0f && factor != _appliedScale) {
			transform.localScale = transform.localScale * (factor / _appliedScale);
			_appliedScale = factor;
		}
	}

	void OnPress (bool isPressed) {
		_pressed = isPressed;
	}

	void OnClick () {
		// Real time, so the guard also ends while the game is paused.
		if(Time.realtimeSinceStartup < _nextClickTime) {
			return;
		}
		_nextClickTime = Time.realtimeSinceStartup + nextClickDelay * 0.1f;

		if(string.IsNullOrEmpty(functionName)) {
			return;
		}
		GameObject receiver = target != null ? target : gameObject;
		receiver.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
	}
}
