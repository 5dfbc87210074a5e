/*
 * Draws a short-lived beam effect from a start point to a target. Start places the line and the
 * two ball sprites, Update shrinks the line toward the target and flickers the balls' texture, and
 * the object destroys itself after half a second. When it is destroyed during play, it may open a
 * one-time help popup for ice or stone and pause the game. The popup is guarded both by a static
 * per-run flag and by a PlayerPrefs key.
 */
using UnityEngine;
using System;

public class EffectLuckyAttack : MonoBehaviour 
{
	/// <summary>
	/// _startPos and _targetPos must be set by the spawner before Start runs, since Start copies
	/// them only once.
	/// </summary>
	[NonSerialized]
	public Vector3		_targetPos;
	[NonSerialized]
	public Vector3		_startPos;
	public GameObject 	_ballStart;
	public GameObject 	_ballEnd;

	LineRenderer _lineRenderer;
	Material	_material;

	Vector3 startPos;
	Vector3 endPos;
	
	/// <summary>
	/// _timer falls from 1 to 0 at twice the unscaled speed, so it reaches 0 after 0.5 seconds, the
	/// same delay that is passed to Destroy.
	/// </summary>
	float _timer = 1;

	public bool	checkHelpIce;
	public bool	checkHelpStone;
	public static bool check_checkHelpStone;

	// Use this for initialization
	void Start () 
	{
		_lineRenderer = GetComponent<LineRenderer>();
		_material = renderer.material;

		startPos = _startPos;
		endPos = _targetPos;
		
		_lineRenderer.SetPosition(0,startPos);
		_lineRenderer.SetPosition(1,endPos);

		{
			Vector3 gap = startPos - endPos;
			float gapLenSQ = gap.sqrMagnitude;

			if(_ballStart)
			{
				_ballStart.renderer.material.renderQueue = Global._renderQueueEffect+1;
				_ballStart.transform.position = startPos;

				// Flattening z keeps the rotation in the screen plane, so the start ball's up axis
				// turns along the beam toward the start point.
				gap.z = 0.0f;
				_ballStart.transform.rotation = Quaternion.FromToRotation(Vector3.up, gap.normalized);
			}

			_ballEnd.renderer.material.renderQueue = Global._renderQueueEffect+1;
			_ballEnd.transform.position = endPos;
		}

		Destroy(gameObject, 0.5f);
	}

	void	OnDestroy()
	{
		if(GameManager.instanse != null)
		{
			if(GameManager.instanse.State == GameState.ePlay)
			{
				if(this.checkHelpIce)
				{
					// The static flag stops repeat popups within a run even when the PlayerPrefs
					// key already exists, and the key stops them across runs.
					if(!check_checkHelpIce)
					{
						check_checkHelpIce = true;	
						
						if(!PlayerPrefs.HasKey("checkHelpIce"))
						{
							PlayerPrefs.SetInt("checkHelpIce",1);
							
							PopupHelp popupHelp = TopUIManager.instance.OpenPopupHelp().GetComponent<PopupHelp>();
							popupHelp._textData = EString.eHelp_Ice;
							popupHelp._imageData ="Texture/helpIceDes";
							
							GameManager.instanse.GamePause();
						}
					}   		  
				}
				else if(this.checkHelpStone)
				{
					if(!check_checkHelpStone)
					{
						check_checkHelpStone = true;
						
						if(!PlayerPrefs.HasKey("checkHelpStone"))
						{
							PlayerPrefs.SetInt("checkHelpStone",1);
							PopupHelp popupHelp = TopUIManager.instance.OpenPopupHelp().GetComponent<PopupHelp>();
							popupHelp._textData = EString.eHelp_Stone;
							popupHelp._imageData ="Texture/helpStoneDes";
							GameManager.instanse.GamePause();
						}
					}
				}
			}   		  
		}   

   
	}
	
	
	public static bool check_checkHelpIce = false;
	
	float _offsetTimer;
	bool _offsetSwitch;
	// Update is called once per frame
	void Update () 
	{
		_timer -= Global._deltaTimeNoScale * 2.0f;
		
		// Lerp clamps its t, so once _timer drops below 0 the line's first point stays on endPos.
		_lineRenderer.SetPosition(0, Vector3.Lerp(endPos, startPos, _timer));
		
		_offsetTimer -= Global._deltaTime;
		
		if (_offsetTimer < 0.0f)
		{
			_offsetTimer = 0.05f;
			_offsetSwitch = !_offsetSwitch;
			
			if(_offsetSwitch)
			{
				if (_ballStart)
				{
					_ballStart.renderer.material.mainTextureOffset = new Vector2(0.5f, 0.0f);
				}
				_ballEnd.renderer.material.mainTextureOffset = new Vector2(0.5f, 0.0f);
			}
			else
			{
				if (_ballStart)
				{
					_ballStart.renderer.material.mainTextureOffset = Vector2.zero;
				}
				_ballEnd.renderer.material.mainTextureOffset = Vector2.zero;
			}
		}
	}
}
