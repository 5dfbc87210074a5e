/*
 * Runs the ranking menu screen. It waits for DataManager to finish loading, then the Start
 * coroutine walks a fixed chain of steps, and each step blocks until a popup or server callback
 * flips a bool field. The chain covers account mapping, notices, last week's ranking, the level-up
 * bonus, rolling or finishing the daily mission through setdm.php, event presents, tutorials and
 * the review offer. Only then does it set startWorkEnd, which lets the button handlers act.
 * LoadItem splits the scores into an upper and a lower list, and Update builds rank rows from them
 * lazily as the grid scrolls, besides keeping the clover, message and point labels in step with
 * Global.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using JsonFx.Json;

public class ViewRank : MonoBehaviour
{
	/// <summary>
	/// Set in Awake and cleared in OnDestroy, so static code such as OpenPopupMission can reach the
	/// live screen, or see null once it is gone.
	/// </summary>
	public static ViewRank _instance;
	public UIButtonPoko _btnStart;
	public UISprite[] _lifeClover;
	public UILabel _lblCloverInfo;
	public Transform _gridTransform;
	[System.NonSerialized]
	public int _grade;
	[System.NonSerialized]
	public double _score;
	[System.NonSerialized]
	public long _memberNo;
	[System.NonSerialized]
	public bool _isVisible;
	public GameObject _fpPointRoot;
	public GameObject _rankItemPrefab;
	public GameObject _rankItemMyPrefab;
	public GameObject _inviteItemPrefab;
	public UIGrid _grid;
	public UIPanel _clippedViewPanel;
	public UILabel _fpPoint;
	public UILabel _titleDay;
	public UILabel _dayCount;
	public UISysFontLabel _dailyMission;
	public UISlider _dailyMissionBar;
    public UILabel _dailyMissionText;
	/// <summary>
	/// Scores shown above the starting row. Update takes them from the end, so the last entry lands
	/// at index -1, the one before it at -2, and so on.
	/// </summary>
	private List<GameScore> _scoreListUp = new List<GameScore> ();
	/// <summary>
	/// Scores shown from index 0 downward. Update takes them from the front.
	/// </summary>
	private List<GameScore> _scoreListDown = new List<GameScore> ();
	[System.NonSerialized]
	public ItemRank _myUpRankItem;
	[System.NonSerialized]
	public ItemRank _myDownRankItem;
	/// <summary>
	/// -1 never equals a real message count, so the first Update after loading always sets the
	/// badge. The -1 in the clover and point fields below works the same way.
	/// </summary>
	private int _sMessagCount = -1;
	public UILabel _textMessageCount;
	public GameObject _spriteMessageCount;
	/// <summary>
	/// Starts true so Update adds no invite row until LoadItem sets it false. Update sets it true
	/// again once the row exists.
	/// </summary>
	private bool _makeItemInvite = true;
	private int _cloverChargeLeftTime_ = -1;
    private int _cloverCount_ = -1;
    private int _fpPoint_ = -1;
    public UISprite[] _btnBackground;
    public UILabel _title;
    public UISprite _inviteEvent;
    public UISprite _fpAnimalEvent;
    public BoxCollider _collFpAnimalEvent;
    /// <summary>
    /// Seconds added to the clock before taking the day (4 hours). Both the mission countdown and
    /// the new-mission check use it.
    /// </summary>
    static int missionDayShift = 14400;
    /// <summary>
    /// Static, so it stays true across screens until the first ranking screen is destroyed. The
    /// guest mapping, notice and last-week steps in Start run only while it is true.
    /// </summary>
    public static bool firstRank = true;
    private bool freeSummonShowPopup = false;
    /// <summary>
    /// Static, so the summer animal popup at the end of Start shows at most once per run of the
    /// app.
    /// </summary>
    static private bool showFpAnimalEvent = true;
    /// <summary>
    /// Set from outside this class. Start pays it out once and then resets it to 0.
    /// </summary>
    public static int levelUpBonus = 0;
    private bool levelUpBonusPopup = false;
    private bool bInfoNickName = false;
    /// <summary>
    /// False until Start has run its whole popup chain. Every button handler returns at once while
    /// it is false.
    /// </summary>
    public static bool startWorkEnd = false;
    private bool missionSuccessBonusStageCancle = false;
    private bool missionStart = false;
    private bool receivePresent = false;
    public static bool bPopupReview = false;
    /// <summary>
    /// mission_target and mission_type hold the rolled mission until CommandDelegate_MissionStart
    /// copies them to Global.
    /// </summary>
    long mission_target = 0;
    int mission_type = 0;
    /// <summary>
    /// Deepest row index built so far. The invite row goes at maxIndex + 1.
    /// </summary>
    private int maxIndex;
    /// <summary>
    /// Update switches the objects in this set back on once their world y falls within plus or
    /// minus 1.9.
    /// </summary>
    public HashSet<GameObject> _itemHideSet = new HashSet<GameObject>();
    /// <summary>
    /// Number of row slots already filled below the start (this field) and above it (the next).
    /// Update compares them with what the scroll offset needs.
    /// </summary>
    private int _showItemCountDown = 0;
	private int _showItemCountUp = 0;
    /// <summary>
    /// Set by RefleshCloverButtonState so the rows are refreshed in the next Update rather than at
    /// once.
    /// </summary>
    private bool bRefleshCloverButtonState = false;

	void Awake()
	{
		// startWorkEnd is static and may still be true from an earlier screen, so it is reset
		// here. The point root stays hidden until Start reads Global.fpEnable.
		_instance = this;
		_isVisible = true;
        startWorkEnd = false;
		_fpPointRoot.SetActiveRecursively (false);
        PopupOption.tutorial_play = false;
		Global.craditGame = false;
	}

    /// <summary>
    /// Builds the daily mission line. Type -1 with count -1 gives an empty string, and any other
    /// negative type gives the time until the next shifted day. Type 0 gives score text, type 1
    /// all-boss text and types of 10 or more one-boss text, each with a progress pair.
    /// </summary>
    static public string GetMissionString()
    {
        string result = string.Empty;

        if (Global._dailyMissionType == -1 && Global._dailyMissionCount == -1)
        {
        }
        else if (Global._dailyMissionType < 0)
        {
            // missionDayShift shifts the day boundary by 14400 seconds, so the countdown reaches
            // zero when (time + 14400) is a multiple of 86400. Example: with (time + 14400) %
            // 86400 == 79200, leftS is 7200, which shows 2 hours 0 minutes.
            int leftS = 86400 - (Global.GetTime()+missionDayShift) % 86400;
            int leftH = leftS / 3600;
            int leftM = (leftS % 3600) / 60;

            result = Global.instanse.GetString(EString.eMission_LeftTime);
            result = result.Replace("[0]", leftH.ToString());
            result = result.Replace("[1]", leftM.ToString());
        }
        else
        {
			// The shown count is capped at the target: 350000 of 300000 shows as
			// (300,000/300,000), with digit grouping from the {0:N0} format.
			long count = Global._dailyMissionCount;
			if(count > Global._dailyMissionTarget)
			{
				count = Global._dailyMissionTarget;
			}
            string numberString = "(" + string.Format("{0:N0}", count) + "/" + string.Format("{0:N0}", Global._dailyMissionTarget) + ")";
            string mString = null;

            if (Global._dailyMissionType == 0)
            {
                mString = Global.instanse.GetString(EString.eMission_Score);
                mString = mString.Replace("[0]", numberString);
            }
            else if (Global._dailyMissionType == 1)
            {
                mString = Global.instanse.GetString(EString.eMission_BossAll);
                mString = mString.Replace("[0]", numberString);
            }
            else if (Global._dailyMissionType >= 10)
            {
                mString = Global.instanse.GetString(EString.eMission_BossTarget);

                // The one-boss type carries the boss number in its tens. Type 30 gives index 2, so
                // the name string is eBossName00 + 2. Types 2 to 9 match no branch and leave the
                // result empty.
                int bossIndex = (Global._dailyMissionType / 10) - 1;
                mString = mString.Replace("[1]", Global.instanse.GetString(EString.eBossName00 + bossIndex));
                mString = mString.Replace("[0]", numberString);
            }

            if (mString != null)
            {
                result = mString;
            }
        }

        return result;
    }

    /// <summary>
    /// Popup callbacks like this one are named as strings in functionYes or functionClose. Each
    /// only sets the flag that one wait in Start polls.
    /// </summary>
    void PopupLevelUpBonus()
    {
        levelUpBonusPopup = true;
    }

    void InfoNickName()
    {
        bInfoNickName = true;
    }

	/// <summary>
	/// Clearing firstRank makes the one-time steps in Start skip on later screens.
	/// </summary>
	void OnDestroy () 
    {
		firstRank = false; 
		_instance = null;
	}

	/// <summary>
	/// Picks the invite badge from the saved Invite_List count. 50 or more hides it, under 10 uses
	/// giftAlert1, 10 to 29 uses giftAlert2, and 30 to 49 uses giftAlert3. Without the key, the
	/// badge stays shown with its current sprite.
	/// </summary>
	public void RefleshEventState()
	{
		_inviteEvent.gameObject.SetActiveRecursively (true);
		if (SaveManager.HasKey ("Invite_List")) 
        {
			int count = SaveManager.GetInt ("Invite_List");
			if (count >= 50) 
            {
				_inviteEvent.gameObject.SetActiveRecursively (false);
			} 
            else if (count < 10) 
            {
				_inviteEvent.spriteName = "giftAlert1";
			} 
            else if (count < 30) 
            {
				_inviteEvent.spriteName = "giftAlert2";
			} 
            else 
            {
				_inviteEvent.spriteName = "giftAlert3";
			}
		}
	}

	IEnumerator Start()
	{
		if (Global.systemLanguage == SystemLanguage.Japanese) 
		{
            _title.font = Global.instanse._titleFont_j;
            _dailyMissionText.font = Global.instanse._shadowFont_j;
            _titleDay.font = Global.instanse._shadowFont_j;
            _dayCount.font = Global.instanse._shadowFont_j;
            _title.text = "ランキング";
			_title.MakePixelPerfect();
			_title.SpacingX = -5;
			_dailyMissionText.text = "デイリー\nミッション";
			_dailyMissionText.transform.localScale = new Vector3(28, 28, 1);
			_dailyMissionText.SpacingX = -5;
			_dailyMissionText.SpacingY = -12;
			_titleDay.text = "あと";
			_btnBackground [0].spriteName = "mUpgrade_j";
			_btnBackground [0].MakePixelPerfect();
			_btnBackground [1].spriteName = "mStart_j";
			_btnBackground [1].MakePixelPerfect();
			_btnBackground [2].spriteName = "mInvite_j";
			_btnBackground [2].MakePixelPerfect();
		}

		// Everything below reads DataManager data, so the coroutine waits one frame at a time
		// until loading finishes.
		while(true)
		{
			if(DataManager._instance._isDataManagerInfoLoaded)
			{
				break;
			}
			yield return null;
		}

		if (Global.fpEnable == false) 
		{
			_fpPointRoot.SetActiveRecursively (false);
		} 
		else 
		{
			_fpPointRoot.SetActiveRecursively (true);
		}

        // The summer animal event is removed unless a rabbit or bear count is above zero and the
        // language is Japanese. BtnFpEvent checks the same conditions.
        if ((Global._summerEventRabbit == 0 && Global._summerEventBear == 0) || Global.systemLanguage != SystemLanguage.Japanese) 
        {
            _collFpAnimalEvent.enabled = false;
            Destroy(_fpAnimalEvent.gameObject);
        }

		Global.instanse.RefleshClover ();
		_fpPoint.text = Global._FPoint.ToString ();
		// Below the item shop level, the start button calls BtnStart and uses the mStart_e sprite.
		// From that level on, it keeps its set function and gets a click delay of 1. For Japanese,
		// the sprite set next overrides the sprite in either case.
		if (Global._level < Global._itemShopOpenlevel) 
		{
			_btnStart.functionName = "BtnStart";
			_btnBackground[1].spriteName = "mStart_e";
			_btnBackground[1].MakePixelPerfect();
		} 
		else 
		{
			_btnStart.nextClickDelay = 1;
		}
		if (Global.systemLanguage == SystemLanguage.Japanese) 
		{
			_btnBackground[1].spriteName = "mStart_j";
			_btnBackground[1].MakePixelPerfect();
		}
		RefleshEventState ();	

		// Server time in seconds is added to the base date as ticks, then 9 hours are added before
		// comparing with the rank reset time. Only the largest nonzero unit is shown: 2 days 5
		// hours shows 2 days, 0 days 3 hours shows 3 hours, and otherwise minutes are shown.
		System.DateTime time = new System.DateTime(Global.dtDateTime.Ticks + (Global.serverTime * global::System.TimeSpan.TicksPerSecond));
		time = time.AddHours(9);
		
		System.TimeSpan timeDelta = Global.GetRankResetTime() - time;

		int day = timeDelta.Days;
		int hour = timeDelta.Hours;
		int minite = timeDelta.Minutes;
		
		if (Global.systemLanguage == SystemLanguage.Japanese) 
		{
			_titleDay.text = "あと";
			_titleDay.color = _dayCount.color;
			_titleDay.transform.localScale = Vector3.one * 29;
			_titleDay.SpacingX = -5;

			_dayCount.color = Color.white;
			_dayCount.transform.localScale = Vector3.one * 35;
			if( day > 0)
			{
				_dayCount.text = day.ToString() + "日";
			}
			else if(hour > 0)
			{
				_dayCount.text = hour.ToString() + "時間";
				_dayCount.transform.localScale = Vector3.one * 30;
			}
			else
			{
				_dayCount.text = minite.ToString() + "分";
			}
		} 
		else 
		{
			_dayCount.text = "LEFT";
			if( day > 0)
			{
				_titleDay.text = day.ToString() + "D";
			}
			else if(hour > 0)
			{
				_titleDay.text = hour.ToString() + "H";
			}
			else
			{
				_titleDay.text = minite.ToString() + "M";
			}
		}

		// A returning guest gets the account mapping request once per run. The wait ends when
		// DataManager sets isRequestMappingToAccount.
		if(!DataManager._instance.firstJoin && DataManager._instance._isGuestLogin && firstRank)
		{
            DataManager._instance.RequestMappingToAccount();
			while(true)
			{
                if(DataManager._instance.isRequestMappingToAccount)
                {
                    break;
                }
                yield return null;
            }
		}

		// LoadItem fills the row lists here. Update has nothing to draw before this point and adds
		// the invite row only after it.
		LoadItem ();

        List<XML_NoticeItem> present_List = new List<XML_NoticeItem>();
        if (firstRank)
        {
            // A notice is skipped when its count for the current language is below 1. At level 3
            // and up the notice with id notice0527_e is skipped, and below level 3 any notice that
            // carries items is skipped.
            foreach (XML_Notice notice in DataManager._instance.notice)
            {
                if (Global.systemLanguage == SystemLanguage.Japanese)
                {
                    if (notice.co_ja < 1)
                    {
                        continue;
                    }
                }
                else
                {
                    if (notice.co_en < 1)
                    {
                        continue;
                    }
                }

                if (Global._level >= 3)
                {
                    if (notice.id == "notice0527_e")
                    {
                        continue;
                    }
                }
                else
                {
                    if (notice.item != null && notice.item.Count > 0)
                    {
                        continue;
                    }
                }

                // Within the notice window, each item whose time has started and is less than
                // 86400 seconds old is gathered as a present. The popup shows when the saved
                // notice_ day is before GetTime9(), and the loop waits until the popup instance is
                // gone.
                if (Global.GetTime() > notice.startTime && Global.GetTime() < notice.endTime)
                {
                    if (notice.item != null && notice.item.Count > 0)
                    {
                        foreach (XML_NoticeItem it in notice.item)
                        {
                            if (it.time <= Global.GetTime() && (it.time + 86400) > Global.GetTime())
                            {
                                present_List.Add(it);
                            }
                        }
                    }

                    int viewDay = SaveManager.GetInt("notice_" + notice.id, 0);
                    if (viewDay < Global.GetTime9())
                    {
                        PopupNotice popup = TopUIManager.instance.OpenPopupNotice();
                        popup._notice = notice;
                        while (true)
                        {
                            if (PopupNotice.instance == null)
                            {
                                break;
                            }
                            yield return null;
                        }
                    }
                }
            }
        }

		// Shown only on the first screen and only when last scores exist. The reset time is saved
		// as ticks under LastRanking before the popup opens.
		if(firstRank && DataManager._instance._gameLastScore.Count > 0)
		{
            SaveManager.SetLong("LastRanking", Global.GetRankResetTime().Ticks);
            TopUIManager.instance.OpenPopupLastRanking();

            while(true)
			{
                if(PopupLastWeekRanking._end)
				{
					break;
				}
                yield return null;
            }
        }

        yield return null;
        yield return null;
        // The close button is destroyed, so only the yes button, routed to PopupLevelUpBonus, ends
        // the wait. Cherries are added before the wait, and levelUpBonus is cleared afterwards so
        // the bonus is not paid again.
        if (levelUpBonus > 0)
        {
            string mString = Global.instanse.GetString(EString.eMessageBox_LevelupCherry);
            mString = mString.Replace("[0]", Global._level.ToString());
            mString = mString.Replace("[1]", levelUpBonus.ToString());
            PopupMessage popup = TopUIManager.instance.OpenPopupMessage("INFO", mString, BoxType.eImageText_OK, "Cherry", false);
            popup.receiveObj = this.gameObject;
            popup.functionYes = "PopupLevelUpBonus";
            Destroy(popup._btnClose.gameObject);
            Global._allCherryCount += levelUpBonus;
            Global.AudioPlay(Resources.Load("Audio/fanfare_S") as AudioClip);
            GameObject particle = null;
            GameObject particlePrefab = Resources.Load("Prefab/Particle CherryOne") as GameObject;
            particle = null;
            particle = Instantiate(particlePrefab) as GameObject;
            particle.transform.position = new Vector3(0, 2.5f, 2.3f);

            while (true)
            {
                if (levelUpBonusPopup)
                {
                    break;
                }
                yield return null;
            }

            if (particle != null)
            {
                Destroy(particle);
            }

            levelUpBonus = 0;
        }

        bool missionSuccess = false;
        bool newMission = false;
        // One slot per present type 1 to 9: slot 0 is gems, 1 cherries, 2 clovers, and 3 to 8 free
        // items. It is filled only inside the new-mission branch, so the present popups further
        // down appear only on a day a mission is rolled.
        int[] pCount = new int[9];

        _dailyMission.Text = GetMissionString();

        // A negative type shows an empty bar. Otherwise the bar shows count over target: 150 of
        // 600 gives 0.25.
        if (Global._dailyMissionType < 0)
        {
            _dailyMissionBar.sliderValue = 0;
        }
        else
        {
            _dailyMissionBar.sliderValue = (float)Global._dailyMissionCount / (float)Global._dailyMissionTarget;
        }
        
        // A new mission is rolled when the shifted current day differs from the day the last
        // mission was stamped with. Both days use integer division by 86400, and the current time
        // is shifted by the same missionDayShift as the countdown.
        int today = (Global.GetTime()+missionDayShift) / 86400;
        int missionDay = Global._dailyMissionTime / 86400;
        if (today != missionDay)
        {
            newMission = true;
            string data = string.Empty;

            // Random.Range with ints excludes its upper bound, so rand is 0, 1 or 2. The tutorial
            // case sets 10, which falls to the one-boss branch with a target of 2.
            int rand = Random.Range(0, 3);
            if(Global.instanse._tutorialBlockUpgrade || (Global._level == 1 && Global._userExp == 0))
            {
                rand = 10;
            }
            long typeTarget = 0;
            int addLevel = 0;
            // From level 25, the random scale ranges below shift up by 2.
            if (Global._level >= 25)
            {
                addLevel = 2;
            }
			if (rand == 0) // score
            {
                mission_type = 0;
                typeTarget = 0;
                // The target is the best score times a random scale, at least 200000, rounded down
                // to a multiple of 100000. Example: a best of 123456 with scale 3 gives 370368,
                // stored as 300000, and typeTarget becomes 300000000.
                mission_target = Mathf.Max(Global._bestBestScore * Random.Range(Global.mission_BestScoreScaleMin + addLevel, Global.mission_BestScoreScaleMax + addLevel), 200000) / 100000 * 100000;
                typeTarget += mission_target * 1000;
            }
			else if(rand == 1) // boss all
            {
                mission_type = 1;
                typeTarget = 1;
                // The target is the boss level times a random scale, but never below
                // mission_BossAllMin. typeTarget is 1 plus the target times 1000.
                mission_target = Mathf.Max(Global._bossKillLevel * Random.Range(Global.mission_BossAllMin + addLevel, Global.mission_BossAllMax + addLevel), Global.mission_BossAllMin);

                typeTarget += mission_target * 1000;
            } 
			else 	// boss one
            {
                // The boss number is drawn below the boss kill level. With level 5 and a gap of 2,
                // Random.Range(2, 4) yields 2 or 3, so the type is 20 or 30. Both bounds are at
                // least 1.
                mission_type = (Random.Range(Mathf.Max(1, Global._bossKillLevel - Global.instanse.mission_BossTargetGap - 1), Mathf.Max(Global._bossKillLevel - 1, 1))) * 10;
                
                typeTarget = mission_type;
                mission_target = Random.Range(Global.mission_BossTargetMin + addLevel, Global.mission_BossTargetMax + addLevel);
                if(Global.instanse._tutorialBlockUpgrade || (Global._level == 1 && Global._userExp == 0))
                {
                    mission_target = 2;
                }
                // Type and target share one number: type 30 with target 5 is sent as 5030.
                typeTarget = typeTarget + mission_target * 1000;
            }

            // The request data is a comma list that starts with a comma. It holds the packed
            // mission, then, when presents exist, the nine counts and J0 on iPhone or J1
            // elsewhere. Example: ,5030,0,100,0,0,0,0,0,0,0,J1.
            data = data + "," + typeTarget;

            if(present_List.Count > 0)
            {
                foreach(XML_NoticeItem it in present_List)
                {
                    // Type 100 is the free summon and takes no slot. Any other type t adds its
                    // count at slot t - 1.
                    if(it.type == 100)
                    {
                        PopupUpgradeShop.freeSummon = true;
                        freeSummonShowPopup = true;
                    }
                    else
                    {
                        pCount[it.type - 1] += it.count;
                    }
                }
                foreach(int num in pCount)
                {
                    data = data + "," + num;
                }
                if(Application.platform == RuntimePlatform.IPhonePlayer)
                {
                    data += ",J0";
                }
                else
                {
                    data += ",J1";
                }
            }

            // The mission is only written to Global in CommandDelegate_MissionStart, after the
            // server replies. The wait below ends through PopupMissionReceive, which is called by
            // the mission popup opened from that callback, or at once when the server refuses.
            CommandManager.instanse.AddCommend("setdm.php", data, CommandDelegate_MissionStart, true);
            while (true)
            {
                if (missionStart)
                {
                    break;
                }
                yield return null;
            }
        }
        // A mission kept from an earlier day whose count has reached the target is reported
        // finished with the data ,-2.
        if (newMission == false && Global._dailyMissionType >= 0)
        {
            if (Global._dailyMissionCount >= Global._dailyMissionTarget)
            {
                missionSuccess = true;
                missionSuccessBonusStageCancle = false;
            }
            if (missionSuccess)
            {
                string data = string.Empty;
                data += ",-2";
                CommandManager.instanse.AddCommend("setdm.php", data, CommandDelegate_MissionEnd, true);
                // The coroutine waits here until PopupBonusStageCancle is called, or the server
                // refuses the report.
                while (true)
                {
                    if (missionSuccessBonusStageCancle)
                    {
                        break;
                    }
                    yield return null;
                }
            }
        }

        // Each nonzero slot shows a popup, adds the amount to the matching Global total at once,
        // and waits for ReceivePresent. The close button is destroyed, so yes is the only way on.
        if(present_List.Count > 0)
        {
            for(int i = 0; i < pCount.Length; i++)
            {
                if(pCount[i] > 0)
                {
                    PopupMessage popup = null;
                    receivePresent = false;
                    if(i == 0)
                    {
                        string text = Global.instanse.GetString(EString.eEventPresent_Diamond);
                        text = text.Replace("[0]", pCount[i].ToString());
                        popup = TopUIManager.instance.OpenPopupMessage("EVENT", text, BoxType.eImageText_OK, "Gem", false);
                        Global._gemCount += pCount[i];
                    }
                    else if(i == 1)
                    {
                        string text = Global.instanse.GetString(EString.eEventPresent_Cherry);
                        text = text.Replace("[0]", pCount[i].ToString());
                        popup = TopUIManager.instance.OpenPopupMessage("EVENT", text, BoxType.eImageText_OK, "Cherry", false);
                        Global._allCherryCount += pCount[i];
                    }
                    else if(i == 2)
                    {
                        string text = Global.instanse.GetString(EString.eEventPresent_Clover);
                        text = text.Replace("[0]", pCount[i].ToString());
                        popup = TopUIManager.instance.OpenPopupMessage("EVENT", text, BoxType.eImageText_OK, "Clover", false);
                        Global.instanse.CloverAdd(pCount[i]);
                    }
                    else
                    {
                        popup = TopUIManager.instance.OpenPopupMessage("EVENT", Global.instanse.GetString(EString.eEventPresent_Item), BoxType.eImageText_OK, "TipItemShop", false);
                        // Slots 3 to 8 map to free item indexes 0 to 5.
                        Global._freeItem[i - 3] += pCount[i];
                    }
                    popup._audioEvent = true;
                    popup.receiveObj = this.gameObject;
                    popup.functionYes = "ReceivePresent";
                    Destroy(popup._btnClose.gameObject);
                    while(true)
                    {
                        if(receivePresent)
                        {
                            break;
                        }
                        yield return null;
                    }
                }
            }
        }

        // Both flags are checked: PopupUpgradeShop.freeSummon is static, while freeSummonShowPopup
        // marks that this screen granted the summon.
        if (PopupUpgradeShop.freeSummon && freeSummonShowPopup)
        {
            receivePresent = false;
            PopupMessage popup = TopUIManager.instance.OpenPopupMessage("EVENT", Global.instanse.GetString(EString.eEventPresent_Summon), BoxType.eImageText_OK, "Happy", false);
            popup._audioEvent = true;
            popup.receiveObj = this.gameObject;
            popup.functionYes = "ReceivePresent";
            popup.functionClose = "ReceivePresent";
            Destroy(popup._btnClose.gameObject);
            while (true)
            {
                if (receivePresent)
                {
                    break;
                }
                yield return null;
            }
        }

        // For a logged-in user at level 1 with no experience, the nickname notice shows once. It
        // is recorded in PlayerPrefs before it opens.
        if (!DataManager._instance._isGuestLogin && Global._level == 1 && Global._userExp == 0 && !PlayerPrefs.HasKey("_showInfoNickName"))
        {
            PlayerPrefs.SetInt("_showInfoNickName", 1);
            PopupMessage popup = TopUIManager.instance.OpenPopupMessage("INFO", Global.instanse.GetString(EString.eLineNickname), BoxType.eAllText_OK, string.Empty, false);
            popup.receiveObj = this.gameObject;
            popup.functionYes = "InfoNickName";
            popup.functionClose = "InfoNickName";
            while (true)
            {
                if (bInfoNickName)
                {
                    break;
                }
                yield return null;
            }
        }
        
        if(Global.instanse._tutorialItemShop)
		{
			TopUIManager.instance.OpenPopupTutorialMenu();
		}
		else if(Global.instanse._tutorialBlockUpgrade || Global.instanse._tutorialAnimalBuy)
        {
        	TopUIManager.instance.OpenPopupTutorialMenu();
        }

        // The review offer comes at level 4 and at 11, 21, 31 and so on. It needs a level-up scene
        // with the review event on, and only while _showRev__ is unsaved. Yes goes through
        // ReviewYes and the server, close through ReviewNo, and both end the wait by setting
        // bPopupReview.
        if (Global.scene_levelUp && Global.bReviewEvent)
        {
            if (Global._level == 4 || (Global._level > 10 && Global._level % 10 == 1))
            {
                if (!SaveManager.HasKey("_showRev__"))
                {
                    DataManager._instance.bPopupReview1 = true;
                    DataManager._instance.bPopupReview2 = true;
                    bPopupReview = false;
                    PopupMessage popup = null;
                    popup = TopUIManager.instance.OpenPopupMessage("REVIEW EVENT", Global.instanse.GetString(EString.eMessageBox_MarketPoint), BoxType.eImageText_OK, "Cherry", false);
                    popup.receiveObj = this.gameObject;
                    popup.functionYes = "ReviewYes";
                    popup.functionClose = "ReviewNo";
                    while (true)
                    {
                        if (bPopupReview)
                        {
                            break;
                        }
                        yield return null;
                    }
                }
            }
        }

        // From here on, the buttons respond.
        startWorkEnd = true;
        
        // A granted free summon opens the upgrade shop. Otherwise the summer popup may show, but
        // only with no popup open and enough points for GetFpAnimalPrice.
        if (PopupUpgradeShop.freeSummon && freeSummonShowPopup)
        {
            TopUIManager.instance.OpenUpgradeShopWindow();
        }
        else
        {
            if (Global._FPoint >= PopupFPAnimalEvent.GetFpAnimalPrice() && Global.systemLanguage == SystemLanguage.Japanese)
            {
                if (Global._summerEventRabbit > 0 || Global._summerEventBear > 0)
                {
                    if (PopupBase.sDepthCount == 0 && showFpAnimalEvent)
                    {
                        PopupMessage popup = null;
                        if (Global._summerEventRabbit > 0)
                        {
                            popup = TopUIManager.instance.OpenPopupMessage("INFO", Global.instanse.GetString(EString.eEventSummer_Complete), BoxType.eImageText_OK, "blockEventRabbit1", false);
                        }
                        else
                        {
                            popup = TopUIManager.instance.OpenPopupMessage("INFO", Global.instanse.GetString(EString.eEventSummer_Complete), BoxType.eImageText_OK, "blockEventBear1", false);
                        }

                        popup.receiveObj = this.gameObject;
                        popup.functionYes = "FpAnimalEvent";
                        popup._imageDir = "Texture/Animal/";
                        showFpAnimalEvent = false;
                    }
                }
            }
        }
    }

    void FpAnimalEvent()
    {
        BtnFpEvent();
    }

	void ReceivePresent()
	{
        receivePresent = true;
    }

    /// <summary>
    /// Saves _showRev__ first so the offer is not repeated, then sends addreview.php. The wait ends
    /// in CommandDelegate_Review.
    /// </summary>
    void ReviewYes()
    {
        string comm = string.Empty;
        SaveManager.SetInt("_showRev__", 1);
        CommandManager.instanse.AddCommend("addreview.php", comm, CommandDelegate_Review, true);
    }

    void ReviewNo()
    {
        bPopupReview = true;
    }

    /// <summary>
    /// On success this grants 1500 cherries and one clover. Any result ends Start's wait and opens
    /// the store page for the platform.
    /// </summary>
    IEnumerator CommandDelegate_Review(int in_result, string in_data)
    {
        if (in_result == (int)Result.COMMAND_END)
        {
            Global._allCherryCount += 1500;
            Global.instanse.CloverAdd(1);
        }
        bPopupReview = true;
        DataManager._instance.bPopupReview1 = true;
        if (Application.platform == RuntimePlatform.Android)
        {
            Application.OpenURL("market://details?id=com.example.puzzlegame");
        }
        else
        {
            Application.OpenURL("https://itunes.apple.com/app/id0000000000");
        }
        yield return null;
    }

    /// <summary>
    /// Unlike most button handlers, it ignores open popups and checks only startWorkEnd.
    /// </summary>
    private void BtnMissionInfo()
    {
        if (startWorkEnd == false)
        {
            return;
        }

        OpenPopupMission();
    }

    /// <summary>
    /// Opens the mission detail popup for the current type: info text for negative types, otherwise
    /// score, all-boss or one-boss text. When the screen exists, the yes button calls
    /// PopupMissionReceive, which ends Start's wait after a new mission. When opened from
    /// BtnMissionInfo, nothing waits on it.
    /// </summary>
    static public void OpenPopupMission()
    {
        string text = string.Empty;

        PopupMessage pMessage = null;
        if (Global._dailyMissionType < 0)
        {
            text = Global.instanse.GetString(EString.eMissionPopup_Info);
            pMessage = TopUIManager.instance.OpenPopupMessage("DAILY MISSION", text, BoxType.eImageText_OK, "TipMission", false).GetComponent<PopupMessage>();
        }
        else if (Global._dailyMissionType == 0)
        {
			text = Global.instanse.GetString(EString.eMissionPopup_Score);
		text = text.Replace("[0]", string.Format("{0:N0}", Global._dailyMissionTarget));
		pMessage = TopUIManager.instance.OpenPopupMessage("DAILY MISSION", text, BoxType.eImageText_OK, "MissionScore", false).GetComponent<PopupMessage>();
        }
        else if (Global._dailyMissionType == 1)
        {
            text = Global.instanse.GetString(EString.eMissionPopup_BossAll);
            text = text.Replace("[0]", Global._dailyMissionTarget.ToString());
			pMessage = TopUIManager.instance.OpenPopupMessage("DAILY MISSION", text, BoxType.eImageText_OK, "MissionBoss", false).GetComponent<PopupMessage>();
        }
        else
        {
            text = Global.instanse.GetString(EString.eMissionPopup_BossTarget);

            int bossIndex = Global._dailyMissionType / 10 - 1;
            text = text.Replace("[1]", Global.instanse.GetString(EString.eBossName00 + bossIndex));
            text = text.Replace("[0]", Global._dailyMissionTarget.ToString());
			// The image name is the boss number in three digits: index 2 gives 003, loaded from
			// Texture/Boss/.
			pMessage = TopUIManager.instance.OpenPopupMessage("DAILY MISSION", text, BoxType.eImageText_OK, string.Format("{0:D3}", bossIndex + 1), false).GetComponent<PopupMessage>();
            pMessage._imageDir = "Texture/Boss/";

            // A copy of the image object becomes a backdrop showing monsterBg at 0.6 scale, placed
            // one unit further along local z than the boss image.
            GameObject bg = Instantiate(pMessage._imgInfo.gameObject) as GameObject;
            bg.transform.parent = pMessage._imgInfo.transform.parent;
            UITexture texture = bg.GetComponent<UITexture>();
            texture.material = null;
            texture.mainTexture = Resources.Load("Texture/Public/monsterBg") as Texture;
            texture.MakePixelPerfect();
            texture.transform.localScale *= 0.6f;
            texture.transform.localPosition = pMessage._imgInfo.transform.localPosition + Vector3.forward;
        }

        pMessage._btnClose.gameObject.SetActiveRecursively(false);
        if (_instance != null)
        {
            pMessage.receiveObj = _instance.gameObject;
            pMessage.functionYes = "PopupMissionReceive";
        }
    }

    void PopupMissionReceive()
    {
        missionStart = true;
    }

    /// <summary>
    /// Runs when setdm.php answers. Only on success does Global receive the rolled mission, with
    /// the time stamp dmts from the reply and a count of 0. The bar and label are then redrawn and
    /// the detail popup opens, and its yes button ends the wait.
    /// </summary>
    IEnumerator CommandDelegate_MissionStart(int in_result, string in_data)
    {
        if (in_result == (int)Result.COMMAND_END)
        {
            Protocol_SetMission mission = JsonReader.Deserialize<Protocol_SetMission>(in_data);
            Global._dailyMissionTime = mission.dmts;
            Global._dailyMissionType = mission_type;
            Global._dailyMissionCount = 0;
            Global._dailyMissionTarget = mission_target;

            if (Global._dailyMissionType < 0)
            {
                _dailyMissionBar.sliderValue = 0;
            }
            else
            {
                _dailyMissionBar.sliderValue = (float)Global._dailyMissionCount / (float)Global._dailyMissionTarget;
            }

            _dailyMission.Text = GetMissionString();
            OpenPopupMission();
        }
        else
        {
            // No mission popup comes to end Start's wait, so it ends here.
            missionStart = true;
        }
        yield return null;
    }

    /// <summary>
    /// On success the mission is marked done as type -2 with count and target 1. GetMissionString
    /// then shows the countdown to the next mission, and the bar shows 0.
    /// </summary>
    IEnumerator CommandDelegate_MissionEnd(int in_result, string in_data)
    {
        if (in_result == (int)Result.COMMAND_END)
        {
            Global._dailyMissionType = -2;
            Global._dailyMissionCount = 1;
            Global._dailyMissionTarget = 1;
            PopupDailyComplete popup = TopUIManager.instance.OpenPopupMissionComplete().GetComponent<PopupDailyComplete>();
            if (Global._dailyMissionType < 0)
            {
                _dailyMissionBar.sliderValue = 0;
            }
            else
            {
                _dailyMissionBar.sliderValue = (float)Global._dailyMissionCount / (float)Global._dailyMissionTarget;
            }
            _dailyMission.Text = GetMissionString();
        }
        else
        {
            // No completion popup comes to end Start's wait, so it ends here.
            missionSuccessBonusStageCancle = true;
        }
        yield return null;
    }

    public void PopupBonusStageCancle()
    {
        missionSuccessBonusStageCancle = true;
    }

    /// <summary>
    /// Flags a bonus stage in Global, loads the Game scene and hides all top UI.
    /// </summary>
    public void PopupBonusStage()
    {
        Global.instanse._bonusStage = true;
        Global.LoadingScene("Game");
        TopUIManager.instance.HideAll();
    }

	/// <summary>
	/// Below 5 clovers, the label shows the refill time and only the first count sprites are shown
	/// (3 shows sprites 0 to 2). At 5 or more, all five show and the label gives the surplus: 5
	/// gives +0, and 7 gives +2.
	/// </summary>
	private void CloverInfoApply()
	{
		if (Global._cloverCount < 5) 
        {
			_lblCloverInfo.text = Global.instanse.GetCloverTimeText();
			for (int i = 0; i < 5; i++) 
            {
				if (i < Global._cloverCount) 
                {
					_lifeClover[i].gameObject.active = true;
				} 
                else 
                {
					_lifeClover[i].gameObject.active = false;
				}
			}
		} 
        else 
        {
			if (Global._cloverCount == 5)
            {
				_lblCloverInfo.text = "+0";
			}
            else 
            {
				_lblCloverInfo.text = "+" + (Global._cloverCount - 5).ToString();
			}
			for (int i = 0; i < 5; i++) 
            {
				_lifeClover [i].gameObject.active = true;
			}
		}
	}

	private void BtnUpgrade()
	{
		if (startWorkEnd == false) 
		{
			return;
        }
        if (PopupBase.sDepthCount != 0)
        {
            return;
        }

        TopUIManager.instance.OpenUpgradeShopWindow ();
	}

    private void BtnOption()
    {
		if (startWorkEnd == false) 
		{
			return;
		}
        if (PopupBase.sDepthCount != 0)
        {
            return;
        }

        TopUIManager.instance.OpenOptionWindow();
    }

	private void BtnReady()
	{
		if (startWorkEnd == false) 
        {
			return;
		}
        if (PopupBase.sDepthCount != 0)
        {
            return;
        }
        // With no clovers, the empty notice opens instead of the item shop.
        if (Global._cloverCount > 0)
        {
            TopUIManager.instance.OpenItemShopWindow();
        }
        else
        {
            TopUIManager.instance.OpenCloverEmpty();
        }
	}

    private void BtnMax()
    {
		if (startWorkEnd == false) 
		{
			return;
		}
        if (PopupBase.sDepthCount != 0)
        {
            return;
        }

        TopUIManager.instance.OpenCloverShopWindow();
    }

	private void BtnStart()
	{
		if (startWorkEnd == false) 
		{
			return;
		}
        if (PopupBase.sDepthCount != 0)
        {
            return;
        }
        // Launches a clover fly item from the last lit clover sprite to the start button: 3
        // clovers start at sprite 2, and 5 or more at sprite 4. The count being above zero keeps
        // the index in range.
        if (Global._cloverCount > 0) 
        {
            GameObject go = NGUITools.AddChild(TopUIManager.instance._panelTop.gameObject, TopUIManager.instance._objFlyItem.gameObject);
            FlyItem fly = go.GetComponent<FlyItem>();
            fly._type = FlyItem.FlyItemType.eClover;
            if(Global._cloverCount < 5)
            {
                fly._startPos = _lifeClover[Global._cloverCount - 1].transform;
            }
            else
            {
                fly._startPos = _lifeClover[4].transform;
            }
            fly._targetPos = _btnStart.transform;
        }
        else
        {
            TopUIManager.instance.OpenCloverEmpty();
        }
	}

	/// <summary>
	/// Builds one rank row at slot in_index, 130 units per slot below the grid origin, so index -2
	/// sits 260 above it. The row for the player's own member number uses the own-row prefab.
	/// </summary>
	private void MakeItem(GameScore in_score, int in_index)
	{
		GameObject item = null;
        bool isMyRank = false;
        if (in_score._user._memberNo == DataManager._instance._myProfile._memberNo)
        {
            isMyRank = true;
            item = NGUITools.AddChild(_grid.gameObject, _rankItemMyPrefab);
        }
        else
        {
            item = NGUITools.AddChild(_grid.gameObject, _rankItemPrefab);
        }

        // The largest index so far places the invite row.
        if(maxIndex < in_index)
        {
            maxIndex = in_index;
        }

        ItemRank rankItem = item.GetComponent<ItemRank>();
        if (isMyRank) 
		{
			_myUpRankItem = rankItem;
		} 
		else if (in_score._user._memberNo == DataManager._instance._myProfile._memberNo) 
		{
			_myDownRankItem = rankItem;
        }
        // The member id is passed only for scores flagged _reveiveClover.
        rankItem.bestAnimal = in_score._bestAnimal;
        if (in_score._reveiveClover)
        {
            rankItem._mid = in_score._user._mid;
        }
        rankItem._userMessage = in_score._comment;
        rankItem.transform.localPosition = Vector3.down * 130 * in_index;
        rankItem.myRank = isMyRank;
        rankItem._profile = in_score._user;

        // No score shows - and grade -1 shows 0. Grades 1 to 3 keep the medal, with 2 and 3
        // switching its sprite. Any other grade shows the number, and the medal is destroyed.
        if (in_score._score <= 0)
        {
            rankItem.textGrade.text = "-";
            Destroy(rankItem.textureMedal.gameObject);
        }
        else if (in_score._grade == -1)
        {
            rankItem.textGrade.text = "0";
            Destroy(rankItem.textureMedal.gameObject);
        }
        else if (in_score._grade == 1)        // 1・2・3
        {
            rankItem.textGrade.text = "1";
        }
        else if (in_score._grade == 2)
        {
            rankItem.textureMedal.spriteName = "2nd";
            rankItem.textGrade.text = "2";
        }
        else if (in_score._grade == 3)
        {
            rankItem.textureMedal.spriteName = "3rd";
            rankItem.textGrade.text = "3";
        }
        else
        {
            rankItem.textGrade.text = in_score._grade.ToString();
            Destroy(rankItem.textureMedal.gameObject);
        }

        if (in_score._score > 0)
		{
			// The #,# format groups digits: 1234567 shows as 1,234,567.
			rankItem.textScore.text = in_score._score.ToString ("#,#");
		}
		else
		{
			rankItem.textScore.text = "NO SCORE";
		}
    }

	/// <summary>
	/// Fills the two row lists from DataManager and adds friends who have no score. Missing extra
	/// data, for the player and for friends, is taken from _gameScoreListAll.
	/// </summary>
	private void LoadItem()
	{
        bool isNull = false;
        if (DataManager._instance._myGameScore._extraData == null)
        {
            isNull = true;
        }
        else
        {
			if(DataManager._instance._myGameScore._extraData.Length == 0)
            {
                isNull = true;
            }
        }

        if (isNull == true)
        {
            foreach (GameScore gs in DataManager._instance._gameScoreListAll)
            {
                if (DataManager._instance._myGameScore._user._memberNo == gs._user._memberNo)
                {
                    DataManager._instance._myGameScore.SetExdataInfo(gs._extraData);
                    break;
                }
            }
        }

        // The best animal is the first type in _animalLevelDataOrder with an upgrade above 0. A
        // result of 0 leaves the stored best animal as it was.
        int best = 0;
        foreach(AnimalInfo info in Global.instanse._animalLevelDataOrder)
        {
            if(info._upgrade > 0)
            {
                best = (int)info._type;
                break;
            }
        }

        if (best > 0)
        {
			DataManager._instance._myGameScore._bestAnimal = (BlockType)best;
		}

		// With grade 0, the last list entry and then the player's own score go below, and the rest
		// go above. Otherwise, taking grade 5 as an example, entries of grade 1 to 3 go above, and
		// grades 4, 5 and higher go below, in list order.
		int rank = DataManager._instance._myGameScore._grade;
		if (rank == 0)
        {
			if(DataManager._instance._gameScoreList.Count > 0)
			{
				_scoreListDown.Add (DataManager._instance._gameScoreList[DataManager._instance._gameScoreList.Count - 1]);
			}
			for (int i = 0; i < DataManager._instance._gameScoreList.Count - 1; i++)
            {
				_scoreListUp.Add(DataManager._instance._gameScoreList [i]);
			}
			_scoreListDown.Add (DataManager._instance._myGameScore);
		}
        else
        {
			for (int i = 0; i < DataManager._instance._gameScoreList.Count; i++)
            {
				if (rank == DataManager._instance._gameScoreList [i]._grade)
                {
					_scoreListDown.Add (DataManager._instance._gameScoreList [i]);
                } 
				else if (rank - 1 > DataManager._instance._gameScoreList [i]._grade) 
				{
					_scoreListUp.Add (DataManager._instance._gameScoreList [i]);
				} 
				else 
				{
					_scoreListDown.Add (DataManager._instance._gameScoreList [i]);
				}
            }
        }

		
        // For a friend present in the score list, only missing extra data is filled. A friend who
        // is absent gets a zero-score, grade 0 entry at the end of the lower list.
        foreach(UserProfile up in DataManager._instance._friendsProfileList)
        {
            bool isExist = false;
            foreach(GameScore gs in DataManager._instance._gameScoreList)
            {
                if(up._memberNo == gs._user._memberNo)
                {
                    bool isNull2 = false;
                    if(gs._extraData == null)
                    {
                        isNull2 = true;
                    }
                    else
                    {   if(gs._extraData.Length == 0)
                        {
                            isNull2 = true;
                        }
                    }
                    if(isNull2 == true)
                    {
                        foreach(GameScore gs2 in DataManager._instance._gameScoreListAll)
                        {
                            if(up._memberNo == gs2._user._memberNo)
                            {
                                gs.SetExdataInfo(gs2._extraData);
                                break;
                            }
                        }
                    }
                    isExist = true;
                    break;
                }
            }

            if(isExist == false)
            {
                GameScore gInfo = new GameScore();
                gInfo._score = 0;
                gInfo._grade = 0;
                gInfo._user = up;
                gInfo._bestAnimal = BlockType.eNone;
                foreach(GameScore gs in DataManager._instance._gameScoreListAll)
                {
                    if(up._memberNo == gs._user._memberNo)
                    {
                        gInfo.SetExdataInfo(gs._extraData);
                        break;
                    }
                }
				
                _scoreListDown.Add(gInfo);
            }
        }
		// While the lower list has under 4 rows, up to four entries move from the end of the upper
		// list to its front, so the rows around the start are filled before any scrolling.
		if(_scoreListDown.Count < 4)
		{
			if(_scoreListUp.Count > 0 && _scoreListDown.Count < 4)
			{
				GameScore temp = _scoreListUp[_scoreListUp.Count - 1];
				_scoreListDown.Insert(0, temp);
				_scoreListUp.Remove(temp);
			}
			if(_scoreListUp.Count > 0 && _scoreListDown.Count < 4)
			{
				GameScore temp = _scoreListUp[_scoreListUp.Count - 1];
				_scoreListDown.Insert(0, temp);
				_scoreListUp.Remove(temp);
			}
			if(_scoreListUp.Count > 0 && _scoreListDown.Count < 4)
			{
				GameScore temp = _scoreListUp[_scoreListUp.Count - 1];
				_scoreListDown.Insert(0, temp);
				_scoreListUp.Remove(temp);
			}
			if(_scoreListUp.Count > 0 && _scoreListDown.Count < 4)
			{
				GameScore temp = _scoreListUp[_scoreListUp.Count - 1];
				_scoreListDown.Insert(0, temp);
				_scoreListUp.Remove(temp);
			}
		}

		// Lets Update add the invite row once the lower list is used up.
		_makeItemInvite = false;
    }

	void Update()
    {
		// Nothing is drawn until DataManager has loaded.
		if (DataManager._instance._isDataManagerInfoLoaded == false) 
        {
			return;
		}
		
		if (_sMessagCount != Global._messagCount) 
        {
			_sMessagCount = Global._messagCount;
			if (Global._messagCount > 0) 
            {
				_textMessageCount.gameObject.active = true;
				_spriteMessageCount.active = true;
				_textMessageCount.text = Global._messagCount.ToString ();
			} 
            else 
            {
				_textMessageCount.gameObject.active = false;
				_spriteMessageCount.active = false;
			}
		}

		if (_scoreListDown.Count > 0) 
        {
			// Rows below are kept five slots past the scroll offset. With y at 260, ceil(2) + 5 =
			// 7, so slots 5 and 6 are built when 5 already exist. Building stops when the list
			// runs out, but the count still advances.
			int itemCount_ = Mathf.CeilToInt(_gridTransform.localPosition.y / 130) + 5;
			if(itemCount_ > _showItemCountDown)
			{
				for(int i = 0; i < itemCount_ - _showItemCountDown; i++)
				{
					if(_scoreListDown.Count > 0)
					{
						MakeItem(_scoreListDown[0], _showItemCountDown + i);
						_scoreListDown.RemoveAt(0);
					}
				}
				_showItemCountDown = itemCount_;
			}
		}
		if(_scoreListUp.Count > 0)
        {
			// Rows above are built as the grid moves down. A y of -260 gives 2 + 1 = 3, so slots
			// -1 to -3 come from the end of the upper list.
			int itemCount_ = -Mathf.FloorToInt(_gridTransform.localPosition.y / 130) + 1;
			if(itemCount_ > _showItemCountUp)
			{
				for(int i = 0; i < itemCount_ - _showItemCountUp; i++)
				{
					if(_scoreListUp.Count > 0)
					{
						MakeItem(_scoreListUp[_scoreListUp.Count - 1], -_showItemCountUp - i - 1);
						_scoreListUp.RemoveAt(_scoreListUp.Count - 1);
					}
				}
				_showItemCountUp = itemCount_;
			}
		}

		// The invite row is appended once, after every lower row has been built. It sits one slot
		// below the deepest index seen, which is maxIndex.
		if (_scoreListDown.Count <= 0 && _makeItemInvite == false) 
		{
			_makeItemInvite = true;
			GameObject go = NGUITools.AddChild(_grid.gameObject, _inviteItemPrefab);
            go.transform.localPosition = Vector3.down * 130 * (maxIndex + 1);
		}
		// While under 5 clovers, the clover display is redrawn whenever the time left on the
		// refill timer changes.
		if (Global._cloverCount < 5) 
        {
			int cloverLeftTime = Global.LeftTime (Global._cloverTimer);
			if (_cloverChargeLeftTime_ != cloverLeftTime) 
            {
				Global.instanse.RefleshClover();
				_cloverChargeLeftTime_ = cloverLeftTime;
				CloverInfoApply ();
			}
		}
		if (_cloverCount_ != Global._cloverCount) 
        {
			_cloverCount_ = Global._cloverCount;
			CloverInfoApply ();
		}
		if (_fpPoint_ != Global._FPoint) 
        {
			_fpPoint_ = Global._FPoint;
			_fpPoint.text = Global._FPoint.ToString ();
		}

        if(bRefleshCloverButtonState)
        {
            bRefleshCloverButtonState = false;
            // Children without an ItemRank are skipped.
            for (int i = _grid.transform.GetChildCount() - 1; i >= 0; i--)
            {
                ItemRank item = _grid.transform.GetChild(i).GetComponent<ItemRank>();
                if (item != null)
                {
                    item.Reflesh();
                }
            }
        }

        // Matches are collected first and removed after the loop, since a HashSet cannot change
        // while it is enumerated.
        List<GameObject> removeList = new List<GameObject>();
        foreach (GameObject obj in _itemHideSet)
        {
            if (obj.transform.position.y <= 1.9f && obj.transform.position.y >= -1.9f)
            {
                removeList.Add(obj);
            }
        }
        foreach (GameObject obj in removeList)
        {
            _itemHideSet.Remove(obj);
            obj.SetActiveRecursively(true);
        }
	}

    public void RefleshCloverButtonState()
    {
        bRefleshCloverButtonState = true;
    }

	/// <summary>
	/// Guest users get the login prompt instead of the invite window. BtnGift does the same for
	/// gifts.
	/// </summary>
	private void BtnInvite()
	{
		if (startWorkEnd == false) 
		{
			return;
		}
		if (PopupBase.sDepthCount != 0)
		{
			return;
		}
		if (DataManager._instance._isGuestLogin) 
		{
			TopUIManager.instance.OpenLoginLine ();
		} 
		else 
		{
			TopUIManager.instance.OpenInviteWindow ();
		}
	}

	private void BtnGift()
	{
		if (startWorkEnd == false) 
        {
			return;
		}
		if (PopupBase.sDepthCount != 0)
		{
			return;
		}
		if(DataManager._instance._isGuestLogin)
		{
			TopUIManager.instance.OpenLoginLine();
		}
		else
		{
			TopUIManager.instance.OpenGiftWindow();
		}
		
	}

	/// <summary>
	/// Checks the same event counts as Start's removal of the event icon, and opens the summer
	/// event popup only in Japanese.
	/// </summary>
	private void BtnFpEvent()
	{
        if (startWorkEnd == false)
        {
            return;
        }

        if (Global._summerEventRabbit > 0 || Global._summerEventBear > 0)
        {
            if (Global.systemLanguage == SystemLanguage.Japanese)
            {
                TopUIManager.instance.OpenPopupSummorEvent();
            }
        }
	}
}
