/*
 * Holds the game's shared state in one persistent MonoBehaviour singleton: tuning constants,
 * player and round counters, server-synchronised time, the localized string table, clover (life)
 * refills and per-frame touch input. Awake keeps the first instance, destroys any later duplicate,
 * then resets round data and loads the string table. Several counters are stored offset and
 * XOR-masked behind properties, and the setters and getters of most of them keep and verify a
 * shared checksum. Time helpers extend the last server timestamp by local elapsed ticks. Clover
 * refills are computed locally, sent as a command, and applied in the command's callback.
 */
using UnityEngine;
using System.Collections;
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Xml;

using System.Security.Cryptography;
using JsonFx.Json;

/// <summary>
/// Plain public-field record with no behaviour, pairing a message item and a user profile with its
/// numeric fields.
/// </summary>
public class Protocol_CloverList_
{
	public int					id;
	public long				fsno;
	public int					ts;
	public int					type;
	public MessageItem	_item;
	public UserProfile	_user;
}

/// <summary>
/// Plain public-field record with no behaviour; it carries counters and a list of animal entries.
/// </summary>
public class Protocol_user
{
	public int		ret;

	public int		lev;
	public int		fp;
	public int		exp;
	public int		coin;
	public int		jewel;

	public int		blev;
	public int		mlev;
	public int		scnt;

	public long		dmtype;
	public long		dmcount;
	public int		dmts;

	public int		clover;
	public int		cloverts;

	public int							msgcnt;
	public List<Protocol_AnimalList_>	data;

	public int		f1;
	public int		f2;
	public int		f3;
	public int		f4;
	public int		f5;
}

public class Global : MonoBehaviour
{
	/// <summary>
	/// NonSerialized keeps public fields like this out of Unity's inspector serialization, so their
	/// values come from code, not from the scene.
	/// </summary>
	[NonSerialized]
	public bool				koreaTest = false;

	public static string		localPath;

	private StringArrayData			_stringData;

	[NonSerialized]
	public bool					_bonusStage			= false;

	[NonSerialized]
	public bool					_tutorialBlockUpgrade		= false;
	[NonSerialized]
	public bool					_tutorialAnimalBuy		= false;
	[NonSerialized]
	public bool					_tutorialAnimalBuy_Use		= false;
	[NonSerialized]
	public bool					_tutorialItemShop		= false;

	public GemToCherryNew[]			_GemToCherryDataNew;

	public GemPriceNew[]			_GemPriceNew;

	public AnimalInfo[]				_animalLevelData;
	[NonSerialized]
	public List<AnimalInfo>			_animalLevelDataOrder		= new List<AnimalInfo>();
	/// <summary>
	/// Always five entries; Awake fills every slot with a new object, so none is null after Awake.
	/// </summary>
	[NonSerialized]
	public AnimalSlotData[]			_animalSlotData				= new AnimalSlotData[5];

	public List<BossData>			_bossData;
	public BossData[]				_creditData;

	public BlockAttackInfo[]		_blockAttackData;

	public int						_animalProperty_PosionCount		= 5;

	public static DateTime			_dmDate;

	public static AnimalLevel[]			_animalLevelB;

	public AudioClip		_audioButton;
	public AudioClip		_audioPopup;
	public AudioClip		_audioStageReady;
	public AudioClip		_audioStageGO;
	public AudioClip		_audioBlockPang;
	public AudioClip[]		_audioBlockSelectNormal;
	public AudioClip		_audioBlockBombGet;
	public AudioClip		_audioBlockBomb;
	public AudioClip		_audioBlockRainbowGet;
	public AudioClip		_audioBlockRainbow;
	public AudioClip		_audioFeverStart;
	public AudioClip		_audioFeverPang;
	public AudioClip		_audioTimesUp;
	public AudioClip		_audioTimesUpBGM;
	public AudioClip		_audioBonuseTime;
	public AudioClip		_audioFriendPower;
	public AudioClip		_audioEnemyHit0;
	public AudioClip		_audioAnimalBlock;
	public AudioClip		_audioAnimalCrash;
	public AudioClip		_audioGlassBreak;
	public AudioClip		_audioGetCherry;
	public AudioClip		_audioHitStone;
	public AudioClip[]		_audioBlockSelect;
	public AudioClip[]		_audioPangAnimal;
	public AudioClip[]		_audioCombo;
	public AudioClip		_audioLucky;
	public AudioClip		_audioLuckyYam;
	public AudioClip		_audioBigBombShuu;
	public AudioClip		_audioBigBomb;

	public UIFont			_titleFont_j;
	public UIFont			_shadowFont_j;

	public float			version				= 0.01f;
	/// <summary>
	/// The single live instance, set in Awake; the static helpers here reach instance members such
	/// as GetString and _soundEffect through it.
	/// </summary>
	public static Global	instanse			= null;

	public static float		_pangFirstDelay		= 0.2f;
	public static float		_pangLeftDelay		= 0.05f;

	public static float		_comboScore			= 0.1f;
	public static int		_rainbowMakeScore	= 80;
	public static int		_rainbowMakeAddScore	= 50;
	public static int		_pangScore			= 10;

	public static float		_pangScoreScale1	= 1.5f;
	public static float		_pangScoreScale2	= 2f;
	public static int		_randomItemCost		= 5;
	public static int		_bonusItemCost		= 7;

	public static float		_bossBonusScore		= 0.1f;
	public static float		_blockAttackScore	= 1f;
	public static int		_summerEventRabbit	= 0;
	public static int		_summerEventBear	= 0;

	public static float		_userEx1	= 55f;
	public static float		_userEx2	= 7;
	public static float		_userEx3	= 30;
	public static float		_userEx2Low	= 2;
	public static float		_userEx3Low	= 30;

	public static float		_bunusScore1	= 0.05f;
	public static float		_bunusScore2	= 0.01f;

	public static float		_animalAttackScore	= 1f;
	public static float		_animalPowerUp		= 0.05f;

	public static int[]			_slotPriceOld	= new int[]{ 30, 45, 80, 120 };
	/// <summary>
	/// GetSlotPrice reads only this array; the _old copy is not read here.
	/// </summary>
	public static int[]			_slotPrice		= new int[]{ 30, 45, 80, 120 };

	public static bool			_summonsPriceEvent	= false;
	public static int			_summonsPrice		= 6000;

	public static int			_maxLevel		= 40;

	public static string	testGameServer	= "";
	public static string	testDataServer  = "";
	public static string	gameServerAddress	= "";
	public static string	cdnAddress  = "http://cdn.example/downbase/dist/UpdateFile/";
	public static string	timeLineAddress  = "http://down.example/dist/timeline/";
	
	public static bool			_gamePause			= false;
	public static float			_deltaTime			= 0;
	public static float			_deltaTimeNoScale	= 0;


	public static DateTime		server_date			= System.DateTime.Now;
	public static Vector3		_mousePos			= Vector3.zero;
	public static Vector3		_mouseDeltaPos 		= Vector3.zero;
	public static bool			_touching			= false;
	public static string		globalPath			= "";

	public static bool			_fromGameStage		= false;
	public static FirstViewType	_firstViewType		= FirstViewType.eRanking;

	public static string		_stageLoadingName	= "";

	public static readonly float	_blockSize		= 75f;
	public static readonly Vector2	_blockAnimalSize= new Vector2( 108.64f, 94.08f );
	public static readonly float	_blockOffsetX	= 82f;
	public static readonly float	_blockOffsetY	= 94.5f;
	public static readonly float	_blockStartY	= 79f;
	public static readonly int		_blockWidthCount	= 7;
	public static readonly int		_blockHeightCount	= 6;
	public static readonly int		_maxSlotCount	= 3;
	public static bool				_vibrate		= false;

	public static readonly int		_itemShopOpenlevel	= 3;

	public static readonly int		_renderQueueEffect	= 3001;
	public static readonly int		_renderQueuePopup	= 3900;

	/// <summary>
	/// XOR-masked sum of the seven stored fields listed in SetCheckSum; any write to one of those
	/// fields that bypasses its property leaves this stale and trips the next Check_CheckSum.
	/// </summary>
	private static 				int	checkSum			= 0;

	/// <summary>
	/// Stored as 221 + (score ^ key); the getter subtracts first because '-' binds tighter than
	/// '^'. Setting 0 stores 221 + 9990931 = 9991152, and reading gives (9991152 - 221) ^ 9990931 =
	/// 0.
	/// </summary>
	public static int			mScore				 = 221;
	public static int		_score
	{
		get{ Check_CheckSum(); return mScore - 221 ^ 9990931; }
		set{ mScore = 221 + ( value ^ 9990931 ); SetCheckSum(); }
	}

	public static int			mCherryCount		= 345;
	public static int		_cherryCount
	{
		get{ Check_CheckSum(); return mCherryCount - 345 ^ 5391395; }
		set{ mCherryCount = 345 + ( value ^ 5391395 ); SetCheckSum(); }
	}

	public static int			mExp				= 118;
	public static int		_exp
	{
		// Same masking as _score, but mExp is not in the checksum, so this pair neither sets nor
		// checks it.
		get{ return mExp - 118 ^ 5731363; }
		set{ mExp = 118 + ( value ^ 5731363 ); }
	}

	public static int			mGameTime			= 2232607;
	public static int			mBonusGameTime		= 5576764;
	public static int		_gameTime
	{
		// Read-only: the round length is kept only in its masked form and unmasked by XOR with a
		// constant on each read.
		get{ return mGameTime ^ 2232611; }
	}
	public static int		_bonusGameTime
	{
		get{ return mBonusGameTime ^ 5576738; }
	}

	private static int			mLeftGameTime		= 3;
	public static float		_leftGameTime
	{
		// Kept as an int of seconds times 10000, so anything below four decimal places is
		// truncated: setting 12.34567 stores 123456 (masked) and reads back 12.3456.
		get{ Check_CheckSum(); return ( mLeftGameTime - 3 ^ 556868401 ) / 10000f; }
		set{ mLeftGameTime = 3 + ( (int)( value * 10000f ) ^ 556868401 ); SetCheckSum(); }
	}

	public static int			mComboCount			= 446;
	public static int		_comboCount
	{
		get{ Check_CheckSum(); return mComboCount - 446 ^ 2175769; }
		set{ mComboCount = 446 + ( value ^ 2175769 ); SetCheckSum(); }
	}

	private static int			mLevel				= 644;
	public static int		_level
	{
		get{ Check_CheckSum(); return mLevel - 644 ^ 2236709; }
		set{ mLevel = 644 + ( value ^ 2236709 ); SetCheckSum(); }
	}

	private static int			mUserUpgrade		= 1;
	public static int		_userUpgrade
	{
		// Unlike its neighbours there is no offset, only the XOR.
		get{ Check_CheckSum(); return mUserUpgrade ^ 2175785; }
		set{ mUserUpgrade = value ^ 2175785; SetCheckSum(); }
	}

	private static int			mUserExp			= 888;
	public static int		_userExp
	{
		get{ Check_CheckSum(); return mUserExp - 888 ^ 4298306; }
		set{ mUserExp = 888 + ( value ^ 4298306 ); SetCheckSum(); }
	}

	public static int	_bestScore			= 0;
	public static int	_bestBestScore		= 0;
	public static int	_allCherryCount		= 0;
	public static int	_cloverCount		= 5;
	public static int	_cloverTimer		= 0;
	public static int	_gemCount			= 5;
	public static int	_FPoint				= 0;
	public static int	_slotCount			= 0;
	public static int	_messagCount		= 0;
	public static int	_bossKillLevel		= 0;
	public static int	_dailyMissionType	= -1;
	public static int	_dailyMissionTime	= 0;
	public static long	_dailyMissionTarget	= 0;
	public static long	_dailyMissionCount		= 0;
	public static long	_dailyMissionCountOld	= 0;
	public static int	_resultEventType	= 0;

	public static int[] _freeItem = new int[ 10 ];
	public static bool[] _freeItemUseTemp = new bool[ 10 ];
	public static bool[] _ItemUseTemp = new bool[ 10 ];

	public static bool	_rankingUp			= false;

	public static float	_bombDelta			= 0.1f;
	public static int	_getCherryCount		= 2;
	public static int	_getBlueberryCount	= 10;

	public static float	_blockMoveMin		= 0.2f;
	public static float	_blockMoveMax		= 0.4f;
	public static float	_blockMoveMu		= 0.15f;

	public static List<AnimalLevel>			_animalLevelA = new List<AnimalLevel>();
	
	public static float		_comboTimer		= 0;

	public static int		_feverCount		= 0;
	public static float		_feverTimer		= 0;

	public static int		_rainbowCount	= 0;
	public static int		_rainbowPoint	= 0;

	public static bool		_fever			= false;

	/// <summary>
	/// Seconds needed to regain one clover; RefleshClover and the refill timer both step in units
	/// of this.
	/// </summary>
	public static int		cloverReloadDelta	= 720;

	public static int		_debugBlockAttackCount = 0;
	public static int		_debugBlockPangScore = 0;
	public static int		_debugBlockAttackScore = 0;
	public static int		_debugMonsterScore = 0;
	public static int		_debugAnimalScore = 0;

	public static int		_bossKillCount	= 0;

	public static bool		scene_levelUp	= false;
	public static bool		scene_rankingUp	= false;
	public static bool		bReviewEvent	= false;

	public static int		_rankResetHour = 5;
	
	public static bool		_specialDoubleRainbow = false;
	public static bool		_itemFriendPower = false;
	public static bool		_itemAddRainbow = false;
	public static bool		_itemfeverTime = false;
	public static bool		_itemGameTime = false;
	public static bool		_itemRemoveColor = false;
	public static bool		_itemSuperBomb = false;
	public static int		_itemCoin = 0;
	public static int		_itemFPoint = 0;
	public static bool		_itemSpecialItem = false;

	public static Protocol_Start		_gameStartEvent = new Protocol_Start();

	public static float		_gameEventCherry	= 1;
	public static float		_gameEventEx		= 1;
	public static bool		_gameEventBlueberry = false;

	public static int		mission_BestScoreScaleMin	= 5;
	public static int		mission_BestScoreScaleMax	= 10;

	public static int		mission_BossAllMin			= 5;
	public static int		mission_BossAllMax			= 10;
	public static int		mission_BossTargetMin		= 3;
	public static int		mission_BossTargetMax		= 5;
	public int		mission_BossTargetGap = 2;

	public static float		_gameEndItemShowPercentage	= 0.7f;
	public static int		makeBigCherry			= 7;
	public static int		makeBigCherryBS			= 7;

	public static int		stoneDamage		= 200;
	public static int		stoneScore		= 2000;
	public static int		iceScore		= 2000;

	public static int		randomItemPro = 20;
	public static int		bonusItemPro = 4;

	public static int		focusReboot		= 3600;

	public static int		maxBlockLevel	= 20;

	public static bool		fpEnable		= false;
	public static bool		allMessageOldEnable		= false;
	public static bool		craditGame		= false;

	public static int		_change_pass	= 0;
	
	public static int		powerUpCost_Rainbow_old	= 1200;
	public static int		powerUpCost_Time_old	= 1200;
	public static int		powerUpCost_SkipBlock_old	= 1500;
	public static int		powerUpCost_SuperBomb_old	= 2000;
	public static int		powerUpCost_FP_old			= 20;

	public static int		powerUpCost_Rainbow	= 1200;
	public static int		powerUpCost_Time	= 1200;
	public static int		powerUpCost_SkipBlock	= 1500;
	public static int		powerUpCost_SuperBomb	= 2000;
	public static int		powerUpCost_FP			= 20;

	public static bool		powerUpCost_Rainbow_event	= false;
	public static bool		powerUpCost_Time_event		= false;
	public static bool		powerUpCost_SkipBlock_event	= false;
	public static bool		powerUpCost_SuperBomb_event	= false;
	public static bool		powerUpCost_FP_event		= false;

	public static int		_luckBlockMakeMin	= 3;
	public static int		_luckBlockMakeMax	= 7;
	public static int		_luckBlockScore		= 15000;

	public static int		_luckLevelBlockMakeMin	= 3;
	public static int		_luckLevelBlockMakeMax	= 7;

	public static bool		_rankComment		= true;

	public static SystemLanguage	systemLanguage	= SystemLanguage.Japanese;

	public static int				stageCount		= 0;

	public static int				serverTime = 0;
	/// <summary>
	/// Local clock ticks (100 ns units) at the moment ResetTime last stored serverTime.
	/// </summary>
	private static long				serverTime_updataTime = 0;

	/// <summary>
	/// Unix epoch; GetRankResetTime treats serverTime as seconds from here.
	/// </summary>
	public static System.DateTime	dtDateTime = new DateTime( 1970, 1, 1, 0, 0, 0, 0 );
	
	/// <summary>
	/// Levels up to 10 use the Low divisors. The division is float because the divisor is float:
	/// level 2 gives (2 + 55) * (2 / 2) * 30 = 1710, level 11 gives (11 + 55) * (11 / 7) * 30 =
	/// 3111 after truncation.
	/// </summary>
	public int GetExData()
	{
		if( _level <= 10 )
		{
			return (int)( ( _level + _userEx1 ) * ( _level / _userEx2Low ) * _userEx3Low );
		}

		return (int)( ( _level + _userEx1 ) * ( _level / _userEx2 ) * _userEx3 );
	}

	/// <summary>
	/// _userUpgrade is 1-based: upgrade 1 reads _blockAttackData[0], and 0 or below returns 0
	/// without touching the array.
	/// </summary>
	public int GetBlockCost()
	{
		if( _userUpgrade <= 0 )
		{
			return 0;
		}

		return _blockAttackData[ _userUpgrade - 1 ]._cost;
	}

	public float GetBlockPower()
	{
		if( _userUpgrade <= 0 )
		{
			return 0;
		}

		return _blockAttackData[ _userUpgrade - 1 ]._power;
	}

	/// <summary>
	/// Each level past the first adds a shrinking share of the base power. Base 100 at upgrade 3
	/// gives 100 + 100*0.05/1 + 100*0.05/2 = 107.5; upgrade 0 or 1 returns the base unchanged.
	/// </summary>
	public static float GetAnimalPower( AnimalInfo in_info )
	{
		float	result = in_info._power;

		for( int i = 1; i < in_info._upgrade; ++i )
		{
			result += in_info._power * _animalPowerUp / (float)i;
		}
		
		return result;
	}

	/// <summary>
	/// The three bear types return fixed text before properties are checked. Other animals use the
	/// property text with "[0]" replaced by the property power, multiplied by 10 for CHERRY, or the
	/// normal text if no listed property matches.
	/// </summary>
	public static string GetAnimalInfo( AnimalInfo in_info )
	{
		if( in_info._type == BlockType.blockBear1 )
		{
			return instanse.GetString( EString.eAnimalInfo_Bear1 );
		}
		else if( in_info._type == BlockType.blockBear2 )
		{
			return instanse.GetString( EString.eAnimalInfo_Bear2 );
		}
		else if( in_info._type == BlockType.blockBear3 )
		{
			return instanse.GetString( EString.eAnimalInfo_Bear3 );
		}

		string	s = instanse.GetString( EString.eAnimalInfo_Normal );

		if( in_info._property == AnimalProperty.BOMB )
		{
			s = instanse.GetString( EString.eAnimalInfo_BOMB );
			s = s.Replace( "[0]", in_info._propertyPower.ToString() );
		}
		else if( in_info._property == AnimalProperty.POISON )
		{
			s = instanse.GetString( EString.eAnimalInfo_POISON );
			s = s.Replace( "[0]", in_info._propertyPower.ToString() );
		}
		else if( in_info._property == AnimalProperty.CHERRY )
		{
			s = instanse.GetString( EString.eAnimalInfo_CHERRY );
			s = s.Replace( "[0]", ( in_info._propertyPower * 10 ).ToString() );
		}

		return s;
	}

	/// <summary>
	/// Counts 1 to 4 map to indices 0 to 3; any other count, including 0, negative or above 4,
	/// falls through to the last price, so 2 gives 45 and 7 gives 120.
	/// </summary>
	public static int GetSlotPrice()
	{
		if( _slotCount == 1 )
		{
			return _slotPrice[ 0 ];
		}
		else if( _slotCount == 2 )
		{
			return _slotPrice[ 1 ];
		}
		else if( _slotCount == 3 )
		{
			return _slotPrice[ 2 ];
		}
		else if( _slotCount == 4 )
		{
			return _slotPrice[ 3 ];
		}

		return _slotPrice[ 3 ];
	}
	
	/// <summary>
	/// Called by each checked setter after it writes its stored field. The sum may overflow, but it
	/// wraps the same way here and in Check_CheckSum, so the two still agree.
	/// </summary>
	public static void SetCheckSum()
	{
		int	i = mScore + mCherryCount + mLeftGameTime + mComboCount + mUserUpgrade + mLevel + mUserExp;

		checkSum = i ^ 8942371;
	}

	public static void Check_CheckSum()
	{
		int	i = mScore + mCherryCount + mLeftGameTime + mComboCount + mUserUpgrade + mLevel + mUserExp;

		// _startTime stays -1 until the first Update, so mismatches found while Awake resets data
		// never raise the error popup.
		if( checkSum != ( i ^ 8942371 ) && _startTime >= 0 )
		{
			CommandManager.instanse.OpenPopupNetworkError( EString.eMessageBox_Error_INTERNAL_ERROR );
		}
	}

	void Awake()
	{
		// A second copy, for example when the scene holding this object loads again, is destroyed
		// at once so statics keep pointing at the first instance.
		if( instanse != null )
		{
			DestroyImmediate( gameObject );
			return;
		}

		localPath = "file:///" + Application.persistentDataPath + "/";
		systemLanguage = Application.systemLanguage;

		for( int i = 0; i < _animalSlotData.Length; ++i )
		{
			_animalSlotData[ i ] = new AnimalSlotData();
		}

		// Set before ResetStaticData and LoadData, because code reached from them may rely on the
		// instance being in place.
		instanse = this;
		DontDestroyOnLoad( gameObject );
		ResetStaticData();
		LoadData();
		stageCount = 0;
	}

	public void LoadData()
	{
		// These go through the masking setters, which also refresh the checksum; LoadData resets
		// the player to level 2 with empty counters.
		_level			= 2;
		_userExp		= 0;
		_bestScore		= 0;
		_bestBestScore	= 0;
		_allCherryCount	= 0;
		_cloverCount	= 0;
		_gemCount		= 0;
		_userUpgrade	= 1;
		_rankingUp		= false;
		_animalLevelA.Clear();
		_animalLevelB	= new AnimalLevel[ 5 ];

		TextAsset txt = null;
		// Only Japanese picks the Japanese table; every other system language gets the other file.
		if( systemLanguage == SystemLanguage.Japanese )
		{
			txt = Resources.Load ("stringJ") as TextAsset;
		}
		else
		{
			txt = Resources.Load ("stringE") as TextAsset;
		}

		XmlSerializer serializer = new XmlSerializer(typeof(StringArrayData));
		MemoryStream st = new MemoryStream( txt.bytes );
		XmlTextReader reader = new XmlTextReader( st );
		// No resolver, so the XML reader fetches no external entities or DTDs while deserializing.
		reader.XmlResolver = null;
		_stringData = serializer.Deserialize( reader ) as StringArrayData;
		reader.Close();
		st.Close();
	}

	public string GetString( EString in_index )
	{
		// The enum's numeric value is the entry index, so the order of EString must match the
		// order of entries in the XML.
		return _stringData.text[ (int) in_index ].t;
	}
	
	public static void AudioPlay( AudioClip in_audio )
	{
		if( instanse._soundEffect )
		{
			AudioSource.PlayClipAtPoint( in_audio, Vector3.zero );
		}
	}
	
	public static void AudioPlayButton()
	{
		if( instanse._soundEffect )
		{
			// Button clicks go through the AudioSource on this object, not PlayClipAtPoint;
			// priority 0 is the highest, so other sounds are less likely to cut it off.
			instanse.audio.priority = 0;
			instanse.audio.Play();	
		}
	}
	
	public static void LoadingScene( string in_name )
	{
		// The target scene name is stored statically for later reading; the loading prefab is what
		// gets instantiated here.
		_stageLoadingName = in_name;
		
		GameObject		loadingPrefab = null;
		
		// Integer Range excludes the upper bound, so dice is 0, 1 or 2 and each of the three
		// loading prefabs is equally likely.
		int		dice = UnityEngine.Random.Range( 0, 3 );
		
		if( dice == 0 )
		{
			loadingPrefab = Resources.Load( "Prefab/SceneLoading1" ) as GameObject;
		}
		else if( dice == 1 )
		{
			loadingPrefab = Resources.Load( "Prefab/SceneLoading2" ) as GameObject;
		}
		else
		{
			loadingPrefab = Resources.Load( "Prefab/SceneLoading3" ) as GameObject;
		}
		
		Instantiate( loadingPrefab );
	}

	void Start ()
	{
		Application.targetFrameRate = -1;
		// Sound options default to on (1) when no saved preference exists.
		_soundEffect = SaveManager.GetInt("optionEff",1)==1;
		_soundBgm = SaveManager.GetInt("optionBgm",1)==1;
	}

	public static int GetTime()
	{
		// Last server time in seconds plus whole seconds elapsed locally since ResetTime; ticks
		// are 100 ns, hence the division by ten million.
		return (int)( ( System.DateTime.Now.Ticks - serverTime_updataTime ) / 10000000 ) + serverTime;
	}
	
	public static int GetTime9()
	{
		// Same as GetTime shifted by 32400 seconds, the nine hours GetRankResetTime also adds.
		return (int)( ( System.DateTime.Now.Ticks - serverTime_updataTime ) / 10000000 ) + serverTime + 32400;
	}


	public static System.DateTime GetRankResetTime()
	{
		// Uses the stored serverTime, not GetTime, so local time passed since the last sync is not
		// counted.
		DateTime	dt = new DateTime( dtDateTime.Ticks + serverTime * 10000000L );
		dt = dt.AddHours( 9 );
		long	t9 = dt.Ticks / 10000000;
		// Rounds down to a multiple of one week counted from DateTime's zero point, which falls on
		// a Monday, then adds the reset hour. The result is Monday at _rankResetHour o'clock in
		// the nine-hour-shifted frame.
		long	resetSeconds = t9 - ( t9 % (7*24*3600) ) + (3600 * _rankResetHour);
		
		// Strictly greater, so at exactly the reset second the current week's reset is returned;
		// once past it, the next week's.
		if( t9 > resetSeconds )
		{
			resetSeconds += 7*24*3600;
		}
		
		// The returned DateTime is in the shifted frame, not UTC.
		return new DateTime( resetSeconds * 10000000 );
	}


	public static int LeftTime( int in_time )
	{
		// Negative once in_time has passed; RefleshClover uses the size of that overshoot.
		return in_time - GetTime();
	}

	public static void ResetTime( int in_time )
	{
		serverTime = in_time;

		serverTime_updataTime = System.DateTime.Now.Ticks;
	}
	
	/// <summary>
	/// Only the boolean item flags are cleared; _itemCoin, _itemFPoint and _itemSpecialItem keep
	/// their values.
	/// </summary>
	public static void PowerUpItemReset()
	{
		_itemFriendPower = false;
		_itemRemoveColor = false;
		_itemSuperBomb = false;
		_itemfeverTime = false;
		_itemGameTime = false;
		_itemAddRainbow = false;
		_specialDoubleRainbow = false;
	}

	public void ResetStaticData()
	{
		Time.timeScale		= 1;
		_comboCount			= 0;
		_feverCount			= 0;
		_score				= 0;
		_rainbowCount		= 0;
		// The bonus and item flags must be set before this call, since they decide the starting
		// time: bonus length replaces normal length, and the time item adds 5 seconds.
		_leftGameTime		= _gameTime;

		if( _bonusStage )
		{
			_leftGameTime	= _bonusGameTime;
		}

		if( _itemGameTime )
		{
			_leftGameTime	+= 5;
		}

		_gamePause			= false;
		_rainbowPoint		= 0;
		_feverTimer			= 0;
		_cherryCount		= 0;
		_fever				= false;
		_firstViewType		= FirstViewType.eRanking;

		_bossKillCount		= 0;

		_debugBlockAttackCount	= 0;
		_debugBlockPangScore	= 0;
		_debugBlockAttackScore	= 0;
		_debugMonsterScore		= 0;
		_debugAnimalScore		= 0;

		_resultEventType	= 0;
	}

	public void RefleshClover()
	{
		// Blocks a second refill request while one is in flight; the callback clears the flag
		// whatever the result.
		if( refleshClovering )
		{
			return;
		}
		
		if( _cloverCount < 5 && _cloverTimer != 0 )
		{
			int	leftT = LeftTime( _cloverTimer );
			
			if( leftT <= 0 )
			{
				// One clover for reaching the timer plus one per full interval past it. With 2
				// clovers and 1500 s overdue: 1 + floor(1500 / 720) = 3, giving 5 and timer 0.
				// With 3 clovers and the same overdue, 6 exceeds 5, so only 2 are sent.
				int	refleshClover = 1 + Mathf.FloorToInt( ( -leftT ) / (float)cloverReloadDelta );
				int	totalClover = _cloverCount;
				totalClover += refleshClover;
				
				if( totalClover > 5 )
				{
					refleshClover -= totalClover - 5;
				}
				
				sendClover = _cloverCount + refleshClover;
				sendCloverTimer = _cloverTimer;
				
				sendClover = Mathf.Min( sendClover, 5 );
				
				if( sendClover < 5 )
				{
					// Below the cap, the next timer advances from the old due time by whole
					// intervals, so leftover overdue seconds carry toward the next clover.
					sendCloverTimer += refleshClover * cloverReloadDelta;
				}
				else
				{
					sendCloverTimer = 0;
				}

				string	request = string.Empty;
				request += "," + refleshClover;
				request += "," + sendCloverTimer;
				refleshClovering = true;
				CommandManager.instanse.AddCommend( "refill.php", request, CommandDelegate_Refill, true );
			}
		}
		else if( _cloverCount < 5 && _cloverTimer == 0 )
		{
			sendClover = _cloverCount + 1;
			
			if( sendClover < 5 )
			{
				sendCloverTimer = Global.GetTime() + cloverReloadDelta;
			}
			else
			{
				sendCloverTimer = 0;
			}
			
			string	request = string.Empty;

			request += "," + 1;
			request += "," + sendCloverTimer;
			refleshClovering = true;
			CommandManager.instanse.AddCommend( "refill.php", request, CommandDelegate_Refill, true );
		}
	}

	IEnumerator CommandDelegate_Refill( int in_result, string	in_data )
	{
		if( in_result == (int)Result.COMMAND_END )
		{
			Protocol_Refill	data = JsonReader.Deserialize<Protocol_Refill>( in_data );

			// During a level-up in the Game scene the locally computed values are applied;
			// otherwise the server's clover count wins, and a count of 5 or more clears the timer.
			if( scene_levelUp && Application.loadedLevelName == "Game" )
			{
				_cloverTimer	= sendCloverTimer;
				_cloverCount	= sendClover;
			}
			else
			{
				if( data.clover >= 5 )
				{
					sendCloverTimer = 0;
				}
				
				_cloverTimer	= sendCloverTimer;
				sendClover = data.clover;
				_cloverCount	= data.clover;
			}
		}

		// Cleared even when the command did not end normally, so a later call can retry.
		refleshClovering = false;

		yield return null;
	}
	
	/// <summary>
	/// -1 until the first Update; also gates the checksum popup in Check_CheckSum.
	/// </summary>
	private static float	_startTime = -1;

	void Update()
	{
		float		t = Time.realtimeSinceStartup;
		
		// Capped at 0.1 s so a long stall, or the first frame measured from -1, cannot produce a
		// huge step.
		_deltaTimeNoScale = Mathf.Min( t - _startTime, 0.1f );
		_startTime = t;
		_deltaTime = Time.deltaTime;
		
		if( Input.GetKeyDown( KeyCode.Escape ) )
		{
			// The exit popup is not offered during the Game scene or while one is already shown.
			if( !PopupExit._show && Application.loadedLevelName != "Game" )
			{
				Instantiate( Resources.Load( "Prefab/UIRootExit" ) as GameObject );
			}
		}

		// Cleared every frame, so it is true only in frames where the tracked input is held,
		// moving or just released.
		_touching = false;
		
		if( Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor )
		{
			if( Input.GetButtonDown( "Fire1" ) )
			{
				_mousePos = Input.mousePosition;
			}
			if( Input.GetButton( "Fire1" ) )
			{
				_touching = true;
				_mouseDeltaPos = Input.mousePosition - _mousePos;
				_mousePos = Input.mousePosition;
			}
		}
		else
		{
			// Only one finger is followed: the first one that begins while none is tracked. Other
			// touches are ignored until it ends or is cancelled.
			for( int i =0; i < Input.touchCount; ++i )
			{
				Touch	touch = Input.GetTouch( i );
				switch( touch.phase )
				{
				case TouchPhase.Began:
					if( fingerId < 0 )
					{
						fingerId = touch.fingerId;
						_mousePos = touch.position;
					}
					break;
					
				case TouchPhase.Moved:
					if( fingerId == touch.fingerId )
					{
						_touching = true;
						_mouseDeltaPos = new Vector3( touch.position.x, touch.position.y, 0 ) - _mousePos;
						_mousePos = touch.position;
					}
					break;
					
				case TouchPhase.Stationary:
					if( fingerId == touch.fingerId )
					{
						_touching = true;
					}
					break;
					
				case TouchPhase.Ended:
				case TouchPhase.Canceled:
					// The release frame still reports touching with a final delta, then frees
					// fingerId so the next new touch can be captured.
					if( fingerId == touch.fingerId )
					{
						_touching = true;
						_mouseDeltaPos = new Vector3( touch.position.x, touch.position.y, 0 ) - _mousePos;
						_mousePos = touch.position;
						fingerId = -1;
					}
					break;
				}
			}
		}
	}

	public void CloverFull()
	{
		// A count already above 5 is kept; only the refill timer is cleared.
		if( _cloverCount < 5 )
		{
			_cloverCount = 5;
		}
		
		_cloverTimer = 0;
	}

	public void CloverAdd( int in_count )
	{
		// Neither adding nor setting clamps: the count may pass 5 or go below 0, and only at 5 or
		// more is the timer stopped.
		_cloverCount += in_count;
		
		if( _cloverCount >= 5 )
		{
			_cloverTimer = 0;
		}
	}

	public void CloverSet( int in_count )
	{
		_cloverCount = in_count;
		       
		if( _cloverCount >= 5 )
		{
			_cloverTimer = 0;
		}
	}

	public string GetCloverTimeText()
	{
		int	leftSeconds = LeftTime( Global._cloverTimer );
	
		if( leftSeconds < 0 )
		{
			leftSeconds = 0;
		}
		
		string	s = string.Empty;
		
		// Minutes have no padding and seconds two digits: 754 s shows "12:34", 45 s "0:45", and an
		// overdue timer "0:00".
		if( leftSeconds / 60 > 0 )
		{
			s = string.Format( "{0:D1}", leftSeconds / 60 ) + ":";
		}
		else
		{
			s = "0:";
		}
		
		s += string.Format( "{0:D2}", leftSeconds % 60 );
		
		return s;
	}
	
	private int	sendClover		= 0;
	[NonSerialized]
	public bool	refleshClovering		= false;
	private int	sendCloverTimer	= 0;
	
	/// <summary>
	/// -1 means no finger is being tracked.
	/// </summary>
	private int fingerId = -1;
	public bool _soundEffect = true;
	public bool _soundBgm = true;

	public static void Log( string text )
	{
	}
}
