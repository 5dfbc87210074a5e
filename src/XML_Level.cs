using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// The balance table file data0l: attributes for the values DataManager copies into Global,
/// attribute names being the field names without the leading underscore; B rows of the attack
/// block table, G gem packs, C gem-to-cherry rates.
/// </summary>
[XmlRoot("Level")]
public class XML_Level
{
	// version of this file (data0v vL newer downloads it again)
	[XmlAttribute("ve")]
	public float _ve;

	// scores
	[XmlAttribute("comboScore")]
	public float _comboScore;
	[XmlAttribute("rainbowMakeScore")]
	public int _rainbowMakeScore;
	[XmlAttribute("rainbowMakeAddScore")]
	public int _rainbowMakeAddScore;
	[XmlAttribute("pangScore")]
	public int _pangScore;

	// random item and magic seconds costs (gems)
	[XmlAttribute("randomItemCost")]
	public int _randomItemCost;
	[XmlAttribute("bonusItemCost")]
	public int _bonusItemCost;

	// boss bonus and block attack score rates
	[XmlAttribute("bossBonusScore")]
	public float _bossBonusScore;
	[XmlAttribute("blockAttackScore")]
	public float _blockAttackScore;

	// exp curve: (level + ex1) * (level / ex2) * ex3, the Low pair up to level 10
	[XmlAttribute("userEx1")]
	public float _userEx1;
	[XmlAttribute("userEx2")]
	public float _userEx2;
	[XmlAttribute("userEx3")]
	public float _userEx3;
	[XmlAttribute("userEx2Low")]
	public float _userEx2Low;
	[XmlAttribute("userEx3Low")]
	public float _userEx3Low;

	// bonus score rates
	[XmlAttribute("bunusScore1")]
	public float _bunusScore1;
	[XmlAttribute("bunusScore2")]
	public float _bunusScore2;

	// power-up item costs (cherries; FP in friend points); lower than before marks a sale
	[XmlAttribute("powerUpCost_Rainbow")]
	public int _powerUpCost_Rainbow;
	[XmlAttribute("powerUpCost_Time")]
	public int _powerUpCost_Time;
	[XmlAttribute("powerUpCost_SkipBlock")]
	public int _powerUpCost_SkipBlock;
	[XmlAttribute("powerUpCost_Bomb")]
	public int _powerUpCost_Bomb;
	[XmlAttribute("powerUpCost_FP")]
	public int _powerUpCost_FP;

	// magic seconds offer from this share of the best score
	[XmlAttribute("gameEndItemShowPercentage")]
	public float _gameEndItemShowPercentage;

	// daily mission target ranges
	[XmlAttribute("mission_BestScoreScaleMin")]
	public int mission_BestScoreScaleMin;
	[XmlAttribute("mission_BestScoreScaleMax")]
	public int mission_BestScoreScaleMax;
	[XmlAttribute("mission_BossAllMin")]
	public int mission_BossAllMin;
	[XmlAttribute("mission_BossAllMax")]
	public int mission_BossAllMax;
	[XmlAttribute("mission_BossTargetMin")]
	public int mission_BossTargetMin;
	[XmlAttribute("mission_BossTargetMax")]
	public int mission_BossTargetMax;

	// big cherry thresholds (normal and bonus stage)
	[XmlAttribute("makeBigCherry")]
	public int makeBigCherry;
	[XmlAttribute("makeBigCherryBS")]
	public int makeBigCherryBS;

	// board
	[XmlAttribute("animalAttackScore")]
	public float _animalAttackScore;
	[XmlAttribute("bombDelta")]
	public float _bombDelta;
	[XmlAttribute("cherryCount")]
	public int _cherryCount;
	[XmlAttribute("blueberryCount")]
	public int _blueberryCount;
	[XmlAttribute("blockMoveMin")]
	public float _blockMoveMin;
	[XmlAttribute("blockMoveMax")]
	public float _blockMoveMax;
	[XmlAttribute("blockMoveMu")]
	public float _blockMoveMu;

	// stones, ice, offer odds
	[XmlAttribute("stoneDamage")]
	public int _stoneDamage;
	[XmlAttribute("stoneScore")]
	public int _stoneScore;
	[XmlAttribute("iceScore")]
	public int _iceScore;
	[XmlAttribute("randomItemPro")]
	public int _randomItemPro;
	[XmlAttribute("bonusItemPro")]
	public int _bonusItemPro;

	// seconds in the background before a reboot
	[XmlAttribute("focusReboot")]
	public int _focusReboot;

	// attack block levels (rows of B) and animal upgrade rate
	[XmlAttribute("maxBlockLevel")]
	public int _maxBlockLevel;
	[XmlAttribute("animalPowerUp")]
	public float _animalPowerUp;

	// slot prices (gems)
	[XmlAttribute("slotPrice1")]
	public int _slotPrice1;
	[XmlAttribute("slotPrice2")]
	public int _slotPrice2;

	// switches, above 0 is on
	[XmlAttribute("fpEnable")]
	public int _fpEnable;
	[XmlAttribute("rankCommendEnable")]
	public int _rankCommendEnable;
	[XmlAttribute("allMessageOldEnable")]
	public int _allMessageOldEnable;

	// hour (UTC+9, Monday) of the weekly ranking reset
	[XmlAttribute("rankResetHour")]
	public int _rankResetHour;

	// summon price (cherries) and top level
	[XmlAttribute("summonsPrice")]
	public int _summonsPrice;
	[XmlAttribute("maxLevel")]
	public int _maxLevel;

	// lucky blocks
	[XmlAttribute("luckLevelBlockMakeMin")]
	public int _luckLevelBlockMakeMin;
	[XmlAttribute("luckLevelBlockMakeMax")]
	public int _luckLevelBlockMakeMax;
	[XmlAttribute("luckBlockMakeMin")]
	public int _luckBlockMakeMin;
	[XmlAttribute("luckBlockMakeMax")]
	public int _luckBlockMakeMax;
	[XmlAttribute("luckBlockScore")]
	public int _luckBlockScore;

	// seconds per clover refill
	[XmlAttribute("cloverReloadDelta")]
	public int cloverReloadDelta;

	// copied to Global._change_pass, which nothing reads
	[XmlAttribute("change_pass")]
	public int _change_pass;

	// summer event prices (0 is off) and the review reward offer (above 0 is on)
	[XmlAttribute("summerEventRabbit")]
	public int _summerEventRabbit;
	[XmlAttribute("summerEventBear")]
	public int _summerEventBear;
	[XmlAttribute("reviewEvent")]
	public int reviewEvent;

	[XmlElement("B")]
	public XML_BlockCostPower_[] _block;
	[XmlElement("G")]
	public XML_GemPrice[] _gemPrice;
	[XmlElement("C")]
	public XML_GemToCherry[] _gemToCherry;
}
