/*
 * Throws a stone along a curved path from its spawn point through two fixed points, and keeps a
 * static list of live stones. The Start coroutine flies it in two halves: a spinning first half
 * that eases out, then a straight-timed second half that checks each frame for contact with the
 * front target enemy. A hit scores, damages that enemy and destroys the stone. A miss hands the
 * stone to physics and removes it two seconds later.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BlockStone : MonoBehaviour {
	/// <summary>
	/// Stones join in Start and leave in OnDestroy, so Count already includes this stone when the
	/// speed bonus is read.
	/// </summary>
	public static List<BlockStone> _stoneList = new List<BlockStone>();
	[System.NonSerialized]
	public Transform _transform;
	public Texture2D _texture;
	private Collider _collider;
	public GameObject _objEffect;
	void Awake(){
		_transform = transform;
		_collider = collider;
	}
	void OnDestroy(){
		_stoneList.Remove(this);
	}
	IEnumerator Start(){
		renderer.material.mainTexture = _texture;
		_stoneList.Add(this);
		Vector3[] path = new Vector3[3];
		path [0] = _transform.localPosition;
		path [1] = new Vector3 (183, 612, -323);
		path [2] = new Vector3 (154, 811, 451);
		Vector3[] outPath = iTween.PathControlPointGenerator (path);
		float pos = 0;
		// Each stone thrown while others are still alive flies the first half of its arc faster:
		// the second live stone adds 0.15, the third 0.3, so the speed factor rises from 0.5 to
		// 0.65 to 0.8.
		float addDelta = (_stoneList.Count-1) * 0.15f;
		yield return new WaitForSeconds(0.1f);
		while(true){
			// pos runs from 0 to 0.5 here and maps to path fraction sin(pi*pos)*0.5, e.g. pos 0.25
			// gives about 0.354; at 0.5 the stone sits exactly at the path midpoint with its yaw
			// turned -180 degrees.
			pos += Global._deltaTime * (0.5f+addDelta);
			if(pos >= 0.5f){
				pos = 0.5f;
				_transform.localPosition = iTween.Interp (outPath, Mathf.Sin (Mathf.PI * pos)*0.5f);
				break;
			}else{
				float ratio = Mathf.Sin (Mathf.PI * pos)*0.5f;
				_transform.localRotation = Quaternion.Euler (new Vector3 (0, -360f*ratio, 0));
				_transform.localPosition = iTween.Interp (outPath, ratio);
				yield return null;
			}
		}
		// The second half carries pos on from 0.5 to 1 with no easing, tilted by a fixed 30
		// degrees.
		_transform.localRotation = Quaternion.Euler (new Vector3 (30, 0, 0));
		while(true){
			pos += Global._deltaTime;
			if(pos >= 1.0f){
				pos = 1f;
				Vector3 beforePos = _transform.localPosition;
				_transform.localPosition = iTween.Interp (outPath, pos);
				rigidbody.isKinematic = false;
				// The velocity is the displacement of this last step, so the stone keeps going the
				// way it was heading once physics takes over.
				rigidbody.velocity = _transform.localPosition - beforePos;
				break;
			}else{
				if(EnemyManager.instanse._targetEnemy.Count > 0){
					if(_collider.bounds.Intersects(EnemyManager.instanse._targetEnemy[0]._rigidbody.collider.bounds)){
						Instantiate(_objEffect,_transform.position,Quaternion.identity);
						float score = Global.stoneScore;
						Global._debugAnimalScore += (int)score;
						Global._score += (int)score;
						EnemyManager.instanse._targetEnemy[0].OnDamage(Global.stoneDamage,score);
						Global.AudioPlay(Global.instanse._audioHitStone);
						Destroy(gameObject);
						yield break;
					}
				}
				_transform.localPosition = iTween.Interp (outPath, pos);
				yield return null;
			}
		}
		yield return new WaitForSeconds(2f);
		Destroy(gameObject);
	}
}
