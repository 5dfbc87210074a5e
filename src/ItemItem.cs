using UnityEngine;

/// <summary>
/// The time-bonus item on a block (BlockManager.SetTimeBonusItem puts it there): popping the block
/// adds its seconds to the round's clock.
/// </summary>
public class ItemItem : MonoBehaviour {
	[System.NonSerialized] public Transform _transform;

	// seconds of play it gives: the time item's "5 more seconds"
	public float _addTime = 5.0f;

	void Awake()
	{
		_transform = transform;
	}

	public void OnPang()
	{
		Global._leftGameTime += _addTime;
		Global.AudioPlay(Global.instanse._audioGetCherry);
		UIManager.instanse.ShowText("+" + _addTime + "s", _transform.position, 50, new Color(0.3f, 1f, 0.3f));
		Destroy(gameObject);
	}
}
