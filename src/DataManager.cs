/*
 * Loads everything the game needs at startup, before play begins. The flow runs through HSPCore,
 * HSPMyProfile, HSPLine and HSPRanking, then the game server commands, then encrypted XML config
 * files, and it copies the results into Global and SaveManager. The Start coroutine runs these
 * steps in a fixed order. Each step starts an asynchronous request, and the coroutine then polls a
 * flag that the matching callback or command delegate sets. One persistent instance, reached
 * through _instance, also owns a reference-counted loading overlay. On app resume it re-logs in or
 * reboots the game. Static helpers fetch and cache images and data files under Global.localPath.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using UnityEngine;

/// <summary>
/// Implements the HSP callback interfaces itself, so every asynchronous HSP result arrives on this
/// one object. Each callback sets the flags and lists that Start and CoLogin poll.
/// </summary>
public class DataManager : MonoBehaviour,HSPCore.HSPLoginCB,HSPCore.HSPRequestMappingToAccountCB,HSPLine.HSPQueryLineFriendsCB,HSPRanking.HSPQueryScoresByScopeCB,HSPRanking.HSPLoadRankingCB,HSPMyProfile.HSPLoadMyProfileCB
{
	/// <summary>
	/// Page size for friend and score queries. It also drives the paging arithmetic in
	/// OnFriendsReceive and OnScoresReceive.
	/// </summary>
	const int QueryCountMax = 50;
	/// <summary>
	/// The single live instance. Awake destroys any later copy, so static callers and
	/// CanSendMessage always read this object's lists.
	/// </summary>
	public static DataManager _instance = null;
	/// <summary>
	/// Loading progress, advanced by Start through eHSPLogin, eHSPFriendsData, eHSPScoreData,
	/// eUpdataData and eUserInfo.
	/// </summary>
	public static DataLoadState _state = DataLoadState.eNone;
	/// <summary>
	/// Remembers that the last successful login had an authorized account. OnLogin uses it to spot
	/// a later login that falls back to guest.
	/// </summary>
	static private bool IsAccountAuthorized = false;
	
	/// <summary>
	/// Global.GetTime() recorded when the app was paused. Zero means no pause has been seen yet,
	/// which turns off the idle-reboot check on resume.
	/// </summary>
	static int _focusTime = 0;
	/// <summary>
	/// Set by OnApplicationPause when a resume triggers a reboot. A reboot blocks the re-login
	/// attempt on the same resume.
	/// </summary>
	public static bool reboot = false;
	
	/// <summary>
	/// One shared MD5 instance that turns URLs into cache file names for WWW_LoadImage.
	/// </summary>
	static MD5CryptoServiceProvider _hash = new MD5CryptoServiceProvider();	
	
	
	/// <summary>
	/// Enforces a single instance. A second DataManager, for example from reloading a scene that
	/// contains one, destroys its own GameObject at once and keeps the first.
	/// </summary>
	void Awake(){
		if(_instance != null){
			DestroyImmediate(this.gameObject);
			return;
		}
		
		_state = DataLoadState.eNone;
		_instance = this;
		
		// Keeps the manager alive across scene loads, so the flags and lists loaded in Start
		// survive into the game scenes.
		DontDestroyOnLoad(this);
		
		// Prefab that ShowLoading instantiates for the loading overlay.
		reUIRootLoading = Resources.Load("Prefab/UIRootLoading") as GameObject;
	}
	
	/// <summary>
	/// Removes a loading overlay that is still showing, so it does not outlive its manager.
	/// </summary>
	void OnDestroy()
	{
		if(objLoading != null)Destroy(objLoading);
	}
	
	/// <summary>
	/// Handles the listcloverx.php reply. For each friend number it stores, under "Clover_" plus
	/// fsno, the larger of the saved value and ts + 3600.
	/// </summary>
	private IEnumerator CommandDelegate_SendCloverInfo(int in_result, string in_data){
		if( in_result == -1 )
		{
		}
		else if( in_result == 0 )
		{
		}
		else if( in_result == (int)Result.COMMAND_END )
		{
			Protocol_SendedClover clover = JsonFx.Json.JsonReader.Deserialize<Protocol_SendedClover>(in_data);
			if( clover.data != null )
			{
				for( int i = 0; i < clover.data.Length; i++ )
				{
					// Example: saved 1000 and ts 500 give 4100, which replaces it. A saved 5000
					// stays unchanged.
					int beforeTs = SaveManager.GetInt( "Clover_" + clover.data[i].fsno, 0 );
					if( beforeTs < (clover.data[i].ts + 3600) )
					{
						SaveManager.SetInt( "Clover_" + clover.data[i].fsno, (clover.data[i].ts + 3600) );
					}
				}
			}
		}
		
		// Runs whatever the result, so a failed request still marks the list as fetched and
		// releases Start from its wait.
		SaveManager.SetInt( "Clover_List", 1 );
		SaveManager.Save();
	
		// Polled by Start after it sends listcloverx.php.
		sendCloverInfo = true;
		
		yield return null;
	}
	
	bool sendCloverInfo = false;
	
	/// <summary>
	/// Shared reply handler for login.php and join.php. On COMMAND_END it copies the user record
	/// into Global and rebuilds the animal-to-slot mapping.
	/// </summary>
	private IEnumerator CommandDelegate_Login(int in_result, string in_data)
	{
		if( in_result == -1 )
		{
		}
		else if( in_result == 0 )
		{
		}
		else if( in_result == (int)Result.COMMAND_END )
		{
			Protocol_user user = JsonFx.Json.JsonReader.Deserialize<Protocol_user>(in_data);
			
			Global._allCherryCount = user.coin;	
			Global._gemCount = user.jewel;
			Global._level = user.lev;
			Global._userExp = user.exp;			
			// Caps the block upgrade level at Global.maxBlockLevel. Start loads the level file
			// before logging in, so that cap is already current here.
			Global._userUpgrade = Mathf.Min(user.blev,Global.maxBlockLevel);
			Global._cloverCount = user.clover;
			Global._cloverTimer = user.cloverts;
			Global._FPoint = user.fp;
			
			// Keeps the slot count within 0 to Global._maxSlotCount, because the slot indexes
			// below assume that range.
			Global._slotCount = Mathf.Clamp(user.scnt, 0, Global._maxSlotCount);
			Global._messagCount = user.msgcnt;
			// Caps the boss kill level at the boss table size. Start may have trimmed that table
			// to the enemy file's length just before this runs.
			Global._bossKillLevel = Mathf.Min(user.mlev,Global.instanse._bossData.Count);
			//DailyMission
			if(user.dmtype < 0)
			{
				// A negative dmtype is kept whole as the type. The division below then gives a
				// target of 0 for values from -1 to -999, because C# integer division truncates
				// toward zero.
				Global._dailyMissionType = (int)user.dmtype;	
			}
			else
			{
				// A non-negative dmtype packs target * 1000 + type. For example, 3005 gives type 5
				// and target 3.
				Global._dailyMissionType = (int)(user.dmtype % 1000);
			}
			Global._dailyMissionTime = user.dmts;	
		    Global._dailyMissionTarget = user.dmtype / 1000 ;
			Global._dailyMissionCount = user.dmcount;
			// Keeps the starting count so later code can compare it with progress made in the
			// session.
			Global._dailyMissionCountOld = Global._dailyMissionCount;
			
			
			Global._freeItem[0] = user.f1;
			Global._freeItem[1] = user.f2;
			Global._freeItem[2] = user.f3;
			Global._freeItem[3] = user.f4;
			Global._freeItem[4] = user.f5;
			
			sAnimalData = user.data;
			
			// Clears every slot and animal first, so animals missing from the reply end up
			// unslotted at upgrade 0.
			for(int i = 0; i < Global.instanse._animalSlotData.Length; i++)
			{
				Global.instanse._animalSlotData[i]._index = -1;
			}
			
			foreach( AnimalInfo animalInfo in Global.instanse._animalLevelData )
			{	
				animalInfo._slot = -1;
				animalInfo._upgrade = 0;
			}
				
			// For each animal in the reply, finds the AnimalInfo with the same type number.
			// animalCount counts how far into _animalLevelData the match lies, and that position
			// goes into the slot's _index.
			foreach(Protocol_AnimalList_ animal in sAnimalData){
				int animalCount = 0;
				foreach( AnimalInfo animalInfo in Global.instanse._animalLevelData )
				{	
					if((int)animalInfo._type == animal.ano)
					{
						animalInfo._upgrade = animal.upg;
						animalInfo._slot = animal.slot;
						if(animalInfo._slot >= Global._maxSlotCount)
						{
							animalInfo._slot = -1;
						}
						
						// A slot keeps the first animal that claims it. A later animal naming the
						// same slot keeps its _slot value but does not get that slot's _index.
						if(animalInfo._slot >= 0 && Global.instanse._animalSlotData[animalInfo._slot]._index == -1)
						{
							Global.instanse._animalSlotData[animalInfo._slot]._index = animalCount;
						}
						break;
					}
					animalCount++;
				}
			}
			
		}
		else if( in_result == -10) // Error! No Data
		{
		}
		
		// Stores every result code, not only success. Start polls this and waits for COMMAND_END
		// or -10.
		login_result = in_result;
		yield return null;
	}
	int login_result = 0;

	/// <summary>
	/// Returns the _reveiveClover value of the first score entry with this mid, checking the
	/// current ranking and then the all-time ranking.
	/// </summary>
	public bool CanSendMessage( string in_mid )//보내도 되는건지.
	{
		// Only a non-null mid of exactly 33 characters is accepted. Anything else is refused.
		if(in_mid == null || in_mid.Length != 33)return false; 
		foreach(GameScore gameScore in DataManager._instance._gameScoreList)
		{
			if(gameScore._user._mid == in_mid)return gameScore._reveiveClover;
		}
		foreach(GameScore gameScore in DataManager._instance._gameScoreListAll)
		{
			if(gameScore._user._mid == in_mid)return gameScore._reveiveClover;
		}
		
		// A friend with no score entry in either list may be sent to.
		return true;
	}

	
	private bool appDownload = false;
	
	
	
	/// <summary>
	/// Draws the update prompt when Start finds the server game version is newer on Android. Start
	/// stays blocked while appDownload is true.
	/// </summary>
	void OnGUI()
	{
		if(appDownload)
		{
			float topPos = Screen.height * 0.5f;
			float leftPos = Screen.width * 0.5f;
			
			// Uses larger buttons (320×55) when either screen side is at least 800 pixels, and
			// 160×30 otherwise.
			float width = Screen.width >= 800 || Screen.height >= 800 ?320 : 160;
			float height = Screen.width >= 800 || Screen.height >= 800 ?55 : 30;
			
			if (GUI.Button(new Rect(leftPos-width*0.5f, topPos,width, height), "Exit."))
      		{
				Application.Quit();
			}
			
			// Places the second button 1.3 button heights below the centre line, under the first
			// one.
			topPos = Screen.height * 0.5f + height*1.3f;
			
			if (GUI.Button(new Rect(leftPos-width*0.5f, topPos,width, height), "Download New Version."))
      		{
				
				Application.OpenURL(Global.globalPath+"apk/POKOPANG.apk");
			}
		}
	}
	
	/// <summary>
	/// Runs the whole startup sequence. Each step's flag must be set before the next step starts,
	/// because later steps read the earlier results: ranking needs the profile, and the config
	/// files need the CDN address from the time sync.
	/// </summary>
	IEnumerator Start() {
			
		// In the "Load" scene, some other code must first set _state to eHSPLogin. In any other
		// scene the sequence starts at once.
		if(Application.loadedLevelName == "Load")while(_state != DataLoadState.eHSPLogin)yield return null;
		else _state = DataLoadState.eHSPLogin;
		
       	_state = DataLoadState.eHSPLogin;
		
		// Creates the HSP core only once. A reboot that reruns Start reuses the existing instance.
		if(HSPCore.GetInstance() == null)
		{
			HSPCore.CreateInstance(10214,"YOUR_GAME_CODE","1.0.7");	
		}
		
		yield return new WaitForSeconds(1.0f);
	
	    // OnLogin sets _isMyLogin on success. A failed login never sets it, so the coroutine waits
	    // here while OnLogin shows an error or reboots.
	    MyLogin();

		while(true == true) {
			if(_isMyLogin) {
				break;
			}
			yield return null;
		}
		
		HSPMyProfile.LoadMyProfile(this);
		while(true == true) {
			if(_isMyProfileLoaded) {
				break;
			}
			yield return null;
		}
		
		_ticket = HSPCore.GetInstance().GetTicket();
		
		_state = DataLoadState.eHSPFriendsData;
		
		// Starts with fresh friend lists, because OnFriendsReceive appends pages to them.
		_friendsProfileList = new List<UserProfile>();
		_inviteFriendsProfileList = new List<UserProfile>();
		lineFriendsCallCount = 0;
		// Guests have no friend list, so the friend step is skipped and the friend-scope ranking
		// only matches the player's own entry.
		if(_isGuestLogin == false) {
			HSPLine.QueryLineFriends( 0 , QueryCountMax ,this);
			while(true == true) {
				if(_isFriendsProfileLoaded) {
					break;
				}
				yield return null;
			}
		}
		
		
		_state = DataLoadState.eHSPScoreData;
		// LoadRanking calls OnRankingLoad, which starts QueryScoresByScope. OnScoresReceive then
		// pages the results until _isRankingLoaded is set.
		HSPRanking.LoadRanking(HSPCore.GetInstance().GetGameNo(), 1, this);
		while(true == true) {
			if(_isRankingLoaded) {
				break;
			}
			yield return null;
		}
		
		SortRanking();
		
		// If the player has no current-period entry, the best score falls back to 0.
		_myGameScore = new GameScore();
		_myGameScore._user = _myProfile;
		_myGameScore._grade = 0;
		_myGameScore._score = 0;
		
		foreach( GameScore gameScore in _gameScoreList )
		{
			if(gameScore._user._memberNo == _myProfile._memberNo)
			{
				_myGameScore = gameScore;
				break;
			}
		}
		
		Global._bestScore = (int)_myGameScore._score;
		Global._bestBestScore = Global._bestScore;
		_isTotalRankingLoaded = false;
		// Reuses OnScoresReceive with totalRanking set, filling _gameScoreListAll instead of
		// _gameScoreList.
		LoadTotalRankingData();
		while(true == true) {
			if(_isTotalRankingLoaded) {
				break;
			}
			yield return null;
		}
		// Raises _bestBestScore only when the all-time score beats the current-period best.
		// Otherwise both stay equal.
		foreach( GameScore gameScore in _gameScoreListAll )
		{
			if(gameScore._user._memberNo == _myProfile._memberNo)
			{
				if(Global._bestScore < (int)gameScore._score)
					Global._bestBestScore = (int)gameScore._score;
				break;
			}
		}
		
		
		// Clears the mode so later ranking callbacks go to the current-period list again.
		totalRanking = false;
		
		HSPServiceProperties serviceProperties = HSPCore.GetInstance().GetServiceProperties();	
		if(serviceProperties != null)Global.gameServerAddress = serviceProperties.GetServerAddress(HSPServiceProperties.HSPServerName.HSP_SERVER_GAME);
		
		
		// 한국만 물어볼것.. 테섭이냐?
		if( Global.instanse.koreaTest )
		{
			Global.gameServerAddress = Global.testGameServer;			
		}
		
		
		_state = DataLoadState.eUpdataData;
		
		//Time Sync
		{
			string requestQuery = string.Empty;
			
			// CommandDelegate_GetTime sets time_result only on COMMAND_END, so a failed sync
			// leaves the coroutine waiting here.
			CommandManager.instanse.AddCommend("gettime.php", requestQuery, CommandDelegate_GetTime, false);
		}
		while(time_result == false)yield return null;
		
		
		
		//Last Ranking
		if(firstJoin)
		{
			// On a first join, stores the current reset time so the comparison below matches and
			// no previous-period ranking is fetched.
			SaveManager.SetLong("LastRanking",Global.GetRankResetTime().Ticks);
		}
		// A changed reset time means a new ranking period since the last stored one. Non-guests
		// then fetch last period's friend scores, and the coroutine waits on lastRanking.
		if(Global.GetRankResetTime().Ticks != SaveManager.GetLong("LastRanking",0) && _isGuestLogin == false )
		{
			_gameLastScore.Clear();
			LoadLastRankingData();
			while(lastRanking == false)yield return null;
		}
		
		
		// Version Data
		_state = DataLoadState.eUpdataData;
		XML_Version version = null;
		{
			string fileName = "data0v";		
			
			// Steps the loader by hand, passing each WWW on to Unity. After the loop, e.Current
			// holds the loader's last yielded value, which is the parsed object or null.
			IEnumerator e = WWW_LoadData<XML_Version>(fileName,false);
			while(e.MoveNext()) yield return e.Current;
			// Without the version file nothing else can be checked. The coroutine shows a network
			// error and stops here for good.
			if(e.Current == null)
			{
				CommandManager.instanse.OpenPopupNetworkError(EString.eMessageBox_ErrorNetwork);
				while(true) {				
					yield return null;
				}
			}
			version = e.Current as XML_Version;
		}
		// On Android, an older app version shows the OnGUI update prompt and never continues.
		if(Application.platform == RuntimePlatform.Android)
		{
			if(version.verGame > Global.instanse.version )
			{
				appDownload = true;
			}
			while(appDownload == true)
			{
				yield return null;
			}
		}

		// Drops the server entry whose id matches the built-in opening notice, so it is not listed
		// twice.
		for(int noticeIndex = 0; noticeIndex < version.notice.Count; noticeIndex++)
		{
			if(version.notice[noticeIndex].id == "notice0527_e")
			{
				version.notice.RemoveAt(noticeIndex);
				break;
			}
		}
		
		
		if(version != null)
		{
			// One extra element, because index 0 holds the built-in opening notice and the server
			// notices move up by one.
			notice = new XML_Notice[version.notice.Count+1];
			for(int noticeIndex = 0; noticeIndex < version.notice.Count; noticeIndex++)
			{
				string fileName = version.notice[noticeIndex].id;
				
				// Tries the cached copy first. On a miss it downloads from the server and saves
				// the result locally for next time.
				IEnumerator e = WWW_LoadData<XML_Notice>(fileName,true);
				while(e.MoveNext())yield return e.Current;
				if(e.Current == null)
				{
					e = WWW_LoadData<XML_Notice>(fileName,false,true);
					while(e.MoveNext())yield return e.Current;
					
					if(e.Current == null)
					{
						CommandManager.instanse.OpenPopupNetworkError(EString.eMessageBox_ErrorNetwork);
						while(true) 
						{				
							yield return null;
						}
					}
					notice[noticeIndex+1] = e.Current as XML_Notice;
					notice[noticeIndex+1].id = version.notice[noticeIndex].id;
				}	
				else
				{
					notice[noticeIndex+1] = e.Current as XML_Notice;
					notice[noticeIndex+1].id = version.notice[noticeIndex].id;
				}
			}
			
			// Built-in notice that always takes slot 0 of the notice array.
			XML_Notice opening = new XML_Notice();
			opening.id = "notice0527_e";
			opening.image = "opening";
			opening.startTime = 1367553600;
			opening.endTime = 1975174800;
			opening.titleImage = "02";
			notice[0] = opening;
		}
		
		
		// Animal Info Data
		if(version != null)
		{
			string fileName = "data0a";
			XML_Animal animal = null;
			
			// Same cache pattern as the notices. It also downloads again when the version file
			// lists a newer animal data version than the cached file's _ve.
			IEnumerator e = WWW_LoadData<XML_Animal>(fileName,true);
			while(e.MoveNext())yield return e.Current;
			if(e.Current == null)
			{
				e = WWW_LoadData<XML_Animal>(fileName,false,true);
				while(e.MoveNext())yield return e.Current;
				
				if(e.Current == null)
				{
					CommandManager.instanse.OpenPopupNetworkError(EString.eMessageBox_ErrorNetwork);
					while(true) 
					{				
						yield return null;
					}
				}
				animal = e.Current as XML_Animal;
			}
			else
			{
				animal = e.Current as XML_Animal;
				
				if(version.verAnimal > animal._ve)
				{
					e = WWW_LoadData<XML_Animal>(fileName,false,true);
					while(e.MoveNext())yield return e.Current;
					
					if(e.Current == null)
					{
						CommandManager.instanse.OpenPopupNetworkError(EString.eMessageBox_ErrorNetwork);
						while(true) 
						{				
							yield return null;
						}
					}
					animal = e.Current as XML_Animal;
				}
			}
			
			// Rebuilds the ordered view from scratch, so only animals with a matching XML entry
			// appear in it.
			Global.instanse._animalLevelDataOrder.Clear();
			int count = 0;
			foreach( AnimalInfo info in Global.instanse._animalLevelData )
			{
				// XML entries match AnimalInfo entries by position. Extra AnimalInfo entries keep
				// their old values and stay out of the ordered list.
				if(animal.animal.Length > count)
				{
					XML_Animal_ data = animal.animal[count];
					info._class = data._class;
					info._power = data._power;
					info._propertyPower = (int)data._propertyPower;
					info._property = (AnimalProperty)data._property;
					info._order = data._order;
					// Records each animal's position in _animalLevelData before the sort reorders
					// the list.
					info._orderHelpIndex = count;
					info._offsetX = data._offsetX;
					info._open = data._open == 0 ? false : true;
					info._cost = data._cost;
					Global.instanse._animalLevelDataOrder.Add(info);
				}
				count++;
			}

			Global.instanse._animalLevelDataOrder.Sort(animalComparer);
		}		
		
		
		
		// Enemy Info Data
		if(version != null)
		{
			string fileName = "data0e";
			XML_Enemy enemy = null;
			
			
			IEnumerator e = WWW_LoadData<XML_Enemy>(fileName,true);
			while(e.MoveNext())yield return e.Current;
			if(e.Current == null)
			{
				e = WWW_LoadData<XML_Enemy>(fileName,false,true);
				while(e.MoveNext())yield return e.Current;
				
				if(e.Current == null)
				{
					CommandManager.instanse.OpenPopupNetworkError(EString.eMessageBox_ErrorNetwork);
					while(true) 
					{				
						yield return null;
					}
				}
				enemy = e.Current as XML_Enemy;
			}
			else
			{
				enemy = e.Current as XML_Enemy;
				
				if(version.verEnemy > enemy._ve)
				{
					e = WWW_LoadData<XML_Enemy>(fileName,false,true);
					while(e.MoveNext())yield return e.Current;
					
					if(e.Current == null)
					{
						CommandManager.instanse.OpenPopupNetworkError(EString.eMessageBox_ErrorNetwork);
						while(true) 
						{				
							yield return null;
						}
					}
					enemy = e.Current as XML_Enemy;
				}
			}
			
			int count = 0;
			
			// Shortens the boss table to the enemy file's length. CommandDelegate_Login later caps
			// _bossKillLevel at this count.
			if(enemy.enemy.Length < Global.instanse._bossData.Count)
			{
				Global.instanse._bossData.RemoveRange(enemy.enemy.Length,Global.instanse._bossData.Count-enemy.enemy.Length);
			}
			
			// Enemies match bosses by position. This runs after the trim, so every remaining boss
			// has an entry.
			foreach( BossData info in Global.instanse._bossData )
			{
				if(enemy.enemy.Length > count)
				{
					XML_Enemy_ data = enemy.enemy[count];
					info._score = data._score;
					info._startEnergy = data._startEnergy;
					info._cherry = data._cherry;
					info._attackByDamageRatio = data._attackByDamageRatio;
					info._attackStone = data._attackStone;
					info._attackIce = data._attackIce;
				}
				count++;
			}
		}
		
		
		//level Info Data
		if(version != null)
		{
			string fileName = "data0l";
			XML_Level level = null;
			
			
			IEnumerator e = WWW_LoadData<XML_Level>(fileName,true);
			while(e.MoveNext())yield return e.Current;
			if(e.Current == null)
			{
				e = WWW_LoadData<XML_Level>(fileName,false,true);
				while(e.MoveNext())yield return e.Current;
				
				if(e.Current == null)
				{
					CommandManager.instanse.OpenPopupNetworkError(EString.eMessageBox_ErrorNetwork);
					while(true) 
					{				
						yield return null;
					}
				}
				level = e.Current as XML_Level;
			}
			else
			{
				level = e.Current as XML_Level;
				
				if(version.verlevel > level._ve)
				{
					e = WWW_LoadData<XML_Level>(fileName,false,true);
					while(e.MoveNext())yield return e.Current;
					
					if(e.Current == null)
					{
						CommandManager.instanse.OpenPopupNetworkError(EString.eMessageBox_ErrorNetwork);
						while(true) 
						{				
							yield return null;
						}
					}
					level = e.Current as XML_Level;
				}
			}	
			
			Global._comboScore = level._comboScore;
			Global._rainbowMakeScore = level._rainbowMakeScore;
			Global._rainbowMakeAddScore = level._rainbowMakeAddScore;
			Global._pangScore = level._pangScore;
			Global._randomItemCost = level._randomItemCost;
			Global._bonusItemCost = level._bonusItemCost;
			Global._bossBonusScore = level._bossBonusScore;
			Global._blockAttackScore = level._blockAttackScore;
			Global._userEx1 = level._userEx1;
			Global._userEx2 = level._userEx2;
			Global._userEx3 = level._userEx3;
			Global._userEx2Low = level._userEx2Low;
			Global._userEx3Low = level._userEx3Low;
			
			Global._bunusScore1 = level._bunusScore1;
			Global._bunusScore2 = level._bunusScore2;
			
			
			Global.powerUpCost_Rainbow_event = false;
			Global.powerUpCost_Time_event = false;
			Global.powerUpCost_SkipBlock_event = false;
			Global.powerUpCost_SuperBomb_event = false;
			Global.powerUpCost_FP_event = false;
			
			// Each _event flag is true when the new price is lower than the value Global held
			// before this load. For example, an old price of 10 and a new one of 8 sets the flag.
			if(Global.powerUpCost_Rainbow > level._powerUpCost_Rainbow)
			{
				Global.powerUpCost_Rainbow_event = true;
			}
			if(Global.powerUpCost_Time > level._powerUpCost_Time)
			{
				Global.powerUpCost_Time_event = true;
			}
			if(Global.powerUpCost_SkipBlock > level._powerUpCost_SkipBlock)
			{
				Global.powerUpCost_SkipBlock_event = true;
			}
			if(Global.powerUpCost_SuperBomb > level._powerUpCost_Bomb)
			{
				Global.powerUpCost_SuperBomb_event = true;
			}
			if(Global.powerUpCost_FP > level._powerUpCost_FP)
			{
				Global.powerUpCost_FP_event = true;
			}
			
			// Overwrites the prices only after the comparisons above, which need the old values.
			Global.powerUpCost_Rainbow = level._powerUpCost_Rainbow;
			Global.powerUpCost_Time = level._powerUpCost_Time;
			Global.powerUpCost_SkipBlock = level._powerUpCost_SkipBlock;
			Global.powerUpCost_SuperBomb = level._powerUpCost_Bomb;
			Global.powerUpCost_FP = level._powerUpCost_FP;
			
			
			Global._gameEndItemShowPercentage = level._gameEndItemShowPercentage;
			
			Global.mission_BestScoreScaleMin = level.mission_BestScoreScaleMin;
			Global.mission_BestScoreScaleMax = level.mission_BestScoreScaleMax;
			Global.mission_BossAllMin = level.mission_BossAllMin;
			Global.mission_BossAllMax = level.mission_BossAllMax;
			Global.mission_BossTargetMin = level.mission_BossTargetMin;
			Global.mission_BossTargetMax = level.mission_BossTargetMax;
            
            Global.makeBigCherry       = level.makeBigCherry;
            Global.makeBigCherryBS     = level.makeBigCherryBS;
			
			Global._animalAttackScore = level._animalAttackScore;
			
			Global._bombDelta = level._bombDelta;
			
			Global._getCherryCount = level._cherryCount;
			Global._getBlueberryCount = level._blueberryCount;
			
			Global._blockMoveMin = level._blockMoveMin;
			Global._blockMoveMax = level._blockMoveMax;
			Global._blockMoveMu = level._blockMoveMu;
			
			Global.stoneDamage = level._stoneDamage;
			Global.stoneScore = level._stoneScore;
			Global.iceScore = level._iceScore;
			Global.randomItemPro = level._randomItemPro;
			Global.bonusItemPro = level._bonusItemPro;
			Global.focusReboot = level._focusReboot;
			Global.maxBlockLevel = level._maxBlockLevel;
			Global._animalPowerUp = level._animalPowerUp;
			Global._slotPrice[0] = level._slotPrice1;
			Global._slotPrice[1] = level._slotPrice2;
			// Integer switches from the file become booleans: any positive value means on.
			Global.fpEnable = level._fpEnable > 0 ?  true : false;
			Global._rankComment = level._rankCommendEnable > 0 ?  true : false;
			Global.allMessageOldEnable = level._allMessageOldEnable > 0 ?  true : false;
			Global._rankResetHour = level._rankResetHour;
			
			int count = 0;
			if(level._block != null)
			{
				// Replaces the block attack table with one entry per XML block, in file order.
				// Without a _block element the old table stays.
				Global.instanse._blockAttackData = new BlockAttackInfo[level._block.Length];
				foreach(XML_BlockCostPower_ block in level._block)
				{
					Global.instanse._blockAttackData[count] = new BlockAttackInfo();
					Global.instanse._blockAttackData[count]._cost = block._cost;
					Global.instanse._blockAttackData[count]._power = block._power;
					count++;
				}
			}
			
			
			Global._summonsPriceEvent = false;
			// Flags a summons price cut in the same way as the power-up prices.
			if(Global._summonsPrice > level._summonsPrice)
				Global._summonsPriceEvent = true;
			
			Global._summonsPrice = level._summonsPrice;
			Global._maxLevel = level._maxLevel;
			
			Global._luckLevelBlockMakeMin = level._luckLevelBlockMakeMin;
			Global._luckLevelBlockMakeMax = level._luckLevelBlockMakeMax;
			Global._luckBlockMakeMin = level._luckBlockMakeMin;
			Global._luckBlockMakeMax = level._luckBlockMakeMax;
			Global._luckBlockScore = level._luckBlockScore;
			
			Global.cloverReloadDelta = level.cloverReloadDelta;
			
			if(level._gemPrice != null)
			{
				int gemIndex = 0;
				// Writes into the existing _GemPriceNew entries by position. An entry is flagged
				// as an event when the new gem count is larger than the old one.
				foreach(XML_GemPrice gem in level._gemPrice)
				{
					Global.instanse._GemPriceNew[gemIndex]._event = false;
					if(Global.instanse._GemPriceNew[gemIndex]._gemCount < gem._gemCount)
					{
						Global.instanse._GemPriceNew[gemIndex]._event = true;
					}
					Global.instanse._GemPriceNew[gemIndex]._gemCount = gem._gemCount;
					Global.instanse._GemPriceNew[gemIndex]._bonus_event = gem._bonus2;
					Global.instanse._GemPriceNew[gemIndex]._priceJ = gem._priceJ;
					Global.instanse._GemPriceNew[gemIndex]._priceE = gem._priceE;
					Global.instanse._GemPriceNew[gemIndex]._productID = gem._productID;
					gemIndex++;
				}	
			}
			if(level._gemToCherry != null)
			{
				int gemIndex = 0;
				foreach(XML_GemToCherry gem in level._gemToCherry)
				{
					// Same positional update for gem-to-cherry offers, flagged when the cherry
					// count grows.
					Global.instanse._GemToCherryDataNew[gemIndex]._event = false;
					if(Global.instanse._GemToCherryDataNew[gemIndex]._cherryCount < gem._cherryCount)
					{
						Global.instanse._GemToCherryDataNew[gemIndex]._event = true;
					}
					Global.instanse._GemToCherryDataNew[gemIndex]._gemCount = gem._gemCount;
					Global.instanse._GemToCherryDataNew[gemIndex]._bonus = gem._bonus;
					Global.instanse._GemToCherryDataNew[gemIndex]._cherryCount = gem._cherryCount;
					gemIndex++;
				}	
			}
			
			Global._change_pass = level._change_pass;
			
		
			Global._summerEventRabbit = level._summerEventRabbit;
			Global._summerEventBear = level._summerEventBear;
			
			Global.bReviewEvent = false;
			if(level.reviewEvent > 0) Global.bReviewEvent = true;
			
		}
		
		_state = DataLoadState.eUserInfo;
		
		yield return null;
		
		////Login
		{
			string requestQuery = string.Empty;			
			// Adds a platform marker to the login query: J0 on iPhone and J1 elsewhere.
			if( Application.platform == RuntimePlatform.IPhonePlayer )requestQuery += ",J0";
			else requestQuery += ",J1"; 
				
			CommandManager.instanse.AddCommend("login.php", requestQuery, CommandDelegate_Login, false);
		}
		
		// Waits for the login reply. -10 means the server has no user record, and the join step
		// below handles that case.
		while(true)
		{
			if(login_result == (int)Result.COMMAND_END || login_result == -10){yield return null;break;}
			yield return null;
		}
		
		// 유저 정보를 받아옴.
		if(login_result == (int)Result.COMMAND_END)
		{
			// 초대한 정보.
			yield return null;
			
			// 초대보낸 정보.
			if(!SaveManager.HasKey("Clover_List"))
			{
				//Clover info
				string requestQuery = string.Empty;
				
				// Fetches the clover list only when this device has never stored Clover_List.
				// CommandDelegate_SendCloverInfo sets that key.
				CommandManager.instanse.AddCommend("listcloverx.php", requestQuery, CommandDelegate_SendCloverInfo, true);
				while(!sendCloverInfo)yield return null;
			}
			
			while(true)
			{
				if(login_result == (int)Result.COMMAND_END || login_result == -10){yield return null;break;}
				yield return null;
			}
		}
		
		// With no record on the server, the coroutine sends join.php through the same handler and
		// waits for COMMAND_END. It then marks the clover list as stored, so it is not fetched on
		// later starts.
		if(login_result == -10) // 첫접속.
		{
			yield return new WaitForSeconds(0.1f);
			
			string requestQuery = string.Empty;			
			if( Application.platform == RuntimePlatform.IPhonePlayer )requestQuery += ",J0";
			else requestQuery += ",J1";
					
			CommandManager.instanse.AddCommend("join.php", requestQuery, CommandDelegate_Login, false);
			firstJoin = true;
			
			while(login_result != (int)Result.COMMAND_END)yield return null;
			
			SaveManager.SetInt("Invite_List",0);
			SaveManager.SetInt("Clover_List",1);
			
		}
		
		// Reports an error message saved in PlayerPrefs on an earlier run, with the device model
		// appended.
		if( PlayerPrefs.HasKey("_errorM_") == true )
		{
			string requestQuery = string.Empty;
			
			string _errorMessage = PlayerPrefs.GetString("_errorM_") + SystemInfo.deviceModel;
			_errorMessage = _errorMessage.Replace(",","_");// ,때문에 에러 걸림..쿼리로 날리는거 문제.. 
			// Cuts the report to 200 characters before it is added to the query.
			if(_errorMessage.Length > 200)
			{
				_errorMessage = _errorMessage.Remove(200);
			}
			requestQuery +="," + _errorMessage;
			
			CommandManager.instanse.AddCommend("addlog.php", requestQuery, CommandDelegate_AddLog, false);			

			// Deletes the key before the reply arrives, so the report is sent once whether it
			// succeeds or not.
			PlayerPrefs.DeleteKey("_errorM_");
			
			while(addlog == false)
			{
				yield return null;
			}
		}
		
		yield return null;
		
		yield return null;
		// Final flag: every startup step has finished.
		_isDataManagerInfoLoaded = true;
		
		yield return null;
	}
	bool addlog = false;
	/// <summary>
	/// Completion handler for addlog.php. It ignores the result, so Start always moves on.
	/// </summary>
	private IEnumerator CommandDelegate_AddLog(int in_result, string in_data){
		// 성공실패 관계없이 테이블에 넣으니..
		addlog = true;
		yield return null;
	}
	
	
	
	[System.NonSerialized]
	public bool _isMyLogin = false;
	[System.NonSerialized]
	public bool _isGuestLogin = false;
	[System.NonSerialized]
	public bool _isMyProfileLoaded = false;
	[System.NonSerialized]
	public bool _isFriendsProfileLoaded = false;
	/// <summary>
	/// Failure count for friend-list queries. OnFriendsReceive gives up at 3.
	/// </summary>
	int retryFriendsProfileLoad = 0;
	/// <summary>
	/// Number of friend pages received so far. It is used for the next offset and the page-count
	/// check.
	/// </summary>
	int lineFriendsCallCount = 0;
	[System.NonSerialized]
	public bool _isRankingLoaded = false;
	/// <summary>
	/// Failure count for score queries. OnScoresReceive gives up at 5.
	/// </summary>
	int retryRankingLoad = 0;
	
	/// <summary>
	/// Friends collected across pages, compared with the 500 cap.
	/// </summary>
	int _allFriendCount = 0;
	
	[System.NonSerialized]
	public bool _isDataManagerInfoLoaded = false;
	
	[System.NonSerialized]
	public UserProfile _myProfile = new UserProfile();
	[System.NonSerialized]
	public GameScore _myGameScore = new GameScore();
	/// <summary>
	/// Placeholder until Start stores the ticket from HSPCore after the profile loads.
	/// </summary>
	[System.NonSerialized]
	public string _ticket = "tt";
	
	[System.NonSerialized]
	public List<UserProfile> _friendsProfileList = new List<UserProfile>();
	[System.NonSerialized]
	public List<UserProfile> _inviteFriendsProfileList = new List<UserProfile>();
	
	[System.NonSerialized]
	public List<GameScore> _gameScoreList = new List<GameScore>();
	[System.NonSerialized]
	public List<GameScore> _gameScoreListAll = new List<GameScore>();
	[System.NonSerialized]
	public List<GameScore> _gameLastScore = new List<GameScore>();
	
	[System.NonSerialized]
	public HSPRanking _leaderBoardInfo = null;
	
	/// <summary>
	/// These initializers copy the Global values that exist when the component is created. They do
	/// not follow later changes in Global.
	/// </summary>
	[System.NonSerialized]
	public int _currCloverCount = Global._cloverCount;
	[System.NonSerialized]
	public int _currGemCount = Global._gemCount;
	[System.NonSerialized]
	public int _currCherry = Global._allCherryCount;
	[System.NonSerialized]
	public int _currLevel = Global._level;
	[System.NonSerialized]
	public int _currExp = Global._userExp;
	
	/// <summary>
	/// When the app resumes while bPopupReview1 is set, OnApplicationPause sets bPopupReview2.
	/// CoLogin shows the market-point message only when both are true, and then clears them.
	/// </summary>
	public bool bPopupReview1 = false;
	public bool bPopupReview2 = false;
	
	GameObject reUIRootLoading = null;
	GameObject objLoading = null;
	/// <summary>
	/// Count of open ShowLoading requests, so nested callers share one overlay.
	/// </summary>
	int objLoadingCount = 0;
	
	[System.NonSerialized]
	public bool firstJoin = false;
	
	/// <summary>
	/// Reference-counted overlay. Only the first call creates the object and applies in_delay, and
	/// later calls only add to the count.
	/// </summary>
	public void ShowLoading(float in_delay = 1.0f)
	{
		if(objLoadingCount == 0)
		{
			objLoading = Instantiate(reUIRootLoading) as GameObject;
			PopupLoading _loading = objLoading.GetComponent<PopupLoading>();
			_loading._rabbitColor.delay = in_delay;
			_loading._blockColor.delay = in_delay;
			_loading._sphereColor.delay = in_delay;
			_loading._boxColor.delay = in_delay;
			_loading._textColor.delay = in_delay;
		}
		objLoadingCount++;
	}
	
	/// <summary>
	/// Removes the overlay when the count reaches zero. For example, two ShowLoading calls need two
	/// HideLoading calls. An extra call is clamped back to 0.
	/// </summary>
	public void HideLoading()
	{
		objLoadingCount--;
		if(objLoadingCount <= 0)
		{
			objLoadingCount = 0;
			
			if(objLoading != null)Destroy(objLoading);
			objLoading = null;
		}
	}
	
	public bool isRequestMappingToAccount = false;
	
	//////////////////////////////////////////
	//Common ~ Start
	
	void MyLogin() {
		// Clears the flag before calling Login, so pollers wait for the fresh OnLogin result
		// instead of an older one.
		_isMyLogin = false;
		HSPCore.GetInstance().Login(true, this);
	}
	
	/// <summary>
	/// Re-login entry point used on app resume. It runs CoLogin, which shows the overlay while it
	/// waits.
	/// </summary>
	public void StartLogin()
	{
		_isMyLogin = false;
		StartCoroutine(CoLogin());
	}
	
	IEnumerator CoLogin()
	{
		ShowLoading(1.0f);

		
		MyLogin();
		while(true == true) 
		{
			if(_isMyLogin) 
			{
				break;
			}
			
			yield return null;
		}
		
		HideLoading();
		
		if(bPopupReview1 && bPopupReview2)
		{
			bPopupReview1 = false;
			bPopupReview2 = false;
			
			TopUIManager.instance.OpenPopupMessage("INFO", Global.instanse.GetString(EString.eMessageBox_MarketPointResult), BoxType.eImageText_OK, "Cherry", false);
		}
		
		yield return null;
	}
	
	/// <summary>
	/// The result arrives in OnIdpIDMap.
	/// </summary>
	public void RequestMappingToAccount() {
		HSPCore.GetInstance().RequestMappingToAccount(this);
	}
	/// <summary>
	/// Sets _isMyLogin only on a successful and playable login. Every failure either shows an error
	/// popup or reboots, so Start and CoLogin stay waiting.
	/// </summary>
	public void OnLogin(HSPResult in_result, bool in_isPlayable) {
		if(in_result.IsSuccess() == true && in_isPlayable == true) {
			if(HSPLine.IsAccountAuthorized() == true) {
				_isMyLogin = true;
				IsAccountAuthorized = true;
			} else {
				_isMyLogin = true;
				_isGuestLogin = true;
				// A login that was authorized before and now comes back as guest reboots the game,
				// so all data loads again under the guest state.
				if(IsAccountAuthorized)
				{
					IsAccountAuthorized = false;
					CommandManager.ReBoot();
				}
			}
		} else {
			// Account problems and an invalid ticket reboot to the start screen. Device, version
			// and server problems show a specific popup. Any other code shows the general network
			// error.
			switch(in_result.GetCode()) {
				case HSPResult.Code.HSP_ERROR_REQUIRED_IDP_ACCOUNT_MAPPING:
					break;
				case HSPResult.Code.HSP_ERROR_REQUIRED_GAME_USER_CREATION:
					ViewLoad._buttonStart = true;
					CommandManager.ReBoot();
					break;
				case HSPResult.Code.HSP_ERROR_BLOCKED_IDP_ACCOUNT:
				case HSPResult.Code.HSP_ERROR_BLOCKED_GAME_USER:
				case HSPResult.Code.HSP_ERROR_UNREGISTERED_GAME_USER:
				case HSPResult.Code.HSP_ERROR_WITHDRAWN_GAME_USER:
					ViewLoad._buttonStart = true;
					CommandManager.ReBoot();
					break;
				case HSPResult.Code.HSP_ERROR_IDP_NOT_LOGINED:
					CommandManager.instanse.OpenPopupNetworkError(EString.eMessageBox_ErrorGAME_INFO);
					break;
				case HSPResult.Code.HSP_ERROR_APP_VERSION_OUTDATED:
					CommandManager.instanse.OpenPopupNetworkError(EString.eMessageBox_ErrorRESOURCE_UPDATE_FAIL);
					break;				
				case HSPResult.Code.HSP_ERROR_BLOCKED_DEVICE:
					CommandManager.instanse.OpenPopupNetworkError(EString.eMessageBox_ErrorBLOCKED_DEVICE);
					break;
				case HSPResult.Code.HSP_ERROR_NOT_USABLE_DEVICE:
					CommandManager.instanse.OpenPopupNetworkError(EString.eMessageBox_Error_NOT_USABLE_DEVICE);
					break;
				case HSPResult.Code.HSP_ERROR_INTERNAL_SERVER_ERROR:
					CommandManager.instanse.OpenPopupNetworkError(EString.eMessageBox_Error_INTERNAL_ERROR);
					break;
				case HSPResult.Code.HSP_ERROR_INVALID_TICKET:
					ViewLoad._buttonStart = true;
					CommandManager.ReBoot();
					break;
				default:
					CommandManager.instanse.OpenPopupNetworkError(EString.eMessageBox_ErrorNetwork);
					break;
			}
	    }		
	}
	
	
	/// <summary>
	/// A successful mapping makes this a non-guest login and reboots so the data reloads.
	/// isRequestMappingToAccount is set whether the mapping succeeds or fails.
	/// </summary>
	public void OnIdpIDMap(HSPResult result){
		if( result.IsSuccess() )
		{			
			_isMyLogin = true;
			_isGuestLogin = false;			
			
			CommandManager.ReBoot();
		}
		
		isRequestMappingToAccount = true;
	}
	
	
	//Common ~ End
	//////////////////////////////////////////
	
	
	public void OnMyProfileLoad(HSPMyProfile in_myProfile, HSPResult in_result) {
		// On failure nothing is set, so Start keeps waiting for _isMyProfileLoaded.
		if(in_result.IsSuccess() == true) {
			_myProfile._memberNo = in_myProfile.GetMemberNo();	
			_myProfile._displayName = in_myProfile.GetNickname();
			// Cleans and shortens the nickname to 10 characters.
			_myProfile._displayName = ClipString(_myProfile._displayName,10);
			_myProfile._photoURL = in_myProfile.GetProfileImageURL(true);
        	_isMyProfileLoaded = true;
			
			long savedMemberNo = SaveManager.GetLong("_usermemberNo",0);
			// A different member on this device wipes all saved data. A stored value of 0 means no
			// member recorded yet, and nothing is wiped; the member is recorded either way.
			if(savedMemberNo != _myProfile._memberNo && savedMemberNo != 0)
			{
				SaveManager.DeleteAll();
			}
			SaveManager.SetLong("_usermemberNo",_myProfile._memberNo);
		} else {
		}
	}
	
	/// <summary>
	/// Strips characters in two Unicode ranges and then shortens the name. An in_len of 0 or less
	/// means no shortening.
	/// </summary>
	public static string ClipString( string in_name , int in_len = 0 )
	{
		// The first range covers UTF-16 code units from U+D83C up to U+DFFF, which includes all
		// low surrogates, so both halves of many emoji pairs are removed.
		Regex surrogateRegex = new Regex("[\uD83C-\uDFFF]");
		Regex symbolRegex = new Regex("[\u25A1-\u26F0]");
		
		string retval = surrogateRegex.Replace(in_name,string.Empty);
		retval = symbolRegex.Replace(retval,string.Empty);
		
		// For example, a 12-character name with in_len 10 keeps its first 10 characters and gets
		// "..." added, 13 characters in all.
		if(in_len > 0 && retval.Length > in_len )
		{
			retval = retval.Remove(in_len);
			retval += "...";
		}
		
		return retval;
	}
	
	/// <summary>
	/// Collects friend pages one after another. Friends with a member number go to
	/// _friendsProfileList, and those with -1 (not game members) go to the invite list.
	/// </summary>
	public void OnFriendsReceive(List<HSPLine.HSPLineProfile> in_lineFriends, int in_totalLineFriendCount, HSPResult in_result) {
		if(in_result.IsSuccess() == true) {
			// For example, 120 friends give 120/50 + 1 = 3 pages. A total that is an exact
			// multiple of 50 counts one extra page, and an empty page then ends the loop.
			int pageCount = in_totalLineFriendCount/QueryCountMax + 1;	
			
			lineFriendsCallCount++;
			foreach(HSPLine.HSPLineProfile line in in_lineFriends) {	
				
				UserProfile _friendProfile = new UserProfile();
				_friendProfile._mid = line.GetMid();
				_friendProfile._displayName = line.GetDisplayName();
				_friendProfile._displayName = ClipString(_friendProfile._displayName,10);
				_friendProfile._photoURL = line.GetPhotoUrl(true);
				
				_friendProfile._memberNo = line.GetMemberNo();
				if(_friendProfile._memberNo != -1)
				{
					_friendsProfileList.Add( _friendProfile );
				}
				else
				{
					_inviteFriendsProfileList.Add( _friendProfile );
				}
				
				_allFriendCount++;
			}
		
			// 친구수가 500이상으로 못간다.
			if(_allFriendCount > 500)
			{
				// Stops collecting once more than 500 friends have arrived, even if more pages
				// remain.
				_isFriendsProfileLoaded = true;
				retryFriendsProfileLoad = 0;
			}
			else if(in_lineFriends.Count != 0 && pageCount > lineFriendsCallCount)
			{
				// The next offset is the number of pages received times the page size, so the
				// second call starts at 50.
				HSPLine.QueryLineFriends(lineFriendsCallCount * QueryCountMax, QueryCountMax, this);
			}
			else {
				_isFriendsProfileLoaded = true;
				retryFriendsProfileLoad = 0;
			}
		} else {
			// A failure throws away the partial lists and starts again from offset 0. The third
			// failure in a row shows an error, and Start is never released.
			retryFriendsProfileLoad++;
			if(retryFriendsProfileLoad < 3)
			{
				_allFriendCount = 0;
				lineFriendsCallCount = 0;
				_friendsProfileList.Clear();
				_inviteFriendsProfileList.Clear();
				HSPLine.QueryLineFriends( 0 , QueryCountMax ,this);
			}
			else
			{	
				CommandManager.instanse.OpenPopupNetworkError(EString.eMessageBox_ErrorFriendList);
			}
		}
	}
	
	/// <summary>
	/// Keeps the ranking handle that the reload and query methods below use, then asks for the
	/// first page of current-period friend scores. On failure nothing happens, and _isRankingLoaded
	/// stays false.
	/// </summary>
	public void OnRankingLoad(HSPRanking in_ranking, HSPResult in_result) {
		if(in_result.IsSuccess() == true) {
			_leaderBoardInfo = in_ranking;
			_leaderBoardInfo.QueryScoresByScope(HSPRanking.HSPRankingScope.HSP_RANK_SCOPE_FRIEND, HSPRanking.HSPRankingPeriod.HSP_RANK_PERIOD_CURRENT, 1, QueryCountMax, this);
		} else {
		}
	}
	
	/// <summary>
	/// Reloads from the ranking object itself, replacing _leaderBoardInfo when OnRankingLoad runs.
	/// </summary>
	public void ReloadRankingData_All()
	{
		_isRankingLoaded = false;
		_gameScoreList.Clear();
		HSPRanking.LoadRanking(HSPCore.GetInstance().GetGameNo(), 1, this);
	}
	/// <summary>
	/// Requests current-period friend scores again on the kept handle. It needs a handle that
	/// OnRankingLoad has already set.
	/// </summary>
	public void ReloadRankingData()
	{
		_isRankingLoaded = false;
		_gameScoreList.Clear();
		_leaderBoardInfo.QueryScoresByScope(HSPRanking.HSPRankingScope.HSP_RANK_SCOPE_FRIEND, HSPRanking.HSPRankingPeriod.HSP_RANK_PERIOD_CURRENT, 1, QueryCountMax, this);
	}
	
	/// <summary>
	/// Previous-period friend scores go to the lastRank callback object, not to OnScoresReceive.
	/// </summary>
	public void LoadLastRankingData()
	{
		_leaderBoardInfo.QueryPreviousScoresByScope(HSPRanking.HSPRankingScope.HSP_RANK_SCOPE_FRIEND, HSPRanking.HSPRankingPeriod.HSP_RANK_PERIOD_CURRENT, 1, QueryCountMax, lastRank);
	}
	
	
	/// <summary>
	/// Sends the all-time query through OnScoresReceive. totalRanking tells that callback to fill
	/// _gameScoreListAll.
	/// </summary>
	public void LoadTotalRankingData()
	{
		totalRanking = true;
		_isTotalRankingLoaded = false;
		_gameScoreListAll.Clear();
		_leaderBoardInfo.QueryScoresByScope(HSPRanking.HSPRankingScope.HSP_RANK_SCOPE_FRIEND, HSPRanking.HSPRankingPeriod.HSP_RANK_PERIOD_ALL, 1, QueryCountMax, this);
	}
	
	bool _isTotalRankingLoaded = false;
	bool totalRanking = false;
	[System.NonSerialized]
	public bool lastRanking = false;	
	
	/// <summary>
	/// All-time scores for the given members, answered to exRefleshRank, in a single request for up
	/// to 490 entries.
	/// </summary>
	public void ExRefleshRankingData( List<long> in_memberNos)
	{
		_leaderBoardInfo.QueryScoresByScopeInMembers(in_memberNos, HSPRanking.HSPRankingPeriod.HSP_RANK_PERIOD_ALL, 1, 490, exRefleshRank);
	}
	
	/// <summary>
	/// Shared handler for current and all-time friend scores. totalRanking picks which list and
	/// which profile field each page fills.
	/// </summary>
	public void OnScoresReceive(HSPScore in_myScore, List<HSPScore> in_scores, HSPResult in_result) {
		
		if(in_result.IsSuccess() == true) {
			
			foreach(HSPScore score in in_scores) {	
				GameScore _gameScore = new GameScore();
				_gameScore._grade = score.GetGrade();
				_gameScore._score = score.GetScore();
				
				_gameScore._comment = string.Empty;
				_gameScore._extraData = string.Empty;
				_gameScore._bestAnimal = BlockType.eNone;
				
				// Every entry starts out as allowing a clover. SetExdataInfo may change this from
				// the score's extra data.
				_gameScore._reveiveClover = true;
				
				string exData = score.GetExtraData();
				if( exData != null && exData.Length > 0 )
				{
					_gameScore.SetExdataInfo( exData );
				}
				
				long memberNo = score.GetMemberNo();
				bool scoreCheck = false;
				// Links an entry to the player's own profile or a loaded friend. Entries for
				// anyone else are dropped, and so are users with no display name.
				if(_myProfile._memberNo == memberNo)
				{
					_gameScore._user = _myProfile;
					if(totalRanking)
					{
						_myProfile._totalScore = _gameScore;
					}
					else
					{
						_myProfile._score = _gameScore;
					}	
					scoreCheck = true;
				} else {
					foreach(UserProfile friend in _friendsProfileList) {
						if(friend._memberNo == memberNo) {
							_gameScore._user = friend;	
							if(totalRanking)
							{
								friend._totalScore = _gameScore;
							}
							else
							{
								friend._score = _gameScore;
							}		
							scoreCheck = true;
							break;		
						}
					}
				}
				if(_gameScore._user != null && _gameScore._user._displayName != null && scoreCheck)
				{
					if(totalRanking)
					{
						_gameScoreListAll.Add( _gameScore );
					}
					else
					{
						_gameScoreList.Add( _gameScore );
					}
				}	
				
			}
			
			// Stops once either list holds more than 200 entries and sets both done flags. Start
			// polls one flag or the other depending on the mode.
			if( (!totalRanking && _gameScoreList.Count > 200) || (totalRanking && _gameScoreListAll.Count > 200) )
			{
				_isTotalRankingLoaded = true;
				_isRankingLoaded = true;
				retryRankingLoad = 0;
			}
			else if(in_scores.Count != 0 && in_scores.Count >= QueryCountMax)
			{
				// A full page means there may be more. The next page starts one past the entries
				// kept, so 50 kept gives a start rank of 51.
				if(totalRanking)
				{
					_leaderBoardInfo.QueryScoresByScope(HSPRanking.HSPRankingScope.HSP_RANK_SCOPE_FRIEND, HSPRanking.HSPRankingPeriod.HSP_RANK_PERIOD_ALL, _gameScoreListAll.Count+1, QueryCountMax, this);
				}
				else
				{	
					_leaderBoardInfo.QueryScoresByScope(HSPRanking.HSPRankingScope.HSP_RANK_SCOPE_FRIEND, HSPRanking.HSPRankingPeriod.HSP_RANK_PERIOD_CURRENT, _gameScoreList.Count+1, QueryCountMax, this);
				}
			}
			else
			{
				_isTotalRankingLoaded = true;
				_isRankingLoaded = true;	
				retryRankingLoad = 0;
			}
		} else {
			
				Global.Log( " HSP OnScoresReceive   "  + in_result.GetDetail() + " " + Global.GetTime()%360  );
			
			// A failure restarts the current-period query through ReloadRankingData. After the
			// fifth failure in a row it shows an error instead.
			retryRankingLoad++;
			if(retryRankingLoad < 5)
			{
				ReloadRankingData();
			}
			else
			{	
				CommandManager.instanse.OpenPopupNetworkError(EString.eMessageBox_ErrorScoreList);
			}
		}
	}
	
	
	[System.NonSerialized]
	public GameScoreComparer orderComparer = new GameScoreComparer();
	
	/// <summary>
	/// Assigns ranks 1, 2, 3 in sort order, replacing the grades the server returned.
	/// </summary>
	public void SortRanking() {
		_gameScoreList.Sort(orderComparer);
		int rank = 1;
		foreach(GameScore score in _gameScoreList) {
			score._grade = rank;
			rank++;
		}
	}
	HSPLastRanking lastRank = new HSPLastRanking();
	ExRefleshRanking exRefleshRank = new ExRefleshRanking();
	
	AnimalInfoComparer animalComparer = new AnimalInfoComparer();
	
	
	/// <summary>
	/// Pausing records the time and suspends a logged-in HSP session outside the editor and the
	/// Intro and Load scenes. Resuming either reboots after a long absence or logs in again.
	/// </summary>
	void OnApplicationPause( bool pause ){
		reboot = false;
		if(pause == false)
		{
			if(Application.platform == RuntimePlatform.IPhonePlayer )
			{
				if(HSPUiLauncher.GetInstance().IsShow())
				{	
					HSPUiLauncher.GetInstance().CloseAllView();
				}
			}
			
			if(PopupError._show == false)
			{
				
				// Reboots when the time away is longer than Global.focusReboot. This needs a
				// recorded pause and a scene other than Intro or Load.
				if(_focusTime != 0 && Global.GetTime()-_focusTime > Global.focusReboot && Application.loadedLevelName != "Intro" && Application.loadedLevelName != "Load")
				{
					ViewLoad._buttonStart = true;
					CommandManager.ReBoot();
					reboot = true;
				}
				
				if(Application.platform != RuntimePlatform.WindowsEditor && Application.platform != RuntimePlatform.OSXEditor && Application.loadedLevelName != "Intro" && Application.loadedLevelName != "Load" && reboot == false )
				{
					HSPCore.HSPState hspCoreState = HSPCore.GetInstance().GetState();
					if(hspCoreState != HSPCore.HSPState.HSP_STATE_INVALID)
					{
						// Marks that a review prompt was pending during the pause, so CoLogin
						// shows the market-point message after the re-login.
						if(_instance.bPopupReview1)
						{
							_instance.bPopupReview2 = true;
						}
						StartLogin();
					}
				}//Login
			}
		}
		else
		{
			// Saved for the elapsed-time check on the next resume.
			_focusTime = Global.GetTime();
			
			if(PopupError._show == false && Application.platform != RuntimePlatform.WindowsEditor && Application.platform != RuntimePlatform.OSXEditor && Application.loadedLevelName != "Intro" && Application.loadedLevelName != "Load" && HSPCore.GetInstance() != null && HSPCore.GetInstance().GetState() == HSPCore.HSPState.HSP_STATE_LOGINED){
				HSPCore.GetInstance().Suspend(null);
			}
		}
	}
	
	/// <summary>
	/// Sets the game clock from the server timestamp. A non-empty url changes the CDN and timeline
	/// base addresses that WWW_LoadData uses later.
	/// </summary>
	private IEnumerator CommandDelegate_GetTime(int in_result, string in_data){
		if( in_result == (int)Result.COMMAND_END )
		{
			Protocol_GetTime time = JsonFx.Json.JsonReader.Deserialize<Protocol_GetTime>(in_data);
        	Global.ResetTime(time.ts);
			
			if( time.url != null && time.url.Length > 0 )
			{
				Global.cdnAddress = time.url + "UpdateFile/";
				Global.timeLineAddress = time.url + "timeline/";
			}
			time_result = true;
		}
		yield return null;
	}	
	
	
	bool time_result = false;
	
	/// <summary>
	/// FileMode.Create replaces any existing file of the same name under persistentDataPath.
	/// </summary>
	public static void SaveData(byte[] byteData, string fileName) {
        FileStream writeFile = new FileStream(Application.persistentDataPath + "/" + fileName, FileMode.Create);
        writeFile.Seek(0, SeekOrigin.Begin);
        writeFile.Write(byteData, 0, byteData.Length);
        writeFile.Close();
    }
	
	/// <summary>
	/// Writes each byte as two uppercase hex digits, so a 16-byte MD5 hash becomes 32 characters.
	/// </summary>
	private static string ByteArrayToString(byte[] arrInput) 
    { 
        int i; 
        StringBuilder sOutput = new StringBuilder(arrInput.Length); 
        for (i=0; i < arrInput.Length; i++) 
        { 
            sOutput.Append(arrInput[i].ToString("X2")); 
        } 
		
        return sOutput.ToString(); 
    } 
	
	/// <summary>
	/// The hash of the URL's ASCII bytes gives one fixed cache file name per URL.
	/// </summary>
	private static string GetHashfromPath( string in_path ) 
    { 
        byte[] bs = Encoding.ASCII.GetBytes(in_path); 
        bs = _hash.ComputeHash(bs); 
		
        return ByteArrayToString(bs); 
    } 
	
	
	/// <summary>
	/// Loads a texture from the local cache, or downloads it and caches it as PNG. The last yielded
	/// value is the texture, or null for an empty URL or a failed load.
	/// </summary>
	public static IEnumerator WWW_LoadImage(string in_url) {
		Texture2D image = null;
		
		if(in_url != null && in_url.Length > 0)
		{
			string fileName = GetHashfromPath(in_url) + ".png";
			string localPath = Global.localPath + fileName; 
			
			WWW www = new WWW(localPath);
			yield return www;
				
			// A local load counts only when it returns no error, a texture and a non-empty body.
			// Anything else falls through to the network.
			if(www.error == null && www.texture != null) {
				if(www.text.Length > 0)
				{
					image = www.texture;
				}
			} else {
				//Local 이미지 없으니.. 넷에서 읽어오기.
				www.Dispose();
				www = new WWW(in_url);
				yield return www;
				
				if(www.error == null && www.texture != null) {
					if(www.text.Length > 0)
					{
						image = www.texture;
						//Image Save;
						SaveData(image.EncodeToPNG(), fileName);
					}
				}				
			}
			
			www.Dispose();
		}
		
		// Callers read this final value as the result.
		yield return image;
	}
	
	/// <summary>
	/// Loads an encrypted XML file from the local cache, the test data server or the CDN, decrypts
	/// it and deserializes it as DataType. The last yielded value is the object, or null on error.
	/// </summary>
	public static IEnumerator WWW_LoadData<DataType>(string filePath, bool in_local, bool in_saveLocal = false) {
		WWW www;
		
		if(in_local)
		{
			www = new WWW(Global.localPath + filePath);
		}
		else if(Global.instanse.koreaTest)
		{
			// 한국만 물어볼것.. 테섭이냐?
			www = new WWW(Global.testDataServer + filePath);
		}
		else{
			www = new WWW(Global.cdnAddress + filePath);
		}		
		yield return www;
		yield return null;
		
		// On error the same request is yielded once more before it is checked again.
		if(www.error != null)
		{
			yield return www;
		}
		
		// A request that still has an error is disposed, and null becomes the final value, which
		// callers treat as failure.
		if(www.error != null)
		{
			www.Dispose();
			yield return null;
		}
		else
		{
			MemoryStream inMemStreamData = new MemoryStream(www.bytes);		
			XmlSerializer xmlData = new XmlSerializer(typeof(DataType));		
			
			if(in_saveLocal)
			{
				// Saves the raw bytes, still encrypted, so a later local load passes through the
				// same decryption.
				SaveData(www.bytes, filePath);
			}	
			
			MemoryStream outMemStreamData = new MemoryStream();
			SharpAESCrypt.SharpAESCrypt.Decrypt("YOUR_XML_KEY", inMemStreamData, outMemStreamData);
			
			outMemStreamData.Position = 0;
			www.Dispose();
			XmlTextReader xmlReader = new XmlTextReader(outMemStreamData);
			xmlReader.WhitespaceHandling = WhitespaceHandling.Significant;
			xmlReader.Normalization = true;
			// A null resolver stops the reader from fetching external resources that the XML
			// refers to.
			xmlReader.XmlResolver = null;
			yield return (DataType)xmlData.Deserialize(xmlReader);
		}
	}
	
	[System.NonSerialized]
	public List<Protocol_AnimalList_> sAnimalData = new List<Protocol_AnimalList_>();
	public XML_Notice[] notice = null;
	
	public long editModeUserMID = 4105000000050425L;
}
