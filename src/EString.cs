/// <summary>
/// Identifiers for display texts. Values count up from zero in declared order as far as
/// eAnimalPowerInfo, then restart from fixed anchors: eAnimalName00 at 171 and eAnimalNameEvent01
/// at 231, with the two members after it following on. After the last real member, extra names are
/// declared as aliases that reuse existing values, so they add no new entries.
/// </summary>
public enum EString
{
    /// <summary>
    /// These members take consecutive implicit values from 0, so inserting one shifts every later
    /// value up to eAnimalPowerInfo and breaks any stored number or offset.
    /// </summary>
    eEventSummer_Complete, eEventSummer_Info, eEventSummer_Result, eMessageBox_MessageAllGet,
    eEventPresent_Clover, eEventPresent_Cherry, eEventPresent_Diamond, eEventPresent_Item, eEventPresent_Summon,
    eMessageBox_BlockUpgrade, eAnimalInfo_Normal, eAnimalInfo_BOMB, eAnimalInfo_POISON, eAnimalInfo_CHERRY, eAnimalInfo_Bear1, eAnimalInfo_Bear2, eAnimalInfo_Bear3,
    eEnemyInfo_Normal, eEnemyInfo_Ice, eEnemyInfo_Stone, eMessageBox_SpinJustEat, eMessageBox_SpinTry, eMessageBox_SpinShare, eMessageBox_MarketPoint, eMessageBox_MarketPointResult,
    eMessageBox_ErrorNetworkRetry, eUserBuyProperty, eTimeBeforeDay, eTimeBeforeHour, eTimeBeforeMinite, eCreditHelp, eDontHaveAnimal,
    eLineLogin,
    eNotice_DontShow,
    eLineNickname, eLineTitle, eLineText, eLineSubText, eTimeLine_Send, eTimeLine_SendSuccess, eTimeLine_SendFail, eTimeLine_Boss,
    eLineMessage_SendClover, eLineMessage_SendClover_vFP, eLineMessageSub_SendClover, eLineMessageAlt_SendClover,
    eLineMessage_SendCloverFP, eLineMessageSub_SendCloverFP, eLineMessageAlt_SendCloverFP,
    eLineMessage_Invite, eLineMessageSub_Invite, eLineMessageAlt_Invite,
    eLineMessage_Request, eLineMessageSub_Request, eLineMessageAlt_Request,
    eLineMessage_ShowOff, eLineMessageSub_ShowOff, eLineMessageAlt_ShowOff,
    eMessageBox_Exit, eMessageBox_ErrorNetwork, eMessageBox_ErrorGAME_INFO, eMessageBox_ErrorRESOURCE_UPDATE_FAIL,
    eMessageBox_ErrorBLOCKED_DEVICE,
    eMessageBox_Error_NOT_USABLE_DEVICE, eMessageBox_Error_SERVICE_CLOSED, eMessageBox_Error_INTERNAL_ERROR, eMessageBox_Error_ACCESS_DENIED,
    eMessageBox_ErrorSendMessage, eMessageBox_ErrorFriendList, eMessageBox_ErrorScoreList,
    eMessageBox_EmptyCherry, eMessageBox_EmptyGem, eMessageBox_EmptyClover, eMessageBox_EmptyFP,
    eMessageBox_CloverSendSuccess, eMessageBox_CloverSendSuccess_vFP, eMessageBox_CloverSendFail,
    eMessageBox_InviteSendSuccess, eMessageBox_InviteSendFail,
    eMessageBox_RequestSendSuccess, eMessageBox_RequestSendFail,
    eMessageBox_SelectFriendPower, eMessageBox_SelectFriendPowerResult,
    eMessageBox_SlotOpen, eMessageBox_SlotOpenFail, eMessageBox_FPThankClover,
    eMessageBox_ShowOff, eMessageBox_ShowOffFail,
    eMessageBox_GiftCloverFPSend, eMessageBox_GiftCloverSend, eMessageBox_GiftRequestSend, eMessageBox_GiftAcceptAll,
    eMessageBox_NewMonster,
    eMessageBox_BuyGem, eMessageBox_BuyCherry, eMessageBox_BuyClover, eMessageBox_BuyEnd, eMessageBox_AnimalBuy, eMessageBox_LevelupCherry,
    eRandomItem_TimeBonus, eRandomItem_RainbowBlocks, eRandomItem_IamPainter, eRandomItem_MagicSeconds, eRandomItem_DoubleRainbow,
    eRanking_Comment,
    eRequestNobody,
    eInvite_NoFriend, eInvite_Comment,
    eGift_Help, eGift_No, eGift_CommentClover, eGift_CommentCloverFP, eGift_CommentRequest,
    eHelp_Animal, eHelp_BlockUpgrade, eHelp_FP, eHelp_Mission, eHelp_Stone, eHelp_Ice,
    eTip_BlockUpgrade, eTip_AnimalBlock, eTip_Mission, eTip_ItemShopOpen, eTip_Blueberry, eTip_AnimalBlockLoading, eTip_BlockUpgradeLoading,
    eMission_LeftTime, eMission_Score, eMission_BossAll, eMission_BossTarget, eMissionPopup_Score, eMissionPopup_BossAll, eMissionPopup_BossTarget, eMissionPopup_Info,
    eMissionComplete, eMissionCompleteExit, eSpinInfo, eSpinCancle, eSpinRetry,
    eInviteGauge, eInviteGaugeEnd, eInvitePresent,
    eToturialGame01, eToturialGame02, eToturialGame03, eToturialGame04, eToturialGame05, eToturialGame06, eToturialGame06_, eToturialGame06__,
    eToturialGame07, eToturialGame07Tu, eToturialGameFP01, eToturialGameFP02, eToturialGameFP03,
    eToturialMenuBlockUpgrade01, eToturialMenuBlockUpgrade02, eToturialMenuBlockUpgrade03,
    eToturialMenuAnimalBuy01, eToturialMenuAnimalBuy02, eToturialMenuAnimalBuy03,
    eToturialMenuItemShop01, eToturialMenuItemShop02, eToturialMenuItemShop03,
    /// <summary>
    /// Keep ePowerUpItem0 to ePowerUpItem4 adjacent and in this order, because
    /// eItem1_Cost_Description aliases the first of them and texts are reached as offsets 0 to 4
    /// from it.
    /// </summary>
    ePowerUpInfo, ePowerUpItem0, ePowerUpItem1, ePowerUpItem2, ePowerUpItem3, ePowerUpItem4,
    eAnimalPowerInfo,
    /// <summary>
    /// Pinned at 171 so the name block does not move when entries above change. Values 172 to 230
    /// have no names and are reached as eAnimalName00 plus an offset. If the implicit values above
    /// ever reach 171, two names silently share a value.
    /// </summary>
    eAnimalName00 = 171,
    /// <summary>
    /// Pinned at 231, which leaves 60 slots (171 to 230) for animal names; eAnimalNameEvent02 is
    /// then 232 and eBossName00 is 233.
    /// </summary>
    eAnimalNameEvent01 = 231,
    eAnimalNameEvent02,
    eBossName00,

    // Other names callers use for the entries above (aliases, values fixed).
    eNameRock = eAnimalName00,              // PopupProfile: animal names by _animalLevelData index
    /// <summary>
    /// Aliases share values, so Enum.ToString on 171 may return any of the names that equal it, and
    /// a switch cannot list two of them as cases.
    /// </summary>
    eList_Animal = eAnimalName00,           // PopupUpgradeShopN: animal names by _orderHelpIndex
    eNameBossPig = eBossName00,             // PopupProfile: boss names by kill count - 1
    eItem1_Cost_Description = ePowerUpItem0,    // ShopItem: item texts by _itemIdx (0 friend point .. 4 super bomb)
    /// <summary>
    /// 42 is blockBear1 minus blockRabbit1 in BlockType (143 - 101), which fits names indexed from
    /// blockRabbit1 at offset 0.
    /// </summary>
    eLobbyAnimalInfo_10 = eAnimalName00 + 42,   // PopupInvite: name of the 10-invite animal (blockBear1)
    eLobbyAnimalInfo_11 = eAnimalName00 + 43,   // 30-invite animal (blockBear2)
    eLobbyAnimalInfo_12 = eAnimalName00 + 44,   // 50-invite animal (blockBear3)
}
