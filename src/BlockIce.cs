/*
 * Ice overlay that keeps EnemyManager._iceCount in step with live ice, adding one on Start and
 * removing one on destroy. OnPang spawns a break effect, plays a sound, destroys the ice and
 * awards score.
 */
using UnityEngine;

public class BlockIce : MonoBehaviour {
	void Start()
	{
		EnemyManager._iceCount ++;

		transform.localScale = Global._blockAnimalSize;
	}

	public void OnPang()
	{
		GameObject effect = Instantiate(BlockManager.instanse._objIceBreakEffect) as GameObject;
		effect.transform.position = transform.position+Vector3.back*0.1f;

		Global.AudioPlay(Global.instanse._audioGlassBreak);

		Destroy(gameObject);

		UIManager.instanse.AddScore(Global.iceScore, transform.position+Vector3.back*0.1f, 50);
	}

	void OnDestroy()
	{
		EnemyManager._iceCount --;
	}

}
