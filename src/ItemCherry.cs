using UnityEngine;

/// <summary>
/// A cherry on a block, or one dropped by a beaten boss or a cherry animal. OnPang sends it flying
/// to the HUD's cherry counter, where it adds to the round's cherries; OnRemove drops it uncounted.
/// A big cherry (a blueberry in the blueberry event) is worth more than a small one.
/// </summary>
public class ItemCherry : MonoBehaviour {
	// cherries flying to the counter; GameManager ends the round only when none is left
	public static int _cherryCount = 0;

	[System.NonSerialized] public Transform _transform;
	[System.NonSerialized] public TweenPosition _twPosition;	// the move on this object (callers may set its delay)
	[System.NonSerialized] public bool _bigCherry;

	public UISprite _sprite;
	public float _flyTime = 0.6f;

	bool _flying;

	void Awake()
	{
		_transform = transform;
		_twPosition = GetComponent<TweenPosition>();
	}

	void Start()
	{
		SetSprite();
	}

	void SetSprite()
	{
		if(!_bigCherry)
			_sprite.spriteName = "cherry";
		else if(Global._gameEventBlueberry)
			_sprite.spriteName = "blueberry";
		else
			_sprite.spriteName = "cherryBig";
	}

	/// <summary>
	/// Collected: leaves its block (which falls and refills) for the HUD panel and flies to the
	/// cherry counter. A delay set on _twPosition before this call is kept.
	/// </summary>
	public void OnPang()
	{
		if(_flying)
			return;
		_flying = true;
		_cherryCount++;
		SetSprite();

		Transform panel = UIManager.instanse._uiPanel.transform;
		_transform.parent = panel;

		_twPosition.method = UITweener.Method.EaseIn;
		_twPosition.from = _transform.localPosition;
		_twPosition.to = panel.InverseTransformPoint(UIManager.instanse._cherry.transform.position);
		_twPosition.duration = _flyTime;
		_twPosition.eventReceiver = gameObject;
		_twPosition.callWhenFinished = "EndMove";
		_twPosition.Reset();
		_twPosition.Play(true);
	}

	/// <summary>
	/// Dropped without counting (in the bonus stage a released block loses its cherry).
	/// </summary>
	public void OnRemove()
	{
		if(_flying)
			return;
		Destroy(gameObject);
	}

	/// <summary>
	/// Arrived at the counter: a small cherry gives Global._getCherryCount, a big one
	/// Global._getBlueberryCount (data0l cherryCount 2 and blueberryCount 10; a cherry animal's
	/// text shows its big cherries times 10).
	/// </summary>
	void EndMove()
	{
		if(!_flying)
			return;
		_flying = false;
		_cherryCount--;

		if(_bigCherry)
			Global._cherryCount += Global._getBlueberryCount;
		else
			Global._cherryCount += Global._getCherryCount;
		Global.AudioPlay(Global.instanse._audioGetCherry);

		Destroy(gameObject);
	}

	void OnDestroy()
	{
		// Gone in flight (the scene ended): it no longer holds the round's end.
		if(_flying)
		{
			_flying = false;
			_cherryCount--;
		}
	}
}
