/*
 * Draws a link between two blocks. Every frame it moves to their world midpoint and points its up
 * axis from block B toward block A; both blocks must be set before Start.
 */
using UnityEngine;

public class BlockConnect : MonoBehaviour {
	[System.NonSerialized] public Block _blockA;
	[System.NonSerialized] public Block _blockB;
	
	Transform _transform;
	
	void Awake()
	{
		_transform = transform;
	}
	
	void Start () {
		_transform.localScale = new Vector3(39,126,1)*1.1f;
		Reflesh();
	}
	
	void Update () {
		Reflesh();
	}
	
	void Reflesh() {
		Vector3 dir = (_blockA._transform.localPosition-_blockB._transform.localPosition).normalized;
		_transform.position = (_blockA._transform.position+_blockB._transform.position)*0.5f;
		_transform.localRotation = Quaternion.FromToRotation(Vector3.up, dir);
	}
}
