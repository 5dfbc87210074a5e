/*
 * Shows the end-of-game result window. Start fills the score, cherry and exp labels and checks for
 * a new best score. It then lays out a row of boss icons, picks the tutorial flags, and waits
 * through the fly-item animations and new-boss popups before it turns the buttons on. Update does
 * nothing until Start clears waitUpdate; after that it counts the total score up from zero,
 * refreshes the clover and FP labels when the global values change, and swaps the rabbit frames.
 * Start waits on the public flags arriveCherry, arriveExp, _waitNewBossPopup and
 * _waitNewBestScorePopup, which other code must change before it can go on. Every Btn handler
 * ignores clicks until Start sets startEnd at its very end.
 */
using UnityEngine;
using System.Collections;

public class PopupResult : PopupBase
{
	/// <summary>
	/// Set in Awake and cleared in OnDestroy, so it is either the live result window or null.
	/// </summary>
	public static PopupResult instanse;
	
	public UIButtonPoko _btnStart;
	public UISlicedSprite _btnCloseBg;
	public UISprite[] _lifeClover;
	public UILabel _bestScore;
	public UILabel _gameScore;
	public UILabel _totalScore;
	public UILabel _levelBunus;
	public UILabel _newExp;
	public UILabel _newCherry;
	public UILabel _fPoint;
	public GameObject[] _btn;
	public UITexture _rabbit;
	public UILabel _lblCloverInfo;
	public AudioClip _audioNormal;
	public AudioClip _audioBest;
	public UISprite _btnCloseShopSprite;
	public UIGrid _gridBoss;
	public UIDraggablePanel _dragPanel;
	public UISysFontLabel _dailyMission;
	public UISlider _pbrDailyMission;
	/// <summary>
	/// Set to true by Start once the rabbit textures are loaded; Update swaps rabbit frames only
	/// while it is true.
	/// </summary>
	bool showRabbit;
	public GameObject _fpPointRoot;

	/// <summary>
	/// Polled by Start's fly-item loop, which exits only when both flags are true; this class never
	/// sets either of them.
	/// </summary>
	[System.NonSerialized]
	public bool arriveCherry;
	[System.NonSerialized]
	public bool arriveExp;

	public UITexture _textureList;
	public UILabel _gameScoreText;
	public UILabel _levelBonusText;
	public UILabel _bestScoreText;
	public UISprite _CloseText;
	public UISprite _readynstartText;
	public UISprite _CloseBackground;
	public UISprite _readynstartBackground;

	public GameObject _eventCherry;
	public GameObject _eventEx;
	public UILabel _eventCherryText;
	public UILabel _eventExText;

	public UISprite _fpAnimalEvent;
	public BoxCollider _collFpAnimalEvent;

	/// <summary>
	/// End value of Update's count-up. Start sets it to score plus level bonus, without the boss
	/// bonus, and AddScore raises it.
	/// </summary>
	int targetTotalScore = 0;
	Texture[] rabbitTexture = new Texture[2];

	/// <summary>
	/// Countdowns for the two repeating tips. They are static, so they carry over between result
	/// windows; each Awake lowers them by one, and showing a tip resets its counter to 8.
	/// </summary>
	static int gamePlayCountTipB;
	static int gamePlayCountTipA;

	public GameObject btnMissionQuestion;

	/// <summary>
	/// Running total that AddScore adds to. Start seeds it with score plus level bonus.
	/// </summary>
	int temp_score = 0;
	/// <summary>
	/// Best score from before this game. Update rewrites the best-score label only while the
	/// counting value is above it.
	/// </summary>
	int previousBestScore = 0;

	/// <summary>
	/// One flag per boss table entry. An entry is true when that boss was killed for the first time
	/// this game, meaning its index runs from the old _bossKillLevel up to _bossKillCount - 1.
	/// </summary>
	[System.NonSerialized]
	public bool[] bossNew = null;

	public UILabel _dailyMissionText;

	[System.NonSerialized]
	public bool _waitNewBossPopup = false;

	int rabbitFrame;
	float rabbitTimer;
	float scoreTimer;
	bool startEnd;
	float missionSliderValue;
	float missionSliderValueTarget;
	/// <summary>
	/// Keeps Update idle until Start has filled the layout and opened the popup.
	/// </summary>
	bool waitUpdate = true;

	/// <summary>
	/// Start opens the best-record window and then does not continue until this flag turns false.
	/// </summary>
	[System.NonSerialized]
	public bool _waitNewBestScorePopup = true;

	/// <summary>
	/// Last values shown on screen; -1 makes the first Update refresh them. missionSlider stays
	/// negative, so the mission bar does not animate, until ActionLoad sets it to zero.
	/// </summary>
	long _cloverChargeLeftTime_ = -1;
	int _cloverCount_ = -1;
	int _fpPoint_ = -1;
	float missionSlider = -1.0f;

	static int bossScore = 100;

	/// <summary>
	/// Registers the instance and counts both tip counters down. It also greys both bottom buttons
	/// and disables their colliders, so nothing can be clicked before Start finishes.
	/// </summary>
	void Awake()
	{
		instanse = this;
		base.Awake();

		gamePlayCountTipB--;
		gamePlayCountTipA--;

		if(!Global.fpEnable){
			_fpPointRoot.SetActiveRecursively(false);
		}

		_CloseText.transform.parent.collider.enabled=false;
		_readynstartText.transform.parent.collider.enabled=false;
		_CloseText.color=new Color(0.8f,0.8f,0.8f);
		_readynstartText.color=new Color(0.8f,0.8f,0.8f);
		_CloseBackground.color=new Color(0.8f,0.8f,0.8f);
		_readynstartBackground.color=new Color(0.8f,0.8f,0.8f);

		// The FP animal event badge stays only when a summer event value is nonzero and the
		// language is Japanese; otherwise its collider is disabled and its sprite destroyed.
		if( ( Global._summerEventRabbit == 0 && Global._summerEventBear == 0 ) || Global.systemLanguage != SystemLanguage.Japanese ){
			_collFpAnimalEvent.enabled = false;
			Destroy(_fpAnimalEvent.gameObject);
		}
	}
	
	IEnumerator Start()
	{
		// Below the item-shop level, the start button is routed to BtnPlay with nextClickDelay 1.
		if( Global._level < Global._itemShopOpenlevel ){
			_btnStart.nextClickDelay = 1;
			_btnStart.functionName = "BtnPlay";
			_readynstartText.spriteName = "resultStart_e";
			_readynstartText.MakePixelPerfect();
		}

		if( Global.systemLanguage == SystemLanguage.Japanese ){
			_readynstartText.spriteName = "resultReady_j";
			_readynstartText.MakePixelPerfect();
		}

		_bestScore.text = string.Format("{0:N0}", Global._bestScore);
		_gameScore.text = string.Format("{0:N0}", Global._score);
		
		// totalScore is score plus level bonus. For example, score 1000, _bunusScore1 0.1, level 5
		// and _bunusScore2 0.02 give a bonus of 1000 * (0.1 + 0.1) = 200 and a total of 1200.
		int levelBunus = GetLevelBunusScore();
		int totalScore = GetScore();
		
		_levelBunus.text = string.Format("{0:N0}", levelBunus);
		targetTotalScore = totalScore;

		_fPoint.text = Global._FPoint.ToString();

		// Both values are captured before the boss bonus is added and before Global._bestScore may
		// be replaced below.
		temp_score = totalScore;
		previousBestScore = Global._bestScore;

		// The boss bonus goes only into the local total used for the best-score check; the
		// count-up target set above still excludes it.
		totalScore += EnemyManager.instanse.GetBossBonusScore();

		_newExp.text = Global._exp.ToString();
		_newCherry.text = Global._cherryCount.ToString();

		// The multiplier badge appears only above 1x, and its x offset grows by 20 for each extra
		// digit. For 250 cherries, Log10 gives 2.39, floored to 2, so the badge sits 2*20+30 = 70
		// units right of the label and tweens 15 units further. A count of zero or less is treated
		// as 1, so Log10 stays at 0.
		if(Global._gameEventCherry > 1.0f){
			int posCount = Global._cherryCount;
			if(posCount <= 0){
				posCount = 1;
			}
			_eventCherryText.text = "X" + Global._gameEventCherry.ToString();
			_eventCherry.SetActiveRecursively(true);
			TweenPosition tPos = _eventCherry.GetComponent<TweenPosition>();
			Vector3 badgePos = _newCherry.cachedTransform.localPosition + ((Mathf.FloorToInt(Mathf.Log10(posCount)) * 20.0f ) + 30.0f) * Vector3.right;
			tPos.from = badgePos;
			tPos.to = badgePos + Vector3.right * 15.0f;
		} else {
			_eventCherry.SetActiveRecursively(false);
		}
		// Places the exp badge the same way, measured from the exp label.
		if(Global._gameEventEx > 1.0f){
			int posCount = Global._exp;
			if(posCount <= 0){
				posCount = 1;
			}
			_eventExText.text = "X" + Global._gameEventEx.ToString();
			_eventEx.SetActiveRecursively(true);
			TweenPosition tPos = _eventEx.GetComponent<TweenPosition>();
			Vector3 badgePos = _newExp.cachedTransform.localPosition + ((Mathf.FloorToInt(Mathf.Log10(posCount)) * 20.0f ) + 30.0f) * Vector3.right;
			tPos.from = badgePos;
			tPos.to = badgePos + Vector3.right * 15.0f;
		} else {
			_eventEx.SetActiveRecursively(false);
		}
		
		CloverInfoApply();
		
		// Only a strictly higher total becomes the new best; a tie does not count.
		bool bestScore = false;
		if(totalScore > Global._bestScore){
			bestScore = true;
			Global._bestScore = totalScore;
		}
		
		if(bestScore){
			PopupNewBestRecord pop = TopUIManager.instance.OpenBestWindow().GetComponent<PopupNewBestRecord>();
			while(_waitNewBestScorePopup){
				yield return null;
			}
			yield return new WaitForSeconds(0.2f);
			Global.AudioPlay(_audioBest);
			rabbitTexture[0] = Resources.Load("Texture/Result/rabbitBest1") as Texture;
			rabbitTexture[1] = Resources.Load("Texture/Result/rabbitBest2") as Texture;
		} else {
			Global.AudioPlay(_audioNormal);
			rabbitTexture[0] = Resources.Load("Texture/Result/rabbitNor1") as Texture;
			rabbitTexture[1] = Resources.Load("Texture/Result/rabbitNor2") as Texture;
		}

		transform.localPosition = new Vector3(0,0,900);
		
		PopupBaseStart(true);
		
		// From here on, Update counts the total and refreshes the clover display.
		waitUpdate = false;

		if( Global.systemLanguage == SystemLanguage.Japanese ){

			_bestScoreText.font = Global.instanse._shadowFont_j;
			_gameScoreText.font = Global.instanse._shadowFont_j;
			_levelBonusText.font = Global.instanse._shadowFont_j;
			_dailyMissionText.font = Global.instanse._shadowFont_j;
			_bestScoreText.text = "ベストスコア";
			_gameScoreText.text = "マイスコア";
			_levelBonusText.text = "レベルボーナス";
			_dailyMissionText.text= "デイリー\nミッション";
			_CloseText.spriteName = "close_j";
			_readynstartText.spriteName = "resultReady_j";
			_CloseText.MakePixelPerfect();
			_readynstartText.MakePixelPerfect();
		}

		bool missionComplete = false;

		bossNew = new bool[Global.instanse._bossData.Count];

		int deadBossCount = Global._bossKillCount;

		_dailyMission.Text = ViewRank.GetMissionString();

		// A negative mission type means there is no daily mission. Otherwise the bar starts at the
		// old fraction and later moves to the new one; for example, old 3, new 5 and target 10 go
		// from 0.3 to 0.5. Reaching the target sets missionComplete.
		if( Global._dailyMissionType < 0 ){
			_pbrDailyMission.sliderValue = 0.0f;
		} else {
			missionSliderValue = (float)Global._dailyMissionCountOld / (float)Global._dailyMissionTarget;
			missionSliderValueTarget = (float)Global._dailyMissionCount / (float)Global._dailyMissionTarget;
			_pbrDailyMission.sliderValue = missionSliderValue;

			if(Global._dailyMissionCount >= Global._dailyMissionTarget){
				missionComplete = true;
			}
		}
		
		// The number of icons is this game's kills plus two, at least the old record plus two, and
		// never more than the boss table length. For example, 3 kills, a record of 5 and 20 bosses
		// give 7 icons.
		int showCount = deadBossCount + 2;

		for(int i=0; i<bossNew.Length; i++){
			bossNew[i] = false;
		}
		// Only kills beyond the stored record are flagged as new: with a record of 2 and 4 kills,
		// indices 2 and 3 are new.
		if(deadBossCount > Global._bossKillLevel){
			for(int i=0; i<deadBossCount; i++){
				if(Global._bossKillLevel <= i){
					bossNew[i] = true;
				}
			}
		}
		
		if(showCount <= Global._bossKillLevel + 2){
			showCount = Global._bossKillLevel + 2;
		}
		showCount = Mathf.Min(showCount, Global.instanse._bossData.Count );
		
		GameObject resourceItem = Resources.Load("Prefab/ItemBoss") as GameObject;

		yield return null;

		float delta = 0.1f;
		float deltaPos = 0.0f;

		// Each icon falls into one of three cases. Icons not killed this game wobble with a
		// ping-pong rotation and slide in. The last killed boss tips 90 degrees and moves up-left.
		// Earlier kills tip 50 degrees. Killed icons carry their table score times
		// _bossBonusScore. deltaPos adds 100, 130 or 90 per icon but is reset to 0 for icon 0.
		for(int i=0; i<showCount; i++){
			GameObject item = NGUITools.AddChild( _gridBoss.gameObject, resourceItem );
			
			ItemBoss boss = item.GetComponent<ItemBoss>();
			boss._window = this;
			
			if(i >= deadBossCount){
				boss._tweenRot.enabled = true;
				boss._tweenRot.method = UITweener.Method.EaseInOut;
				boss._tweenRot.duration = 0.25f;
				boss._tweenRot.style = UITweener.Style.PingPong;
				boss._tweenRot.from = Vector3.forward * 3.0f;
				boss._tweenRot.to = Vector3.back * 3.0f;

				// The slide-in starts after every killed icon has animated. With 2 kills, icon 3
				// starts at 0.1 + 0.1 + 0.4 + 0.3 = 0.9 seconds.
				boss._tweenPos.delay = delta + 0.1f + deadBossCount * 0.2f + i * 0.1f;
				boss._tweenPos.enabled = true;

				if(!bossNew[i]){
					Destroy( boss._spriteNew );
				}
				
				deltaPos += 100.0f;
			} else if(deadBossCount - 1 == i) {
				boss._tweenRot.delay = delta + i *  0.2f;
				boss._tweenRot.to = Vector3.back * 90;
				boss._score = (int)( Global.instanse._bossData[i]._score * Global._bossBonusScore );

				boss._tweenPos.method = UITweener.Method.EaseOut;
				boss._tweenPos.delay = boss._tweenRot.delay;
				boss._tweenPos.duration = 0.5f;
				boss._tweenPos.style = UITweener.Style.Once;
				boss._tweenPos.from = new Vector3( 0, -70.0f, 0.0f);
				boss._tweenPos.to = new Vector3( -50.0f, -30.0f, 0.0f);
				boss._tweenPos.Play(true);

				deltaPos += 130.0f;
			} else {
				boss._tweenRot.delay = delta + i *  0.2f;
				boss._tweenRot.to = Vector3.back * 50;
				boss._score = (int)( Global.instanse._bossData[i]._score * Global._bossBonusScore );
				deltaPos += 90.0f;
			}
			if(i == 0){
				deltaPos = 0;
			}
			item.transform.localPosition = Vector3.right * deltaPos;


			if(!bossNew[i]){
				Destroy(boss._spriteNew);
			}
			// Only killed icons after the third get _move = 100.
			if(i < deadBossCount){
				if(i > 2){
					boss._move = 100.0f;
				}
			}
			// An icon whose index is above both this game's kill count and the old record is drawn
			// as a half-transparent black silhouette.
			if(i > deadBossCount){
				if(i > Global._bossKillLevel){
					boss._spriteBoss.color = new Color(0,0,0,0.5f);
				}
			}

			// Textures are loaded by a 1-based, three-digit index, so icon 0 loads
			// Texture/Boss/001.
			string indexString = string.Format("{0:D3}", i+1);
			boss._spriteBoss.mainTexture = null;
			boss._spriteBoss.mainTexture = Resources.Load("Texture/Boss/" + indexString) as Texture;
		}
		// The record is raised only after the loop, so bossNew and the silhouettes above still use
		// the old record.
		if(Global._bossKillCount > Global._bossKillLevel){
			Global._bossKillLevel = Global._bossKillCount;
		}

		bool menuTutorialStart_block = false;
		bool menuTutorialStart_animal = false;
		bool menuTutorialStart_FP = false;
		bool haveAnimal = false;
		if( Global.instanse._animalLevelData[0]._upgrade > 0 ){
			haveAnimal = true;
		}
		// At most one tutorial applies, checked in this order: block upgrade, then animal
		// purchase, then item shop on reaching level 2 through a level up.
		if( Global._userUpgrade == 1 && Global._level <= 2 ){
			menuTutorialStart_block = true;
		} else if( !haveAnimal && Global._level <= 2 ){
			menuTutorialStart_animal = true;
		} else if(Global._level == 2 && Global.scene_levelUp){
			menuTutorialStart_FP = true;
		}
		// The block tutorial removes the daily-mission widgets, and nulling _pbrDailyMission stops
		// Update's bar animation.
		if( menuTutorialStart_block ){
				Destroy(btnMissionQuestion);
				Destroy(_pbrDailyMission.gameObject);
				_pbrDailyMission = null;
				Destroy(_dailyMissionText.gameObject);
				Destroy(_dailyMission.gameObject);
				_btn[0].transform.localPosition += Vector3.up * 20.0f;
		}

		_rabbit.active = true;
		_rabbit.mainTexture = rabbitTexture[0];
		showRabbit = true;

		bool onlyClose = false;
		// A pending level up, completed mission, ranking up or tutorial leaves only a centred
		// close button, and the matching tutorial flag is set on Global.
		if( Global.scene_levelUp || missionComplete || Global._rankingUp || menuTutorialStart_block || menuTutorialStart_animal || menuTutorialStart_FP){

			if( menuTutorialStart_block ){
				Global.instanse._tutorialBlockUpgrade = true;
			} else if( menuTutorialStart_animal ){
				Global.instanse._tutorialAnimalBuy = true;
			} else if( menuTutorialStart_FP ){
				Global.instanse._tutorialItemShop = true;
			}
			onlyClose = true;
		}

		if(onlyClose){
			Destroy(_btn[1].gameObject);
			Vector3 pos = _btn[0].transform.localPosition;
			pos.x = 0;
			_btn[0].transform.localPosition = pos;

			if( Global.systemLanguage == SystemLanguage.Japanese ){
				_CloseText.spriteName = "close_s_j";
			} else {
				_CloseText.spriteName = "close_s_e";
			}
			_CloseText.MakePixelPerfect();
			_btnCloseBg.spriteName = "nemo2";
		}

		float timer = 0.0f;
		bool startCherry = false;
		bool startExp = false;
		bool showPopup = false;
		
		// Spawns the cherry fly item at 0.5 s and the exp one at 1 s of unscaled time, then keeps
		// waiting until both arrive flags are true.
		while(true){
			timer += Global._deltaTimeNoScale;
			
			if(timer >= 0.5f && !startCherry){
				startCherry = true;
				GameObject obj = NGUITools.AddChild( TopUIManager.instance._panelTop.gameObject, TopUIManager.instance._objFlyItem.gameObject);
				FlyItem fly = obj.GetComponent<FlyItem>();
				fly._type = FlyItem.FlyItemType.eCherry;
				fly._count = Global._cherryCount;
			}
			
			if(timer >= 1.0f && !startExp){
				startExp = true;
				GameObject obj = NGUITools.AddChild( TopUIManager.instance._panelTop.gameObject, TopUIManager.instance._objFlyItem.gameObject);
				FlyItem fly = obj.GetComponent<FlyItem>();
				fly._type = FlyItem.FlyItemType.eExp;
				fly._count = Global._exp;
			}
			
			if(startExp && startCherry && arriveCherry && arriveExp){
				break;
			}
			
			yield return null;
		}

		// New bosses get one popup each, in index order; the flag is raised here and this loop
		// waits until it is cleared.
		for(int i=0; i<bossNew.Length; i++){
			if(bossNew[i]){
				yield return new WaitForSeconds(0.5f);
				PopupMonsterNew pop = TopUIManager.instance.OpenMonsterNewWindow();
				pop._index = i;
				
				_waitNewBossPopup = true;
				while(_waitNewBossPopup){
					yield return null;
				}
			}
		}

		// At most one tip opens, and tutorial tips come first. Otherwise, above level 3, the block
		// tip opens when its countdown has run out, the block is below max and the player can
		// afford it; failing that, the animal tip opens when the summon is affordable.
		if(menuTutorialStart_block){
			PopupTip tip = TopUIManager.instance.OpenPopupTip();
			tip._type = TipType.BlockUpgrade;
		} else  if( menuTutorialStart_animal ){
			PopupTip tip = TopUIManager.instance.OpenPopupTip();
			tip._type = TipType.AnimalBlock;
		} else  if( menuTutorialStart_FP ){
			PopupTip tip = TopUIManager.instance.OpenPopupTip();
			tip._type = TipType.ItemShopOpen;
		} else  if(Global._level > 3 && gamePlayCountTipB <= 0 && Global._userUpgrade < Global.maxBlockLevel && Global.instanse.GetBlockCost() <= Global._allCherryCount ){

			gamePlayCountTipB = 8;

			PopupTip tip = TopUIManager.instance.OpenPopupTip();
			tip._type = TipType.BlockUpgrade;

		} else if(Global._level > 3 && gamePlayCountTipA <= 0 && Global._allCherryCount >= Global._summonsPrice){

			gamePlayCountTipA = 8;

			PopupTip tip = TopUIManager.instance.OpenPopupTip();
			tip._type = TipType.AnimalBlock;
		}

		// Re-enables the buttons' colliders that Awake disabled.
		_CloseText.transform.parent.collider.enabled=true;
		_CloseBackground.color=Color.white;
		_CloseText.color=Color.white;

		// When only close is offered, the start/ready button stays greyed and without its
		// collider.
		if(!onlyClose){
			_readynstartBackground.color=Color.white;
			_readynstartText.color=Color.white;
			_readynstartText.transform.parent.collider.enabled=true;
		}

		// Unlocks every Btn handler in this class.
		startEnd = true;
	}
	
	void ActionLoad()
	{
		if( Global._dailyMissionType >= 0 ){
			missionSlider = 0.0f;
		}
	}
	
	void Update()
	{
		if(waitUpdate) return;
		
		if(_fpPoint_ != Global._FPoint){
			_fpPoint_ = Global._FPoint;
			_fPoint.text = Global._FPoint.ToString();
		}
		
		// Below five clovers, the recharge time is read every frame; when it changes, the label is
		// redrawn and Global refreshes its clovers.
		if(Global._cloverCount < 5){
			long leftTime = Global.LeftTime(Global._cloverTimer);
			if(_cloverChargeLeftTime_ != leftTime){
				_cloverChargeLeftTime_ = leftTime;
				CloverInfoApply();
				Global.instanse.RefleshClover();
			}
		}
		if(_cloverCount_ != Global._cloverCount){
			_cloverCount_ = Global._cloverCount;
			CloverInfoApply();
		}
		
		// The rabbit alternates between its two frames every 0.5 s of unscaled time.
		if(showRabbit){
			rabbitTimer += Global._deltaTimeNoScale;
			if(rabbitTimer >= 0.5f){
				rabbitTimer = 0.0f;
				rabbitFrame++;
				if(rabbitFrame > 1){
					rabbitFrame = 0;
				}
				_rabbit.mainTexture = rabbitTexture[rabbitFrame];
				_rabbit.MakePixelPerfect();
			}
		}
		


		// scoreTimer stops at 1, so the total counts from 0 to the target over one second; a
		// target of 1200 shows 600 at 0.5 s. If AddScore raises the target after that, the label
		// jumps straight to the new value.
		scoreTimer += Global._deltaTimeNoScale;
		if(scoreTimer > 1.0f){
			scoreTimer = 1.0f;
		}
		int score = (int)Mathf.Lerp(0, targetTotalScore, scoreTimer);
		if(score > previousBestScore){
			_bestScore.text = string.Format("{0:N0}", score);
		}
		
		_totalScore.text = string.Format("{0:N0}", score);

		// Uses scaled delta time; the bar reaches its target after one second, and Lerp clamps
		// anything past that.
		if(_pbrDailyMission != null && missionSlider >= 0){
			missionSlider += Global._deltaTime;
			_pbrDailyMission.sliderValue = Mathf.Lerp(missionSliderValue, missionSliderValueTarget, missionSlider);
		}
	}
	
	/// <summary>
	/// Bonus is score * (_bunusScore1 + level * _bunusScore2), truncated to int.
	/// </summary>
	public static int GetLevelBunusScore()
	{		
		return (int)( Global._score * (Global._bunusScore1 + Global._level * Global._bunusScore2) );
	}
	
	private int GetScore()
	{
		int score = 0;
		
		score = Global._score + GetLevelBunusScore();
		
		return score;
	}
	
	/// <summary>
	/// Also includes the boss bonus, which GetScore leaves out.
	/// </summary>
	public static int TotalGetScore()
	{
		int score = 0;
		
		score = Global._score + GetLevelBunusScore() + EnemyManager.instanse.GetBossBonusScore();
		
		return score;
	}

	/// <summary>
	/// Raises only the count-up target; Global._bestScore is not touched here.
	/// </summary>
	public void AddScore(int in_score)
	{
		temp_score += in_score;
		targetTotalScore = temp_score;
	}
	
	/// <summary>
	/// Below five clovers, the label shows the recharge time and one icon is lit per clover. At
	/// five or more, all five icons show and the label shows the surplus, so 7 clovers gives +2.
	/// </summary>
	void CloverInfoApply()
	{
		if(Global._cloverCount < 5){
			_lblCloverInfo.text = Global.instanse.GetCloverTimeText();
			
			for(int i=0; i<5; i++){
				if(i < Global._cloverCount){
					_lifeClover[i].gameObject.active = true;
				} else {
					_lifeClover[i].gameObject.active = false;
				}
			}
		} else {
			if(Global._cloverCount == 5){
				_lblCloverInfo.text = "+0";
			} else {
				_lblCloverInfo.text = "+" + (Global._cloverCount - 5).ToString();
			}

			for(int i=0; i<5; i++){
				_lifeClover[i].gameObject.active = true;
			}
		}
	}
	
	void BtnDmq()
	{
		if(!startEnd){
			return;
		}
		ViewRank.OpenPopupMission();
	}

	/// <summary>
	/// With clovers left, a clover flies from the last lit icon (index count - 1, or 4 when at five
	/// or more) to the start button and every button freezes; with none, the clover-empty window
	/// opens.
	/// </summary>
	void BtnPlay()
	{
		if(!startEnd){
			return;
		}
		if(Global._cloverCount > 0)
		{
			GameObject item = NGUITools.AddChild(transform.parent.gameObject, TopUIManager.instance._objFlyItem.gameObject);
			FlyItem fly = item.GetComponent<FlyItem>();
			fly._type = FlyItem.FlyItemType.eClover;
			if(Global._cloverCount < 5)
			{
				fly._startPos = _lifeClover[Global._cloverCount-1].transform;
			}else{
				fly._startPos = _lifeClover[4].transform;
			}
			fly._targetPos = _btnStart.transform;
			AllButtonFreeze();
		} else {
			TopUIManager.instance.OpenCloverEmpty();
		}
	}

	void BtnReady()
	{
		if(!startEnd){
			return;
		}
		if(Global._cloverCount > 0)
		{
			TopUIManager.instance.OpenItemShopWindow();
		} else {
			TopUIManager.instance.OpenCloverEmpty();
		}
	}
	
	/// <summary>
	/// Ignored while the item shop window exists or before Start finishes. The next scene is chosen
	/// in this order: level up, rank up, then menu.
	/// </summary>
	void BtnClose()
	{
		if(PopupItemShop._instance != null){
			return;
		}
		if(!startEnd){
			return;
		}
		
		if( Global.scene_levelUp ){
			Global.LoadingScene("LevelUp");
		} else if(Global._rankingUp){
			Global.LoadingScene("RankUp");
		} else {
			Global.LoadingScene("Menu");
		}

		TopUIManager.instance.DestoryWindow( gameObject, false );
		TopUIManager.instance.HideAll();
	}

	/// <summary>
	/// Always goes to the menu, with no startEnd check and no HideAll, unlike BtnClose.
	/// </summary>
	public void ClosePopup()
	{
		Global.LoadingScene("Menu");
		TopUIManager.instance.DestoryWindow( gameObject, false );
	}
	
	void BtnCloverShop()
	{
		if(!startEnd){
			return;
		}
		TopUIManager.instance.OpenCloverShopWindow();
	}
	
	void BtnBook()
	{
		if(!startEnd){
			return;
		}
		TopUIManager.instance.OpenPopupMonsterList();
	}

	void OnDestroy()
	{
		instanse = null;
	}

	/// <summary>
	/// Uses the same condition Awake uses to keep the event badge.
	/// </summary>
	void BtnFpEvent()
	{
		if( Global._summerEventRabbit > 0 || Global._summerEventBear > 0 ){
			if(Global.systemLanguage == SystemLanguage.Japanese){
				TopUIManager.instance.OpenPopupSummorEvent();
			}
		}
	}

}
