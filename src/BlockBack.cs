/*
 * Glass background behind a selected block. On Start it builds its sprite name from the base name
 * plus "6" and "G", sizes the sprite pixel-perfect, enlarges it 10%, and moves to _basePos.
 */
using UnityEngine;

public class BlockBack : MonoBehaviour {
	[System.NonSerialized] public Transform _transform;
	public UISprite _sprite;
	[System.NonSerialized] public Block _block;
	[System.NonSerialized] public Vector3 _basePos;
	
	Vector3 _offsetPos = Vector3.zero;
	
	string _spriteName = "blockB";
	
	void Awake()
	{
		_transform = transform;
	}
	
	void Start()
	{
		SetSpriteByIndex ();
		_sprite.spriteName = _spriteName+"G";
		_sprite.MakePixelPerfect();

		_sprite.cachedTransform.localScale *= 1.1f;
		
		_transform.localPosition = _basePos + _offsetPos;
	}
	
	void Update()
	{
	}
	
	void SetSpriteByIndex ()
	{
		_spriteName += "6";
	}
	
}
