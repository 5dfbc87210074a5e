/*
 * Draws a boss attack as a line from the boss to a target block, with a ball at each end, and
 * removes itself after half a second. Update animates it: the ball type pulls the line's start
 * onto the block, and every 0.05 s the textures flicker. If it is destroyed during play with a
 * stone or ice flag set, it pauses the game to show that help popup. A static flag limits this to
 * once per session and a PlayerPrefs key to once per install.
 */
using UnityEngine;

public class EffectEnemyAttack : MonoBehaviour {
	
	public EffectEnemyAttackType _type;
	
	[System.NonSerialized]
	public Block _targetBlock;
	[System.NonSerialized]
	public Boss _startEnemy;
	
	public GameObject _ballStart;
	public GameObject _ballEnd;

	private LineRenderer _lineRenderer;
	private Material _material;
	
	private Vector3 startPos;
	private Vector3 endPos;

	private float _timer = 1;
	
	public bool checkHelpIce;
	public bool checkHelpStone;
	public static bool check_checkHelpStone;
	public static bool check_checkHelpIce = false;
	
	void Start () {
		_lineRenderer = GetComponent<LineRenderer>();
		_material = renderer.material;
		
		// The line starts left of and above the boss's position, offset by fractions of its
		// collider size.
		Vector3 startOffset = new Vector3(_startEnemy._rigidbody.collider.bounds.size.x*-0.2f,_startEnemy._rigidbody.collider.bounds.size.y * 0.4f,0);
		
		startPos = _startEnemy._transform.position + startOffset;
		endPos = _targetBlock._transform.position;
		
		_lineRenderer.SetPosition(0,startPos);
		_lineRenderer.SetPosition(1,endPos);
		
		Vector3 gap = startPos-endPos;
		float gapLenSQ = gap.sqrMagnitude;
		if(_type == EffectEnemyAttackType.eThunderbolt){
			// Thunderbolt tiling grows with the squared length, e.g. a 4-unit gap gives a scale of
			// 2.
			_material.mainTextureScale = new Vector2(gapLenSQ/8,1);
		}
		if(_ballStart){
			_ballStart.renderer.material.renderQueue = Global._renderQueueEffect+1;
			_ballStart.transform.position = startPos;
			// Z is dropped so the start ball only turns within the screen plane to point along the
			// line.
			gap.z = 0;
			_ballStart.transform.rotation = Quaternion.FromToRotation(Vector3.up,gap.normalized);
		}
		
		_ballEnd.renderer.material.renderQueue = Global._renderQueueEffect+1;
		_ballEnd.transform.position = endPos;
		
		Destroy(gameObject,0.5f);
	}
	
	void OnDestroy(){
		if(GameManager.instanse != null && GameManager.instanse.State == GameState.ePlay){
			if(checkHelpIce){
				if(!check_checkHelpIce){
					check_checkHelpIce = true;
					if(!PlayerPrefs.HasKey("checkHelpIce")){
						PlayerPrefs.SetInt("checkHelpIce",1);
						PopupHelp popupHelp = TopUIManager.instance.OpenPopupHelp().GetComponent<PopupHelp>();
						popupHelp._textData = EString.eHelp_Ice;
						popupHelp._imageData = "Texture/helpIceDes";
						GameManager.instanse.GamePause();
					}
				}
			}else if(checkHelpStone){
				if(!check_checkHelpStone){
					check_checkHelpStone = true;
					if(!PlayerPrefs.HasKey("checkHelpStone")){
						PlayerPrefs.SetInt("checkHelpStone",1);
						PopupHelp popupHelp = TopUIManager.instance.OpenPopupHelp().GetComponent<PopupHelp>();
						popupHelp._textData = EString.eHelp_Stone;
						popupHelp._imageData = "Texture/helpStoneDes";
						GameManager.instanse.GamePause();
					}
				}
			}
		}
	}
	
	float _offsetTimer;
	bool _offsetSwitch;
	void Update () {
		if(_type == EffectEnemyAttackType.eBall){
			// _timer falls from 1 to 0 in half a second of unscaled time, sliding the line's start
			// from the boss to the block; Lerp clamps once it goes below 0.
			_timer -= Global._deltaTimeNoScale*2;
			_lineRenderer.SetPosition(0,Vector3.Lerp(endPos,startPos,_timer));
		}
		_offsetTimer -= Global._deltaTime;
		// _offsetTimer starts at 0, so the flicker fires on the first frame.
		if(_offsetTimer < 0){
			_offsetTimer = 0.05f;
			if(_type == EffectEnemyAttackType.eThunderbolt){
				_material.mainTextureOffset = Vector2.right * Random.value;
			}
			_offsetSwitch = !_offsetSwitch;
			if(_offsetSwitch){
				if(_ballStart){
					_ballStart.renderer.material.mainTextureOffset = new Vector2(0.5f,0);
				}
				_ballEnd.renderer.material.mainTextureOffset = new Vector2(0.5f,0);
			}else{
				if(_ballStart){
					_ballStart.renderer.material.mainTextureOffset = Vector2.zero;
				}
				_ballEnd.renderer.material.mainTextureOffset = Vector2.zero;
			}
		}
	}
}
