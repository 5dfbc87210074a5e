/*
 * Runs one game stage from the countdown to the result window. Awake clears shared static lists
 * and picks a tutorial. Start launches CoStageStart, which can show friend-power and item popups,
 * runs the countdown and then switches to ePlay. Update counts down Global._leftGameTime and, at
 * zero, moves to eEnd and starts CoStageEnd. CoStageEnd waits for the board to settle with
 * GameEnd, may offer extra seconds, fires leftover special blocks, runs the friend animal finale,
 * reports the ranking score and posts the result before opening the result window. Most
 * coordination runs through static flags on Global, BlockManager and popup classes, which the
 * coroutines poll once per frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using JsonFx.Json;
using UnityEngine;

/// <summary>
/// As the ranking report callback, OnRankingReport only records success or failure in
/// rankingReportResult, and CoStageEnd polls that field.
/// </summary>
public class GameManager : MonoBehaviour, HSPRanking.HSPReportRankingCB
{
    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so it is only valid while a stage scene is alive.
    /// </summary>
    public static GameManager instanse = null;
	
	public GameObject _objText;
	/// <summary>
	/// Its AudioSource plays the last-five-seconds sound; PauseBGM pauses it and CoStageEnd stops
	/// it.
	/// </summary>
	public GameObject _5second;
	/// <summary>
	/// In a bonus stage every child is turned off and then only the four background meshes are
	/// turned back on.
	/// </summary>
	public GameObject _meshAll;
	public GameObject _meshGround;
	public GameObject _meshPlant;
	public GameObject _meshMountain;
	public GameObject _meshSky;
	public AudioClip _audioBonusResult;
		
	public Light _light;
	/// <summary>
	/// Becomes true once the extra-seconds offer has been shown, so the second CoStageEnd run after
	/// accepting it skips the offer.
	/// </summary>
	bool _showGameEndItemPopup = false;

	/// <summary>
	/// Set just before a start item popup opens, and CoStageStart then waits each frame until it is
	/// false again.
	/// </summary>
	public static bool bShowRandomItem = false;

	/// <summary>
	/// Created off-screen at x = -2000 when a friend is selected, then StartCall is made on it in
	/// the end sequence.
	/// </summary>
	FriendPower fpObj;
	/// <summary>
	/// CoStageEnd waits for this to become true after calling the friend animal, before it checks
	/// for remaining bosses.
	/// </summary>
	[NonSerialized]
	public bool endFriendAnimalAttack = false;
	
    /// <summary>
    /// 0 means a report is pending, 1 means success and -1 means failure; it is set back to 0
    /// before each resend.
    /// </summary>
    int rankingReportResult = 0;
    PopupMessage _popup;
    bool cloverAnswered = false;
    /// <summary>
    /// Computed in CoStageEnd from the daily mission type and added to Global._dailyMissionCount
    /// only when the result post succeeds.
    /// </summary>
    int dailyCount = 0;

	[NonSerialized]
	public GameState _state = GameState.eNone;

	/// <summary>
	/// Every assignment also rewrites Global._gamePause: true for eStop and false for any other
	/// state.
	/// </summary>
	public GameState State
	{
		get{return _state;}
		set
		{
			_state = value;
			if(_state == GameState.eStop)
				Global._gamePause = true;
			else
				Global._gamePause = false;
		}
	}
	
	/// <summary>
	/// instanse must be set first because Reflesh is reached through it. The tutorial choice goes
	/// in order: credit game, then the first play of level 1 or the option flag, then the
	/// animal-buy flag, which is cleared so it shows once.
	/// </summary>
	void Awake()
    {
        instanse = this;
		State = GameState.eStart;
		
		Global._fromGameStage = false;
		
		if(Global.instanse != null)
			Global.instanse.ResetStaticData();
		
		if (Global.craditGame)
            TopUIManager.instance.OpenPopupTutorial("TutorialCredit");
		else if((Global._level == 1 && Global._userExp == 0) || PopupOption.tutorial_play)
			TopUIManager.instance.OpenPopupTutorial("Tutorial");
        else if (Global.instanse._tutorialAnimalBuy_Use)
        {
            Global.instanse._tutorialAnimalBuy_Use = false;
            TopUIManager.instance.OpenPopupTutorial("TutorialFP");
        }
		instanse.Reflesh();

        // GameEnd counts these static lists, so entries left from a previous stage would keep it
        // false forever.
        Animal._animalList.Clear();
        AnimalBlock._animalBlockList.Clear();
        BlockStone._stoneList.Clear();
    }

	/// <summary>
	/// Changes something only in a bonus stage, where it swaps the four background textures for
	/// ones loaded from Resources; a normal stage keeps the scene meshes as they are.
	/// </summary>
	public void Reflesh() 
    {
		if(Global.instanse._bonusStage)
		{
			// Turning every child off and then re-enabling the parent and four meshes leaves any
			// other child of _meshAll hidden.
			_meshAll.SetActiveRecursively(false);
			_meshAll.active = true;
			
			_meshGround.active =  true;
			_meshPlant.active = true;
			_meshSky.active = true;
			_meshMountain.active = true;
			
			_meshSky.renderer.material.mainTexture =  Resources.Load("Texture/SkyN") as Texture;
			_meshMountain.renderer.material.mainTexture =  Resources.Load("Texture/MountainN") as Texture;
			_meshGround.renderer.material.mainTexture =  Resources.Load("Texture/GroundN") as Texture;
			_meshPlant.renderer.material.mainTexture =  Resources.Load("Texture/GroundPlantN") as Texture;
		}
	}
	
	/// <summary>
	/// Detaches the tween's event receiver. In a bonus stage it turns the tween into a ping-pong
	/// that bobs 20 units up from its current end point, one way every third of a second.
	/// </summary>
	void EndGroundPosition()
	{
		TweenPosition tPosGround = EnemyManager.instanse._panelGame.GetComponent<TweenPosition>();
		tPosGround.eventReceiver = null;
		if(Global.instanse._bonusStage)
		{
			tPosGround.style = UITweener.Style.PingPong;
			tPosGround.from = tPosGround.to;
			tPosGround.to += Vector3.up*20;
			tPosGround.duration = 1.0f/3.0f;
			tPosGround.Play(true);
			tPosGround.Reset();
		}
	}

    void Start()
    {
        StartCoroutine(CoStageStart());


    }

	/// <summary>
	/// While fever is on, the BlockManager audio source is paused instead of the BGM. GamePlay
	/// undoes each step.
	/// </summary>
	public void GamePause()
	{
		instanse.State = GameState.eStop;
		BlockManager.instanse.CancleBlockSelect();
		
		BlockManager.instanse.HideAllBlocks();
		
		if(Global._fever)
		{
			BlockManager.instanse.audio.Pause();
		}
		else
		{
			instanse.PauseBGM();
		}
	}
	
	public void GamePlay()
	{
		// Time.timeScale is restored because pausing elsewhere may have changed it; without this
		// the board would stay frozen.
		Time.timeScale = 1.0f;

		BlockManager.instanse.ShowAllBlocks();
		
		instanse.State = GameState.ePlay;
		
		if(Global._fever)
		{
			// Fever audio resumes only when the BGM setting is on.
			if (Global.instanse._soundBgm)
				BlockManager.instanse.audio.Play();
		}
		else
		{
			instanse.PlayBGM();
		}
	}
	
	void OnDestroy()
	{
		// Clearing the bonus flag here keeps the next stage from loading as a bonus stage.
		Global.instanse._bonusStage = false;
		instanse = null;
	}

	/// <summary>
	/// Acts only from ePlay. Switching to eEnd also stops Update from starting a second CoStageEnd,
	/// so repeated calls or calls during the countdown do nothing.
	/// </summary>
	public void EndCrerditGame()
	{
		if (State == GameState.ePlay)
		{
			State = GameState.eEnd;
			StartCoroutine(CoStageEnd());
		}
	}

	void Update()
	{
		// While a tutorial is active the timer, combo timer and flashing are frozen completely.
		if (LevelManager._tutorial)
			return;

		if (State == GameState.ePlay)
		{
			// Time passes only while blocks can be selected. A credit game never loses game time,
			// so it ends only through EndCrerditGame.
			if(BlockManager._canSelectBlock)
            {
				if(!Global.craditGame)
					Global._leftGameTime -= Global._deltaTime;
				Global._comboTimer -= Global._deltaTime;
			}
			// The switch to eEnd makes this branch run once, because the whole block needs ePlay.
			if (Global._leftGameTime <= 0.0f)
			{
				Global._leftGameTime = 0.0f;
				State = GameState.eEnd;
				StartCoroutine(CoStageEnd());
			}
			if (Global._leftGameTime <= 5.0f)
			{
				if (Global.instanse._soundEffect)
				{
					// The warning sound is restarted whenever it stops, so it effectively loops
					// through the last five seconds.
					if (!_5second.audio.isPlaying)
						_5second.audio.Play();
				}

				// One flash per second. At 4.25 s, sin(8.5π) = 1, so v = 1 - 0.6 = 0.4 (darkest).
				// At 4.75 s, sin(9.5π) = -1 clamps to 0, so v = 1 (full light).
				float v = 1.0f - Mathf.Clamp01(Mathf.Sin(Global._leftGameTime * Mathf.PI * 2.0f) * 0.6f);
				_light.color = new Color(v, v, v);
				if (!Global._fever)
					BlockManager.instanse._blockBackGround.color = _light.color;
			}
		}
	}

    void OnApplicationPause(bool pause)
    {
        // デバイスが復帰したタイミングで処理
        if (!pause)
        {
            // 再生中の場合、ポーズ画面表示
            if (Global.GetTime() > 0 && !DataManager.reboot)
            {
                // Only when time is above zero, so resuming before or outside play opens no pause
                // screen.
                UIManager.instanse.OnPause();
            }
        }
    }

	public void PlayBGM()
    {
		// The clip is reloaded on every call, so a bonus stage gets its own track; with BGM off
		// nothing plays.
		if (Global.instanse._soundBgm)
		{
			if(Global.instanse._bonusStage)
				audio.clip = Resources.Load("Audio/bonusBgm") as AudioClip;
			else
				audio.clip = Resources.Load("Audio/stageBgm") as AudioClip;
			
			audio.Play();
		}
	}
	
	public void PauseBGM()
    {
		if (Global.instanse._soundBgm)
			audio.Pause();

		if (Global.instanse._soundEffect)
		{
			if (_5second.audio.isPlaying)
				_5second.audio.Pause();
		}
	}

	/// <summary>
	/// Bonus stages and credit games skip the friend and item popups. Every path ends with the
	/// board tween, BlockStart, a countdown and the switch to ePlay.
	/// </summary>
	IEnumerator CoStageStart()
    {
		State = GameState.eStart;
		
		if(Global.instanse._bonusStage)
		{
			GameObject resource = Resources.Load("BonusStage") as GameObject;
			GameObject wordObj = NGUITools.AddChild(BlockManager.instanse._panelGame.gameObject, resource);
			
			GameObject resourceUp = Resources.Load("BonusStage up") as GameObject;
			GameObject wordObjUp = NGUITools.AddChild(UIManager.instanse._uiPanel.gameObject, resourceUp);
			wordObjUp.transform.localPosition = new Vector3(0,-377,156);
		}
		
		// One frame passes before any popup opens.
		yield return null;
		if(!Global.instanse._bonusStage && !Global.craditGame)
        {
            if (PopupItemShop._selectFriend != null)
            {
                GameObject objFPLevelUp = TopUIManager.instance.OpenPopupFriendPower();
                PopupFriendPoint pfPopup = objFPLevelUp.GetComponent<PopupFriendPoint>();
                // The flag is reset before waiting, so a value left over from an earlier popup
                // cannot end the wait at once.
                PopupFriendPoint._sEndPopup = false;
                while (true)
                {
                    if (PopupFriendPoint._sEndPopup)
                        break;
                    yield return null;
                }
            }
			// item
			if (Global._level >= 4 && !LevelManager._tutorial && !Global.instanse._tutorialAnimalBuy)
			{
				// The range upper bound is exclusive, so without a friend itemRoll falls in
				// 0..randomItemPro. Only values 1 to 4 open an item below, so a larger
				// randomItemPro means fewer offers.
				int itemRoll = UnityEngine.Random.Range(0, Global.randomItemPro + 1);
                // 친구파워가 있을경우 아이템 업
                if (PopupItemShop._selectFriend != null)
                {
                    // If no level-data entry matches the friend's best animal, entry 0 is used. A
                    // class of 3 or more rolls 0..5, so 4 of 6 values can open an item; otherwise
                    // it rolls 0..10, so 4 of 11 can.
                    int animalIndex = 0;
                    for (int index = 0; index < Global.instanse._animalLevelData.Length; index++)
                    {
                        if (PopupItemShop._selectFriend._bestAnimal == Global.instanse._animalLevelData[index]._type)
                        {
                            animalIndex = index;
                            break;
                        }
                    }
                    if (Global.instanse._animalLevelData[animalIndex]._class >= 3)
                        itemRoll = UnityEngine.Random.Range(0, 6);
                    else
                        itemRoll = UnityEngine.Random.Range(0, 11);
                }
				// From level 15, every odd level on its first play gets a free item. Because the
				// level is odd, the inner check always holds. freeItem cycles through the four items:
				// level 15 gives 8 % 4 = 0 (time plus), 17 gives 1 (rainbow party), 19 gives 2, 21
				// gives 3.
				if(Global._level >= 15 && Global._level % 2 == 1 && Global._userExp == 0)
				{
					if((Global._level + 1) % 2 == 0)
					{
						yield return new WaitForSeconds(0.5f);
						int freeItem = Mathf.FloorToInt((Global._level + 1)/2) % 4;
						if (freeItem == 0)
						{
							PopupTimeBonus._free = true;
							bShowRandomItem = true;
							TopUIManager.instance.OpenPopupTimePlus();
						}
						else if(freeItem == 1)
						{
							PopupRainbowParty._free = true;
							bShowRandomItem = true;
							TopUIManager.instance.OpenPopupRainbowParty();
						}
						else if(freeItem == 2)
						{
							PopupimaPainter._free = true;
							bShowRandomItem = true;
							TopUIManager.instance.OpenPopupImaPainter();
						}
						else
						{
							PopupDoubleRainbow._free = true;
							bShowRandomItem = true;
							TopUIManager.instance.OpenPopupDoubleRainbow();
						}
					}
				}
				else
				{
					// First plays of levels 4 to 11 each get a fixed free item in the same
					// four-item cycle. Only other cases fall through to itemRoll, and those offers
					// do not set _free.
					if((Global._level == 4 || Global._level == 8) && Global._userExp == 0)
					{
						PopupTimeBonus._free = true;
						yield return new WaitForSeconds(0.5f);
						bShowRandomItem = true;
						TopUIManager.instance.OpenPopupTimePlus();
					}
					else if((Global._level == 5 || Global._level == 9) && Global._userExp == 0)
					{
						PopupRainbowParty._free = true;
						yield return new WaitForSeconds(0.5f);
						bShowRandomItem = true;
						TopUIManager.instance.OpenPopupRainbowParty();
					}
					else if((Global._level == 6 || Global._level == 10) && Global._userExp == 0)
					{
						PopupimaPainter._free = true;
						yield return new WaitForSeconds(0.5f);
						bShowRandomItem = true;
						TopUIManager.instance.OpenPopupImaPainter();
					}
					else if((Global._level == 7 || Global._level == 11) && Global._userExp == 0)
					{
						PopupDoubleRainbow._free = true;
						yield return new WaitForSeconds(0.5f);
						bShowRandomItem = true;
						TopUIManager.instance.OpenPopupDoubleRainbow();
					}
					else if (itemRoll == 1 && !Global._itemGameTime)
					{
						yield return new WaitForSeconds(0.5f);
						bShowRandomItem = true;
						TopUIManager.instance.OpenPopupTimePlus();
					}
					else if (Global._level >= 5 && itemRoll == 2 )
					{
						yield return new WaitForSeconds(0.5f);
						bShowRandomItem = true;
						TopUIManager.instance.OpenPopupRainbowParty();
					}
					else if (Global._level >= 6 && itemRoll == 3)
					{
						yield return new WaitForSeconds(0.5f);
						bShowRandomItem = true;
						TopUIManager.instance.OpenPopupImaPainter();
					}
					else if (Global._level >= 7 && itemRoll == 4)
					{
						yield return new WaitForSeconds(0.5f);
						bShowRandomItem = true;
						TopUIManager.instance.OpenPopupDoubleRainbow();
					}
				}
				// Reached even when no popup opened; bShowRandomItem is then already false and the
				// loop ends at once.
				while (bShowRandomItem)
					yield return null;
			}

            if (PopupItemShop._selectFriend != null)
            { 
                GameObject resource = Resources.Load("FriendPower") as GameObject;
                fpObj = NGUITools.AddChild(UIManager.instanse._uiPanel.gameObject, resource).GetComponent<FriendPower>();
                fpObj.transform.localPosition = Vector3.right * -2000f;
            }
        }

        // The board tween is restarted before BlockStart, so blocks appear while the panel moves
        // in.
        TweenPosition tPos = EnemyManager.instanse._panelGame.GetComponent<TweenPosition>();
        tPos.Play(true);
        tPos.Reset();
        BlockManager.instanse.BlockStart();

        yield return new WaitForSeconds(0.5f);

        // Labels appear every 0.5 s. The tutorial branch waits the same 1.5 s without them, so
        // both paths reach ePlay together.
        if (!LevelManager._tutorial)
        {
            Global.AudioPlay(Global.instanse._audioStageReady);
            GameObject objText3 = NGUITools.AddChild(UIManager.instanse._uiPanel.gameObject, _objText);
            objText3.transform.localScale = Vector3.one * 100.0f;
            objText3.GetComponent<UILabel>().text = "3";

            yield return new WaitForSeconds(0.5f);

            GameObject objText2 = NGUITools.AddChild(UIManager.instanse._uiPanel.gameObject, _objText);
            objText2.transform.localScale = Vector3.one * 100.0f;
            objText2.GetComponent<UILabel>().text = "2";

            yield return new WaitForSeconds(0.5f);

            GameObject objText1 = NGUITools.AddChild(UIManager.instanse._uiPanel.gameObject, _objText);
            objText1.transform.localScale = Vector3.one * 100.0f;
            objText1.GetComponent<UILabel>().text = "1";

            yield return new WaitForSeconds(0.5f);

            Global.AudioPlay(Global.instanse._audioStageGO);
            GameObject objText = NGUITools.AddChild(UIManager.instanse._uiPanel.gameObject, _objText);
            objText.transform.localScale = Vector3.one * 100.0f;
            objText.GetComponent<UILabel>().text = "GO!";
        }
        else
        {
            yield return new WaitForSeconds(1.5f);
        }

        PlayBGM();

        State = GameState.ePlay;
        // Enabling selection is what starts the timer running in Update.
        BlockManager._canSelectBlock = true;

        if (!Global.instanse._bonusStage)
        {
            // The first boss and first animal are only called outside a bonus stage.
            EnemyManager.instanse.CallFirstBoss();
            AnimalManager.instanse.CallFirstAnimal();
        }

		yield return null;
    }

    /// <summary>
    /// True only when nothing is still in motion: no animal blocks, cherries, attacking animals,
    /// bosses waiting for a cherry or stones, all blocks idle and no attack effects running.
    /// CoStageEnd polls it before each step that needs a settled board.
    /// </summary>
    bool GameEnd()
    {
        if (AnimalBlock._animalBlockList.Count > 0)
            return false;

        if (ItemCherry._cherryCount > 0)
            return false;

        foreach (Animal animal in Animal._animalList)
        {
            if (animal._attack == true)
                return false;
        }
        foreach(Boss boss in EnemyManager.instanse._targetEnemy)
        {
            if(boss.wait_cherry)
                return false;
        }

        if (BlockStone._stoneList.Count > 0)
            return false;
        if(BlockManager.instanse.AllBlockIdle() && EffectAttackBase._allCount == 0)
            return true;
        
        return false;
    }

    public void OnRankingReport(HSPResult result)
    {
        Debug.Log("______OnRankingReport" + result.IsSuccess());
        if (result.IsSuccess() == true)
        {
            rankingReportResult = 1;
        }
        else
        {
            rankingReportResult = -1;
            // Failures are logged with Global.GetTime() % 360 as a short time stamp.
            Global.Log(" HSP OnRankingReport   " + result.GetDetail() + " " + Global.GetTime() % 360);
        }
    }

	IEnumerator CoStageEnd()
    {
		// Fever and block selection end before the audio stops, so neither can restart sound or
		// moves after time is up.
		BlockManager.instanse.EndFever();
		BlockManager.instanse.CancleBlockSelect();
        audio.Stop();
        UIManager.instanse.HideHurryUp();
		yield return null;

		{
			_5second.audio.Stop();
			Global.AudioPlay(Global.instanse._audioTimesUpBGM);
		}

		yield return new WaitForSeconds(0.1f);
		
		// A credit game shows its help popup, waits until PopupHelp.instance is gone, restores
		// timeScale and loads Menu, skipping scoring entirely.
		if(Global.craditGame)
		{
			yield return new WaitForSeconds(1.0f);
			GameObject go = TopUIManager.instance.OpenPopupCredit();
			PopupHelp help = go.GetComponent<PopupHelp>();
			help._textData = EString.eCreditHelp;
			help._imageData = "Texture/helpCredits";
			Global.craditGame = false;
			while (!(PopupHelp.instance == null))
				yield return null;
			Time.timeScale = 1f;
			Global.LoadingScene("Menu");

			yield break;
		}
		
		GameObject objTimeUp = TopUIManager.instance.OpenPopupTimesUp();
		TimesUp timesUp = objTimeUp.GetComponent<TimesUp>();
        Global.AudioPlay(Global.instanse._audioTimesUp);

        // The times-up popup stays up until the board settles, then 1.5 s pass, then the wait
        // continues until the popup reports it has finished.
        while (true)
        {
            if (GameEnd())
                break;
            yield return null;
        }

	    yield return new WaitForSeconds(1.5f);

        while(!TimesUp.popupEnd)
        {
            yield return null;
        }

		// Score here adds the level and boss bonuses. The offer needs the score to be at least
		// _gameEndItemShowPercentage of the best score but below it, plus a roll of 0 from
		// Range(0, bonusItemPro). For example, with a best of 100000 and a percentage of 0.8, a
		// score of 85000 qualifies and 100000 does not.
		if (!_showGameEndItemPopup && Global._level > 3)
		{
			int score = Global._score + PopupResult.GetLevelBunusScore() + EnemyManager.instanse.GetBossBonusScore();
			int offerRoll = UnityEngine.Random.Range(0, Global.bonusItemPro);
            if (Global._bestScore * Global._gameEndItemShowPercentage <= score && Global._bestScore > score)
            {
                if (offerRoll == 0)
                {
                    PopupMagicSeconds._state = 0;
                    _showGameEndItemPopup = true;
                    GameObject popupGO = TopUIManager.instance.OpenPopupMagicSeconds();
                    PopupMagicSeconds objPop = popupGO.GetComponent<PopupMagicSeconds>();
                    objPop.score = score;
                    // 0 means waiting and 2 means accepted. Acceptance refills time, counts down,
                    // returns to ePlay and ends this coroutine, so Update starts a fresh
                    // CoStageEnd when the extra time runs out.
                    while (PopupMagicSeconds._state == 0)
                    {
                        yield return null;
                    }
                    if (PopupMagicSeconds._state == 2)
                    {
                        Global._leftGameTime = LevelManager.instanse._gameEndTime_ItemSecond;
                        yield return new WaitForSeconds(0.5f);
                        Global.AudioPlay(Global.instanse._audioStageReady);
                        GameObject objText3 = NGUITools.AddChild(UIManager.instanse._uiPanel.gameObject, _objText);
                        objText3.transform.localScale = Vector3.one * 100.0f;
                        objText3.GetComponent<UILabel>().text = "3";
                        yield return new WaitForSeconds(0.5f);
                        GameObject objText2 = NGUITools.AddChild(UIManager.instanse._uiPanel.gameObject, _objText);
                        objText2.transform.localScale = Vector3.one * 100.0f;
                        objText2.GetComponent<UILabel>().text = "2";

                        yield return new WaitForSeconds(0.5f);
                        GameObject objText1 = NGUITools.AddChild(UIManager.instanse._uiPanel.gameObject, _objText);
                        objText1.transform.localScale = Vector3.one * 100.0f;
                        objText1.GetComponent<UILabel>().text = "1";
                        yield return new WaitForSeconds(0.5f);

                        Global.AudioPlay(Global.instanse._audioStageGO);
                        GameObject objText = NGUITools.AddChild(UIManager.instanse._uiPanel.gameObject, _objText);
                        objText.transform.localScale = Vector3.one * 100.0f;
                        objText.GetComponent<UILabel>().text = "GO!";

                        State = GameState.ePlay;
                        PlayBGM();

                        PopupMagicSeconds._state = 0;
                        yield break;
                    }
                }
            }
            // Reset so that a later offer starts in the waiting state.
            PopupMagicSeconds._state = 0;
		}
		
		// Bonus time runs only if at least one bomb or rainbow type block is still in eNone.
		bool haveBonus = false;
		foreach(Block bl in BlockManager.instanse._randomBlocks)
		{
			if(bl.Type == BlockType.blockRainbow || bl.Type == BlockType.blockBomb || bl.Type == BlockType.blockRainbowDouble
				 || bl.Type == BlockType.blockBombSuper)
			{
				if(bl.State == BlockState.eNone)
				{
					haveBonus = true;
					break;
				}
			}
		}

 		yield return null;
       
		if(haveBonus)
		{
			objTimeUp = TopUIManager.instance.OpenPopupTimesUp();
			timesUp = objTimeUp.GetComponent<TimesUp>();
			timesUp.showBonusTime = true;
            Global.AudioPlay(Global.instanse._audioBonuseTime);

			yield return new WaitForSeconds(2.0f);
		
			// The combo count is zeroed before the bonus explosions so they start from no combo.
			Global._comboCount = 0;

			foreach (Block bl in BlockManager.instanse._randomBlocks)
			{
				if(bl.Type == BlockType.blockBomb && bl.State == BlockState.eNone)
				{
					// Each block is fired by changing its state. After one frame the code waits
					// until selection is enabled again, then for the longest block move plus 0.1
					// s, so each explosion finishes before the next starts.
					bl.State = BlockState.eBomb;
					yield return null;
					while (true)
					{
						if(!BlockManager._canSelectBlock)
						{
							yield return null;
						}
						else
							break;
					}
                    yield return new WaitForSeconds(Global._blockMoveMax + 0.1f);
                }
			}

			foreach (Block bl in BlockManager.instanse._randomBlocks)
			{
				if (bl.Type == BlockType.blockBombSuper && bl.State == BlockState.eNone)
				{
					bl.State = BlockState.eBombSuper;
					yield return null;
					while (true)
					{
						if (!BlockManager._canSelectBlock)
						{
							yield return null;
						}
						else
							break;
					}
					yield return new WaitForSeconds(Global._blockMoveMax + 0.1f);
				}
			}

			foreach (Block bl in BlockManager.instanse._randomBlocks)
			{
				if(bl.Type == BlockType.blockRainbow || bl.Type == BlockType.blockRainbowDouble)
				{
					if(bl.State == BlockState.eNone)
					{
						bl.State = BlockState.eRainbow;
						yield return null;
						while (true)
						{
							if(!BlockManager._canSelectBlock)
							{
								yield return null;
							}
							else
								break;
						}
						yield return new WaitForSeconds(Global._blockMoveMax + 0.1f);
					}
				}
			}
			
			foreach (Block bl in BlockManager.instanse._randomBlocks)
			{
				if(bl.Type == BlockType.blockRainbow || bl.Type == BlockType.blockRainbowDouble)
				{
					if(bl.State == BlockState.eNone)
					{
						bl.State = BlockState.eRainbow;
						yield return null;
						while (true)
						{
							if(!BlockManager._canSelectBlock)
							{
								yield return null;
							}
							else
								break;
						}
						yield return new WaitForSeconds(Global._blockMoveMax + 0.1f);
					}
				}
			}

			// Explosions can leave new special blocks, so passes repeat until one fires nothing
			// and GameEnd holds. This pass checks only blockRainbow, not blockRainbowDouble.
			while(true)
			{
				bool haveItem = false;
				foreach (Block bl in BlockManager.instanse._randomBlocks)
				{
					if(bl.Type == BlockType.blockBomb && bl.State == BlockState.eNone)
					{
						haveItem = true;
						bl.State = BlockState.eBomb;
						yield return null;
						while (true)
						{
							if(!BlockManager._canSelectBlock)
							{
								yield return null;
							}
							else
								break;
						}

						yield return new WaitForSeconds(Global._blockMoveMax + 0.1f);
					}
				}

				foreach (Block bl in BlockManager.instanse._randomBlocks)
				{
					if (bl.Type == BlockType.blockBombSuper && bl.State == BlockState.eNone)
					{
						haveItem = true;
						bl.State = BlockState.eBombSuper;
						yield return null;
						while (true)
						{
							if (!BlockManager._canSelectBlock)
							{
								yield return null;
							}
							else
								break;
						}

						yield return new WaitForSeconds(Global._blockMoveMax + 0.1f);
					}
				}

				foreach (Block bl in BlockManager.instanse._randomBlocks)
				{
					if(bl.Type == BlockType.blockRainbow && bl.State == BlockState.eNone)
					{
						haveItem = true;
						bl.State = BlockState.eRainbow;
						yield return null;
						while (true)
						{
							if(!BlockManager._canSelectBlock)
							{
								yield return null;
							}
							else
								break;
						}

						yield return new WaitForSeconds(Global._blockMoveMax + 0.1f);
					}
				}
				
				if(haveItem)
				{
					yield return null;
					continue;
				}
		        if (GameEnd())
		            break;
				yield return null;
		    }
         	yield return new WaitForSeconds(0.5f);
        }

        while (true)
        {
            if (GameEnd())
                break;
            yield return null;
        }

        // A bonus stage ends here with its result sound and the spin window, so no exp, ranking or
        // result post happens.
        if (Global.instanse._bonusStage)
        {
			Global.AudioPlay(_audioBonusResult);
            Global.instanse._bonusStage = false;
            TopUIManager.instance.OpenSpinWindow();
            yield break;
        }

        // With a friend selected, the remaining animals and icons are removed and boss spawning is
        // stopped before the friend animal attacks. A new boss is made afterwards only if none
        // remains.
        if (PopupItemShop._selectFriend != null)
        {
            foreach (Animal ani in Animal._animalList)
            {
                ani.AnimalDestroy();
            }
            AnimalManager.instanse.RemoveAllICon();

            yield return new WaitForSeconds(1.0f);

            if (fpObj != null)
            {
                fpObj.StartCall();
            }
            Global.AudioPlay(Global.instanse._audioFriendPower);

            EnemyManager.instanse.stopMakeBoss = true;
            AnimalManager.instanse.CallFriendAnimal(PopupItemShop._selectFriend._bestAnimal);

            while (true)
            {
                if (GameEnd())
                    break;
                yield return null;
            }
            while (true)
            {
                if (endFriendAnimalAttack)
                    break;
                yield return null;
            }
            if (EnemyManager.instanse._targetEnemy.Count <= 0)
            {
                EnemyManager.instanse.MakeBoss();
            }
        }
        // Exp is score times the event multiplier divided by 1000, at least 1; for example 25000
        // points at 1.0 gives 25. On the first play of levels 1 and 2 it is capped at one below
        // GetExData(), so those plays never level up.
        if ((Global._level == 1 || Global._level == 2) && Global._userExp == 0)
        { 
		    Global._exp = Mathf.Min(Mathf.Max(1, (int)(Global._score * Global._gameEventEx) / 1000), Global.instanse.GetExData()-1);
        }
        else
            Global._exp = Mathf.Max(1, (int)(Global._score * Global._gameEventEx) / 1000);

		Global.scene_levelUp = false;
		int nowLevel = Global._level;
		// At max level the gain is trimmed so the total stays one below GetExData(); for example
		// with 90 held, GetExData() of 100 and a gain of 25, exp becomes 9. Below max level,
		// reaching GetExData() sets scene_levelUp.
		if (Global._level >= Global._maxLevel)
		{
			if((Global._userExp + Global._exp) >= Global.instanse.GetExData())
				Global._exp = Global.instanse.GetExData() - Global._userExp  - 1;
		}
		else
		{
			if ((Global._userExp + Global._exp) >= Global.instanse.GetExData())
			{
				nowLevel++;
                Global.scene_levelUp = true;
			}
		}

        // The ranking report and rank comparison run only when logged in; otherwise there is just
        // a short wait.
        if (DataManager._instance._isMyLogin)
        {
			Global._rankingUp = false;
			int beforeRanking = 0;
			int afterRanking = 0;

			// beforeRanking stays 0 if the player's entry is not in the list, and then no rank-up
			// can be reported.
			for (int i = 0; i < DataManager._instance._gameScoreList.Count; i++)
			{
				if(DataManager._instance._gameScoreList[i]._user._memberNo == DataManager._instance._myProfile._memberNo)
				{
					beforeRanking = DataManager._instance._gameScoreList[i]._grade;
					break;
				}
			}

            DataManager._instance.ShowLoading(1.0f);

			// A lost session triggers a new login, and the score is reported only after it
			// completes.
			if (HSPCore.GetInstance().GetState() != HSPCore.HSPState.HSPState_Logged)
            {
				DataManager._instance.StartLogin();
                while (true)
                {
                    if (DataManager._instance._isMyLogin)
                        break;
                    yield return null;
                }
			}

            // The reported kill count is whichever is larger, this game's boss kills or the stored
            // kill level.
            if (Global._bossKillCount > Global._bossKillLevel)
            {
                DataManager._instance._myGameScore._enemyKillCount = Global._bossKillCount;
            }
            else
            {
                DataManager._instance._myGameScore._enemyKillCount = Global._bossKillLevel;
            }
            // A failure resends at once. From the third failure on, each failure first shows the
            // network-error popup and waits for it to close. For example, failures 1 and 2 resend
            // silently, and failure 3 shows the popup.
            HSPRanking.ReportRankingScore(PopupResult.TotalGetScore(), 1, DataManager._instance._myGameScore.GetExdataInfo(), this);
            int retryCount = 0;
            while (true)
            {
                if (rankingReportResult > 0)
                {
                    break;
                }
                else if (rankingReportResult < 0)
                {
                    retryCount++;
                    if (retryCount > 2)
                    {
                        DataManager._instance.HideLoading();
                        CommandManager.instanse.OpenPopupNetworkErrorRetry();
                        while (CommandManager._networkErrorRetry)
                        {
                            yield return null;
                        }
                        DataManager._instance.ShowLoading(1.0f);
                    }
                    rankingReportResult = 0;
                    HSPRanking.ReportRankingScore(PopupResult.TotalGetScore(), 1, DataManager._instance._myGameScore.GetExdataInfo(), this);
                }
                yield return null;
            }
            // Two frames pass before the ranking data is reloaded, and the code then waits until
            // it has loaded.
            yield return null;
            yield return null;
            DataManager._instance.ReloadRankingData_All();
            float reloadTimer = 0f;
            while (true)
            {
                if (DataManager._instance._isRankingLoaded)
                {
                    break;
                }
                reloadTimer += Global._deltaTime;
                yield return null;
            }
					
			for (int i = 0; i < DataManager._instance._gameScoreList.Count; i++)
			{
				if(DataManager._instance._gameScoreList[i]._user._memberNo == DataManager._instance._myProfile._memberNo)
				{
					afterRanking = DataManager._instance._gameScoreList[i]._grade;
					break;
				}
			}

			// After sorting, the player's fresh entry replaces _myGameScore, and the all-players
			// list is raised to the new score only if it is higher.
			DataManager._instance.SortRanking();

			foreach(GameScore score in DataManager._instance._gameScoreList)
            {
				if(score._user._memberNo == DataManager._instance._myProfile._memberNo)
				{
					DataManager._instance._myGameScore = score;
					if(DataManager._instance._gameScoreListAll != null)
					{
						foreach(GameScore tScore in DataManager._instance._gameScoreListAll)
						{
							if(tScore._user._memberNo == DataManager._instance._myProfile._memberNo)
							{
								if(score._score > tScore._score)
								{
									tScore._score = score._score;
								}
								break;
							}
						}
					}
					break;
				}
			}
			DataManager._instance.HideLoading();
            // A smaller grade counts as better: going from 5 to 3 sets _rankingUp, and a missing
            // new entry (0) never does.
            if (beforeRanking > afterRanking && afterRanking != 0)
            {
                Global._rankingUp = true;
            }
        }
        else
            yield return new WaitForSeconds(0.5f);

        yield return new WaitForSeconds(0.5f);

        // The board is checked again because the friend finale or ranking wait may have overlapped
        // with effects still running.
        while (true)
        {
            if (GameEnd())
                break;
            yield return null;
        }
        dailyCount = 0;
        // Type 0 counts the total score and type 1 counts boss kills. Types of 10 or more are pass
        // or fail, with type / 10 the kills needed; type 30 gives 1 for 3 kills. Types 2 to 9
        // leave 0.
        if (Global._dailyMissionType == 0)
        {
            dailyCount = PopupResult.TotalGetScore();
        }
        else if (Global._dailyMissionType == 1)
        {
            dailyCount = Global._bossKillCount;
        }
        else if (Global._dailyMissionType >= 10)
        {
            if (Global._dailyMissionType / 10 <= Global._bossKillCount)
            {
                dailyCount = 1;
            }
            else
            {
                dailyCount = 0;
            }
        }
        // Each field is prefixed with a comma, so the string starts with one. The fields, in
        // order, are exp (0 on a level-up), cherries, daily count, kill count, level-up flag, the
        // flag for fewer than 5 clovers, and a platform flag.
        string parameter = string.Empty;
        if (Global.scene_levelUp == true)
        {
            parameter += "," + 0;
        }
        else
        {
            parameter += "," + Global._exp;
        }
		// The cherry count is scaled by the event multiplier and truncated, and the result is
		// stored back into Global.
		Global._cherryCount = (int)(Global._cherryCount * Global._gameEventCherry);
		parameter += "," + Global._cherryCount;
        parameter += "," + dailyCount;
        // 이번판 점수에 의한 몬스터 킬수가 더 크면
        if (Global._bossKillLevel < Global._bossKillCount)
        {
            parameter += "," + Global._bossKillCount;
        }
        else
        {
            parameter += "," + Global._bossKillLevel;
        }
        if (Global.scene_levelUp == true)
        {
            parameter += "," + 1;
        }
        else
        {
            parameter += "," + 0;
        }
        if (Global._cloverCount < 5)
        {
            parameter += "," + 1;
        }
        else
        {
            parameter += "," + 0;
        }
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            parameter += ",J0";
        }
        else
        {
            parameter += ",J1";
        }
        CommandManager.instanse.AddCommend("setresult_.php", parameter, CommandDelegate_Result, true);
		
        // CommandDelegate_Result stores any result code here, so a failed post also ends this
        // wait.
        while (state_result == 0)
        {
			yield return null;
        }
        // Only a friend with a positive member number is offered a thank-you clover. Either answer
        // sets cloverAnswered, which lets the result window open.
        if (PopupItemShop._selectFriend != null && PopupItemShop._selectFriend._user._memberNo > 0)
        {
            string message = Global.instanse.GetString(EString.eMessageBox_FPThankClover);
            message = message.Replace("[0]", PopupItemShop._selectFriend._user._displayName);
            // 클로버를 보내시겠습니까?
            _popup = TopUIManager.instance.OpenPopupMessage("INFO", message, BoxType.eImageText_OK, "Clover", true);
            // The popup calls this object's methods by name, and CommandDelegate_Sendclover calls
            // ActionEnd on it after the server answers.
            _popup._autoYesDestroy = false;
            _popup.receiveObj = gameObject;
            _popup.functionYes = "PopupSendClover";
            _popup.functionClose = "PopupDontSendClover";
            cloverAnswered = false;
            while (!cloverAnswered)
            {
                yield return null;
            }
			yield return new WaitForSeconds(0.3f);
        }
		// Blocks UI is hidden one frame after the result window opens.
		TopUIManager.instance.OpenResultWindow();
		
        yield return null;
		
        UIManager.instanse.HideByResultPopup();
        yield return null;

    }

    /// <summary>
    /// Called by name from the clover popup's close action.
    /// </summary>
    void PopupDontSendClover() 
    {
        cloverAnswered = true; 
    }
    /// <summary>
    /// cloverAnswered stays false here and is set only when the send command's delegate runs, so
    /// the end sequence waits for the server. The parameter carries the friend's member number and
    /// a count of 1.
    /// </summary>
    void PopupSendClover()
    {
        string parameter = string.Empty;
        parameter += "," + PopupItemShop._selectFriend._user._memberNo;
        parameter += "," + 1;

        CommandManager.instanse.AddCommend("sendclover.php", parameter, CommandDelegate_Sendclover, true);
    }

    IEnumerator CommandDelegate_Sendclover(int in_result, string in_data)
    {
        _popup.ActionEnd();

        // Points and clovers are updated only on success. cloverAnswered is set either way, so the end
        // sequence always continues.
        if (in_result == (int)Result.COMMAND_END)
        {
            // On success the server's friend points and clover count replace the local values.
            Protocol_CloverSend data = JsonReader.Deserialize<Protocol_CloverSend>(in_data);

            // LINE
            if (DataManager._instance.CanSendMessage(PopupItemShop._selectFriend._user._mid))
            {
                List<string> receiver_mid_list = new List<string>();
                receiver_mid_list.Add(PopupItemShop._selectFriend._user._mid);
                string _message = Global.instanse.GetString(EString.eLineMessage_SendCloverFP);
                _message = _message.Replace("[0]", DataManager._instance._myProfile._displayName);
                string _sub = Global.instanse.GetString(EString.eLineMessageSub_SendCloverFP);
                string _alt = Global.instanse.GetString(EString.eLineMessageAlt_SendCloverFP);
                _alt = _alt.Replace("[0]", DataManager._instance._myProfile._displayName);
                HSPLine.SendAppLinkMessageWithMid(receiver_mid_list, _message, string.Empty, _sub, _alt, string.Empty, string.Empty, string.Empty, null);
            }
            // LINE

            Global._FPoint = data.fp;
            Global.instanse.CloverSet(data.clover);
        }
        cloverAnswered = true;
        yield return null;
    }

    IEnumerator CommandDelegate_Result(int in_result, string in_data)
    {
        // Stored before the success check, so any nonzero code releases the wait in CoStageEnd.
        // The old daily count is saved before the new one is added, and the level-up reward and
        // event type come from the response.
        state_result = in_result;
        if (in_result == (int)Result.COMMAND_END)
        {
            Protocol_Result data = JsonReader.Deserialize<Protocol_Result>(in_data);
            Global._dailyMissionCountOld = Global._dailyMissionCount;
            Global._dailyMissionCount += dailyCount;
            ViewRank.levelUpBonus = data.rew;
            Global._resultEventType = data.type;
		}

        yield return null;
    }

    IEnumerator CommandDelegate_BonusStageResult(int in_result, string in_data)
    {
        state_result = in_result;
        if (in_result == (int)Result.COMMAND_END)
        {
            Global._dailyMissionType = -1;

			Global._allCherryCount += Global._cherryCount;
		}

        yield return null;
    }

    void PopupEndBonusStage()
    {
        Global.LoadingScene("Menu");
    }

    /// <summary>
    /// 0 means the result post has not answered yet.
    /// </summary>
    int state_result = 0;
}
