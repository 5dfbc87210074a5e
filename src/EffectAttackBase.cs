/*
 * Base for attack effects: a static count of live instances kept by Awake and OnDestroy, plus
 * start position and damage fields.
 */
using UnityEngine;

public abstract class EffectAttackBase : MonoBehaviour {
	public static int _allCount = 0;
	
	[System.NonSerialized]
	public Transform _transform;
	
	[System.NonSerialized]
	public Vector3 _startPos;
	
	[System.NonSerialized]
	public float _damage;
	
	void Awake(){
		_allCount++;
		_transform = transform;
	}
	
	void Start(){
		
	}
	
	void OnDestroy(){
		_allCount--;
	}
}
