/*
 * Numeric message codes for the client protocol, split by channel and direction: session requests
 * in 1xxx and 6xxx, session notifications in 25xx–26xx, table requests in 3xxx and table
 * notifications in 4xxx. Every member has an explicit value, so reordering or inserting members
 * leaves existing codes unchanged. None of these enums carries [Flags], so each value is a single
 * code and must not be combined with bitwise operators.
 */
using System;


namespace Weltador.Client.Protocol.Enum
{
    /// <summary>
    /// Session request codes grouped by hundreds: 11xx account and balance calls (buddy calls at
    /// 1151–1161), 12xx tokens, 13xx lobby, 14xx cash and private tables, 15xx tourney and
    /// MegaSpin, and 6001–6004 private rooms. The numbering has gaps such as 1103, 1112 and 1113.
    /// Casting one of those ints to this enum gives an unnamed value for which Enum.IsDefined
    /// returns false, so check a received code before using it.
    /// </summary>
    public enum WeltadorClientSessionEnum
    {
        /// <summary>
        /// Ping sits below the 11xx block. PingCheck = 3201 in WeltadorClientTableEnum is a
        /// separate code and does not stand in for it.
        /// </summary>
        Ping = 1002,
        Login = 1101,
        Logout = 1102,
        GetUserExtraInfo = 1104,
        GetBalance = 1105,
        GetRankInfo = 1106,
        RequestNotifyRecentHandHistories = 1107,
        UpdateUserOption = 1108,
        GetUserOption = 1109,
        SetNickName = 1110,
        GetTickets = 1111,
        PurchaseTourneyTicket = 1114,
        GetJackpotHistoryList = 1118,
        UpdatePlayerImage = 1119,
        GetJackpotHandHistory = 1120,
        GetAvailableAvatarList = 1121,
        GetJackpotAmount = 1122,
        SendSecurityForm = 1125,
        GetUserStoreItems = 1131,
        GetLeaderBoard = 1133,
        GetDailyBonus = 1134,
        GetGiftBoxItemList = 1135,
        TakeGiftBoxItem = 1136,
        GetBuddyList = 1151,
        SearchBuddy = 1152,
        RequestAddBuddy = 1153,
        CancelAddBuddy = 1154,
        AcceptAddBuddy = 1155,
        DeclineAddBuddy = 1156,
        UnsubscribeBuddy = 1157,
        ReadBuddyMessage = 1159,
        GetBuddyMessageHistory = 1160,
        SendBuddyMessage = 1161,
        GetDailyWinLoss = 1162,
        GetPaymentUsage = 1163,
        GetTicketTemplates = 1164,
        ChangePassword = 1165,
        DonateChips = 1166,
        ItemExchange = 1169,
        CreateToken = 1201,
        CreatePrivateLobbyToken = 1202,
        EnterLobby = 1301,
        LeaveLobby = 1302,
        GetLobbyPlayers = 1305,
        SendWhisper = 1309,
        /// <summary>
        /// Same name as WeltadorClientTableEnum.PacketResponseStatus but a different code (1311 vs
        /// 3200). Other names repeat too: GetBalance 1105/3126, WaitingQueuePlace 1406/3110 and
        /// GetJackpotAmount 1122/3131. A code must be read against the enum of its own channel and
        /// never mapped by name.
        /// </summary>
        PacketResponseStatus = 1311,
        ExceptZombieCheck = 1312,
        GetTables = 1401,
        GetTableTypes = 1402,
        GetTablePlayers = 1403,
        GetMultiTablePlayers = 1404,
        WaitingQueuePlace = 1406,
        WaitingQueueCancel = 1407,
        JoinCashGame = 1411,
        CreatePrivateTable = 1421,
        ClosePrivateTable = 1422,
        GetUserTables = 1423,
        SearchTable = 1424,
        DecideInviteTableMember = 1431,
        JoinTableMember = 1432,
        CancelJoinTableMember = 1433,
        GetPrivateTableTemplate = 1434,
        CreateDumpTable = 1435,
        DecideDumpTableInvitation = 1436,
        GetPrivateTableInfo = 1437,
        UnregisterPrivateTableMember = 1438,
        GetTourneyList = 1501,
        GetTourneyPlayers = 1502,
        GetTourneyTablePlayers = 1503,
        RegisterTourneyEntry = 1504,
        UnregisterTourneyEntry = 1505,
        SubscribeTourney = 1506,
        UnsubscribeTourney = 1507,
        GetTourneyTables = 1508,
        GetTourneyReconnectInformation = 1509,
        GetMegaSpinList = 1510,
        RegisterMegaSpinEntry = 1511,
        UnregisterMegaSpinEntry = 1512,
        GetMegaSpinStories = 1513,
        GetMegaSpinBestWinners = 1516,
        GetMegaSpinTypeList = 1517,
        GetTourneyBrandList = 1519,
        /// <summary>
        /// The private room calls jump from the 15xx block to 6001, so 16xx–59xx are unused here.
        /// C# also compiles a new member that reuses an existing value without error, and ToString
        /// on that code could then return either name.
        /// </summary>
        CreatePrivateRoom = 6001,
        GetPrivateRooms = 6002,
        SearchPrivateRooms = 6003,
        JoinPrivateRoom = 6004,
    }

    /// <summary>
    /// Server-to-client session notifications, bound as notifies on the session channel. They take
    /// 2xxx, as the table notifications (4xxx) follow the table requests (3xxx); the tourney pushes
    /// sit at 25xx beside the tourney requests (15xx).
    /// </summary>
    public enum WeltadorClientSessionCallbackEnum
    {
        /// <summary>
        /// The tourney pushes fill 2501–2515 without gaps. The 26xx run carries balance, avatar and
        /// dump-table invitation updates.
        /// </summary>
        NotifyTourneyCreated = 2501,
        NotifyTourneyRemoved = 2502,
        NotifyTourneyListingChanged = 2503,
        NotifyTourneyDetailChanged = 2504,
        NotifyTourneyNewHandStart = 2505,
        NotifyTourneyPlayersUpdated = 2506,
        NotifyTourneyGameReady = 2507,
        NotifyTourneyDroppedOut = 2508,
        NotifyTourneyBreakTime = 2509,
        NotifyTourneyBlindUp = 2510,
        NotifyTourneyLobbyPlayerChanged = 2511,
        NotifyTourneyStartSeating = 2512,
        NotifyTourneyRegistration = 2513,
        NotifyTourneyStopRegistration = 2514,
        NotifyTourneyCompleted = 2515,
        NotifyBalance = 2601,
        NotifyUpdatePlayerAvatarId = 2602,
        NotifyDumpTableInvitation = 2603,
    }
    
    /// <summary>
    /// Table notification codes start at 4001. The gaps at 4029–4030, 4048 and 4051–4057 have no
    /// name, and 4101 and 4901 stand apart from the 40xx run.
    /// </summary>
    public enum WeltadorClientTableCallbackEnum
    {
        NotifyDisconnect = 4001,
        NotifyTableInitialPlayers = 4002,
        NotifyLeaveTable = 4003,
        NotifyTakeSeat = 4004,
        NotifyLeaveSeat = 4005,
        NotifyReserveSeat = 4006,
        NotifyReserveSeatCanceled = 4007,
        NotifySitIn2 = 4008,
        NotifySitOut2 = 4009,
        NotifyDealerNewState = 4010,
        NotifyGameHoldemNewState = 4011,
        NotifyHoleCards = 4012,
        NotifyShowMuck = 4013,
        NotifyAskAction = 4014,
        NotifyAction = 4015,
        NotifyCommunityCards = 4016,
        NotifyRabbitCard = 4017,
        NotifyBlindsPosted = 4018,
        NotifyWaitForBlindPlayers = 4019,
        NotifyUncalledBet = 4020,
        NotifyWinners = 4021,
        NotifyShowSelectedCards = 4022,
        NotifyTimeBank = 4023,
        NotifyCatchUpEvent = 4024,
        NotifyStartCardRun = 4025,
        NotifyWaitingListCountChanged = 4026,
        NotifyBuyInTimeOut = 4027,
        NotifyChangeBuyIn = 4028,
        NotifyRelevantRank = 4031,
        NotifyTableChat = 4032,
        NotifyBubbleMessage = 4033,
        NotifyWaitingCancel = 4034,
        NotifyTableStakeChanged = 4035,
        NotifyTourneyRebuyConfirm = 4036,
        NotifyTablePaused = 4037,
        NotifyTableClients = 4038,
        NotifyTourneySitOut = 4039,
        NotifyChangeSitOutState = 4040,
        NotifyAskingForRITT = 4041,
        NotifyRITTDecided = 4042,
        NotifyForceTourneyComplete = 4043,
        NotifyTourneyInTheMoney = 4044,
        NotifyCashOutResult = 4045,
        NotifySitoutBankGrowUp = 4046,
        NotifyAskingForBlindPost = 4047,
        NotifyCreateHandHistory = 4049,
        NotifyRecentHandHistories = 4050,
        /// <summary>
        /// This is an asking/decided pair at 4058/4059, built like
        /// NotifyAskingForRITT/NotifyRITTDecided at 4041/4042. Its request side is DecideAII 3133
        /// in WeltadorClientTableEnum.
        /// </summary>
        NotifyAskingForAII = 4058,
        NotifyAIIDecided = 4059,
        NotifyChangeMemberChips = 4060,
        NotifyUpdateTableMember = 4061,
        NotifyPrivateHandRecharged = 4062,
        NotifyAskingForGiveUp = 4063,
        NotifyDumpGaveUp = 4064,
        NotifyDecideDumpTableInvitation = 4065,
        NotifyEnterTable = 4066,
        NotifyVoiceChat = 4101,
        NotifyTableAlert = 4901
    }
    
    /// <summary>
    /// Table request codes: 31xx for seating, play, chat and tourney actions, 3200–3201 for
    /// response status and ping, 3301 for voice chat, and 3411–3436 for private table chips and
    /// members. Several names also exist in WeltadorClientSessionEnum with other values. A table
    /// code read against the session enum would therefore resolve to the wrong name, or to none.
    /// </summary>
    public enum WeltadorClientTableEnum
    {
        LoginTable = 3101,
        EnterTable = 3102,
        LeaveTable = 3103,
        ReserveSeat = 3104,
        ReserveSeatCancel = 3105,
        TakeSeat = 3106,
        LeaveSeat = 3107,
        SitIn2 = 3108,
        SitOut2 = 3109,
        WaitingQueuePlace = 3110,
        WaitingQueueCancel = 3111,
        ReserveTimeBank = 3112,
        BuyInChangeRequest = 3113,
        AutoReBuyIn = 3114,
        /// <summary>
        /// Codes 3115, 3125 and 3132 are skipped in the 31xx run and have no name.
        /// </summary>
        GetLastSaveBalance = 3116,
        NormalTerminationTable = 3117,
        TableChat = 3118,
        SendBubbleMessage = 3119,
        TourneyRebuy = 3120,
        TourneyAddOn = 3121,
        ChangeSitOutState = 3122,
        CashOutRequest = 3123,
        SetMoveTable = 3124,
        GetBalance = 3126,
        DoAction = 3127,
        SetAutoActionFlags = 3128,
        ShowMuck = 3129,
        DecideRITT = 3130,
        GetJackpotAmount = 3131,
        DecideAII = 3133,
        TableChatHistory = 3134,
        PacketResponseStatus = 3200,
        PingCheck = 3201,
        VoiceChat = 3301,
        /// <summary>
        /// Private table management starts at 3411 after the gap from 3301. The chip pair 3411–3412
        /// and the member run 3421–3436 are each contiguous, so a new member code in that run
        /// belongs at 3437 or above.
        /// </summary>
        AddMemberChips = 3411,
        RemoveMemberChips = 3412,
        BanTableUser = 3421,
        InviteTableMember = 3422,
        CancelInviteTableMember = 3423,
        DecideJoinTableMember = 3424,
        UnregisterTableMember = 3425,
        ChangePrivateTableSettings = 3426,
        GetTableMembers = 3427,
        GiveUpMatch = 3428,
        InviteDumpTable = 3429,
        CancelInviteDumpTable = 3430,
        PausePrivateTable = 3431,
        ResumePrivateTable = 3432,
        ReleaseBanTableUser = 3433,
        GetDailyLoss = 3434,
        ClearMemberChipsHistory = 3435,
        LeaveSeatPrivateMember = 3436
    }
}
