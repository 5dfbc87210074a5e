using UnityEngine;

public class TopUI : MonoBehaviour {
	public UILabel _lblCurrGem;
	public UILabel _lblCurrCherry;
	public UILabel _lblCurrLevel;
	public UILabel _lblCurrExp;
	public UISlider _currExp;

	private int _gemCount_;
	private float _gemCount_timer;
	
	private int _allCherryCount_;
	private float _allCherryCount_timer;
	
	private int _userExp_;
	private float _userExp_timer;
	
	/// <summary>
	/// Start at -1 so the first Update sees a change and initialises the cached values.
	/// </summary>
	private int _gemCount__=-1;
	private int _allCherryCount__=-1;
	
	private int _level_=-1;
	
	private int _userExp__=-1;
	
	void Start () {
	
	}
	
	/// <summary>
	/// Each counter animates from its previous value to the new one over one second whenever the
	/// global changes.
	/// </summary>
	void Update () {
		if(_gemCount__!=Global._gemCount)
		{
			_gemCount_timer = 0;
			_gemCount_ = _gemCount__;
			_gemCount__ = Global._gemCount;
		}
		_gemCount_timer+=Global._deltaTime;
		if(_gemCount_timer>=1.0f)
		{
			_lblCurrGem.text = Global._gemCount.ToString();
		}
		else
		{
			// Example: gems going 10 to 20, at timer 0.5 the label shows 15.
			_lblCurrGem.text = ((int)Mathf.Lerp(_gemCount_, Global._gemCount, _gemCount_timer)).ToString();
		}



	
		if(_allCherryCount__!=Global._allCherryCount)
		{
			_allCherryCount_timer = 0;
			_allCherryCount_ = _allCherryCount__;
			_allCherryCount__ = Global._allCherryCount;
		}
		
		_allCherryCount_timer+=Global._deltaTime;
		if(_allCherryCount_timer>=1.0f)
		{
			_lblCurrCherry.text = Global._allCherryCount.ToString();
		}
		else
		{
			_lblCurrCherry.text = ((int)Mathf.Lerp(_allCherryCount_, Global._allCherryCount, _allCherryCount_timer)).ToString();
		}
		
		
		if(_level_!=Global._level)
		{
			_level_ = Global._level;
			_lblCurrLevel.text = Global._level.ToString();
		}
		
		if(_userExp__!=Global._userExp)
		{
			_userExp_timer = 0;
			_userExp_ = _userExp__;
			_userExp__ = Global._userExp;
			
			// Zero experience (e.g. right after a level up) skips the animation instead of
			// counting down.
			if(Global._userExp == 0)
				_userExp_timer = 1.0f;
		}
		

		_userExp_timer+=Global._deltaTime;
		float userExp =((int)Mathf.Lerp(_userExp_, Global._userExp, _userExp_timer));
		
		// Fraction of the experience needed, shown on the slider and as a truncated percent, e.g.
		// 0.457 gives "45%".
		float per = userExp/Global.instanse.GetExData();
		_currExp.sliderValue = per;
		
		_lblCurrExp.text  = ((int)(per*100)).ToString()+"%";
		
	}
}
