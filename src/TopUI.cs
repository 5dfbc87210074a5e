/*
 * Keeps the top bar labels in step with Global values by polling them every frame. A change in
 * gems, cherries or experience starts a one-second count from the previously seen value to the new
 * one, timed by Global._deltaTime. The level label just updates when the level changes.
 */
using UnityEngine;

public class TopUI : MonoBehaviour {
	public UILabel _lblCurrGem;
	public UILabel _lblCurrCherry;
	public UILabel _lblCurrLevel;
	public UILabel _lblCurrExp;
	public UISlider _currExp;

	private int _gemCountFrom;
	private float _gemCount_timer;
	
	private int _allCherryCountFrom;
	private float _allCherryCount_timer;
	
	private int _userExpFrom;
	private float _userExp_timer;
	
	/// <summary>
	/// Starting at -1 makes the first frame count each label up from -1.
	/// </summary>
	private int _gemCountSeen=-1;
	private int _allCherryCountSeen=-1;
	
	private int _levelSeen=-1;
	
	private int _userExpSeen=-1;
	
	void Start () {
	
	}
	
	void Update () {
		if(_gemCountSeen!=Global._gemCount)
		{
			_gemCount_timer = 0;
			_gemCountFrom = _gemCountSeen;
			_gemCountSeen = Global._gemCount;
		}
		_gemCount_timer+=Global._deltaTime;
		if(_gemCount_timer>=1.0f)
		{
			_lblCurrGem.text = Global._gemCount.ToString();
		}
		else
		{
			// Mathf.Lerp clamps its factor, so gems going from 100 to 150 show 125 after half a
			// second.
			_lblCurrGem.text = ((int)Mathf.Lerp(_gemCountFrom, Global._gemCount, _gemCount_timer)).ToString();
		}



	
		if(_allCherryCountSeen!=Global._allCherryCount)
		{
			_allCherryCount_timer = 0;
			_allCherryCountFrom = _allCherryCountSeen;
			_allCherryCountSeen = Global._allCherryCount;
		}
		
		_allCherryCount_timer+=Global._deltaTime;
		if(_allCherryCount_timer>=1.0f)
		{
			_lblCurrCherry.text = Global._allCherryCount.ToString();
		}
		else
		{
			_lblCurrCherry.text = ((int)Mathf.Lerp(_allCherryCountFrom, Global._allCherryCount, _allCherryCount_timer)).ToString();
		}
		
		
		if(_levelSeen!=Global._level)
		{
			_levelSeen = Global._level;
			_lblCurrLevel.text = Global._level.ToString();
		}
		
		if(_userExpSeen!=Global._userExp)
		{
			_userExp_timer = 0;
			_userExpFrom = _userExpSeen;
			_userExpSeen = Global._userExp;
			
			// A reset to zero skips the count and jumps straight to the new value.
			if(Global._userExp == 0)
				_userExp_timer = 1.0f;
		}
		

		_userExp_timer+=Global._deltaTime;
		float userExp =((int)Mathf.Lerp(_userExpFrom, Global._userExp, _userExp_timer));
		
		// The fill is exp divided by GetExData; the label truncates, so 0.456 reads 45%.
		float per = userExp/Global.instanse.GetExData();
		_currExp.sliderValue = per;
		
		_lblCurrExp.text  = ((int)(per*100)).ToString()+"%";
		
	}
}
