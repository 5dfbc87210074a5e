/*
 * Swings the animal icon back and forth by up to 8 degrees over time.
 */
using UnityEngine;

public class BlockAnimalIcon : MonoBehaviour {
	[System.NonSerialized] public Transform _transform;
	public UITexture _texture;
	
	void Awake()
	{
		_transform = transform;
	}
	
	void Start () {
	}
	
	void Update () {
		_transform.rotation = Quaternion.Euler(0,0,Mathf.Sin(Time.time*10.0f)*8.0f);
	}
}
