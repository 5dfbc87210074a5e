/*
 * Plays the "call" sprite animation at 15 frames per second: frames 1 to 11 once, then 8 to 12
 * back and forth, until ReCallEffect restarts it. The sprite is only rebuilt when the frame
 * changes.
 */
using UnityEngine;

public class EffectCall : MonoBehaviour {
	public UISprite _sprite;
	
	private float timer = 1;
	private int frame = 1;
	private int shownFrame = 1;

	void Start () {
	
	}
	
	public void ReCallEffect(){
		timer = 1;
		frame = 1;
		gameObject.SetActiveRecursively(true);
	}
	
	void Update () {
		timer += Global._deltaTime*15;
		frame = (int)timer;
		if(frame >= 12){
			frame = 8 + (int)Mathf.PingPong (timer, 4);
		}
		if(shownFrame != frame){
			shownFrame = frame;
			_sprite.spriteName = "call" + string.Format("{0:D2}",shownFrame);
			_sprite.MakePixelPerfect();
			_sprite.cachedTransform.localScale *= 2.5f;
		}
	}
}
