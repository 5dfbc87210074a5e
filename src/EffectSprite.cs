/*
 * Plays a frame-by-frame UISprite animation whose sprite names are a prefix plus the frame index,
 * shown at a random rotation, and destroys the object after the last frame.
 */
using UnityEngine;
using System;

public class EffectSprite : MonoBehaviour 
{

	//===========================================================================
	//シーケンス用の宣言
	//===========================================================================
	public string _prefix = string.Empty;
	public int _frameCount;
	public float _frameDelta = 0.1f;
	private float _timer;
	private int count;
	//===========================================================================
	UISprite _sprite;
	Transform _transform;
	
	float scale = 1.3f;
	// Use this for initialization
	void Awake () 
	{	
		_transform = transform;
	}

	void Start () 
	{
		_sprite = GetComponent<UISprite>();
		_sprite.spriteName = _prefix + "0";
		
		_transform.Rotate(Vector3.forward * 360.0f * UnityEngine.Random.value);
		
		// MakePixelPerfect resizes the sprite to its source pixels, so the 1.3 scale has to be
		// reapplied after every call.
		_sprite.MakePixelPerfect();
		_transform.localScale = _transform.localScale * scale;
	}

	void Update () 
	{
		_timer += Global._deltaTimeNoScale;

		if (_timer > _frameDelta)
		{
			// Subtracting instead of zeroing keeps the leftover time. With _frameCount 4 and
			// _frameDelta 0.1, frames 0 to 3 play over about 0.4 seconds.
			_timer -= _frameDelta;
			
			count++;
			if (count >= _frameCount)
			{
				Destroy(this.gameObject);
			}
			else
			{
				_sprite.spriteName = _prefix + count.ToString() ;
				_sprite.MakePixelPerfect();
				_transform.localScale = _transform.localScale * scale;
			}	
		}
	}
}
