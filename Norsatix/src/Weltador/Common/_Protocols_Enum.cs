using System;
using System.Linq;
using ProtoBuf;

namespace Weltador.Common
{
    /// <summary>
    /// Values are explicit, so reordering members keeps their wire numbers. default(AvatarType) is
    /// NONE = 0.
    /// </summary>
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public enum AvatarType
    {
        NONE = 0,

        DEFAULT = 1,

        SPECIAL = 2,

        CUSTOM = 3
    }

    /// <summary>
    /// No explicit values, so declaration order sets them: Auto = 0, Manual = 1, Temp = 2.
    /// protobuf-net writes the number, so inserting or reordering members changes what peers read.
    /// The same holds for every enum here without explicit values.
    /// </summary>
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public enum JoinGameType
    {
        Auto,

        Manual,

        Temp,

        /// <summary>A tourney table, seated by the tourney.</summary>
        Tourney
    }
	
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public enum PayOutType {
        None,

        EntryBase,

        Satellite
    }

    public static class Protocols
    {
        /// <summary>
        /// A const is copied into each referencing assembly when that assembly compiles. A client
        /// or server keeps the old string until it is rebuilt against this one.
        /// </summary>
        public const string ProtocolVersion = "09289c7b-5e8f-3b98-e713-b54b0e0840f1";
    }


    /// <summary>
    /// Each member is a single bit, so several auto-actions combine in one int, e.g. PostBlinds |
    /// CheckOrFold = 0x9. The highest bit used is 0x40000, so a new flag takes the next free bit,
    /// 0x80000, rather than reusing one.
    /// </summary>
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    [Flags]
    public enum AutoActionFlag
    {
        //simple flags
        None = 0x0,
        /// <summary>Post blinds automatically if player connection is failed during blind posting.</summary>
        PostBlinds = 0x1,
        /// <summary>Sit one automatically if player connection is recovered after auto sit out or possible sit out flags.</summary>
        SitOutNextHand = 0x2,
        /// <summary>Sit one automatically if player connection is recovered after auto sit out flags.</summary>
        SitOutNextBlind = 0x4,
        /// <summary>Check automatically when available, fold otherwise instead of blinking turn.</summary>
        CheckOrFold = 0x8,
        ///<summary>플레이어의 Stack이  level에 설정된 값보다 작을때 자동으로 level에 설정된 값만큼 추가된다.</summary>
        AutoBuyIn = 0x10,
        /// <summary>Leave table if user is disconnected.</summary>
        LeaveTable = 0x20,
        /// <summary>Reserve initial time bank automatically.</summary>
        TimeBank = 0x40,
        /// <summary>Join game automatically when player's stack is depleted.</summary>
        WaitForJoinNow = 0x80,
        /// <summary>Wait big blind automatically when player is not present during blind posting and his stack is not depleted.</summary>
        WaitForBigBlind = 0x100,
        /// <summary>
        /// Place sit out automatically from start of next new hand when toruney is changed to tourney mode(Level step completed).
        /// This flag is not used in PacketTourneySitOut because it should be older than PacketTourneySitOut.
        /// </summary>
        TourneySitOutNextHand = 0x200,
        /// <summary>
        /// Place sit out automatically. This flag is light version of SitOutNextHand because it has no dependency on SitOutNextBlind flag.
        /// Tourney is using PacketTourneySitOut for notification to place sit out.
        /// </summary>
        TourneySitOut = 0x400,
        RITT = 0x800,
        ForceLeaveTableNextHand = 0x1000,
        PostStraddle = 0x2000,
        /// <summary>Needs Asking for next blind post(using blind dialog).</summary>
        AskingForBlindPost = 0x4000,
        /// <summary>Marks sit out state with remaining time bank.</summary>
        InitSitoutTimeBank = 0x8000,
        AskingForBigBlindPost = 0x10000,
        LeaveSeatNextHand = 0x20000,
        LeaveSeatNextHandByOwner = 0x40000
    }


    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public enum OSType
    {
        Unknown,

        Windows,
        Mac,
        IOS,
        Android
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    [Flags]
    public enum DeviceType {
        Unknown = 0,
        Pc = 0x1,
        Web = 0x2,
        Mobile = 0x4,
        /// <summary>
        /// All = 0x7. A new device bit is not part of All unless it is added here.
        /// </summary>
        All = Pc | Web | Mobile,
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public enum CardKind
    {
        Club,
        Diamond,
        Heart,
        Spade
    }

    /// <summary>
    /// Rat = 1 and the rest count on, so Pig = 12. default(ChineseZodiac) is 0, which names no
    /// member.
    /// </summary>
    public enum ChineseZodiac
    {
        Rat = 1,
        Ox,
        Tiger,
        Rabbit,
        Dragon,
        Snake,
        Horse,
        Goat,
        Monkey,
        Rooster,
        Dog,
        Pig
    }

    /// <summary>
    /// Unknown = 0 is the empty set. Normal and SHOWDOWN (all-in or fold) are separate bits and can be
    /// set together as 0x3.
    /// </summary>
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    [Flags]
    public enum GameBuyInType {
        Unknown = 0,
        //default
        Normal = 0x1,
        SHOWDOWN = 0x2,
    }
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public enum BuyInLevel {
        Short = 0,
        Normal,
        Deep,
    }
    /// <summary>
    /// Bits can combine, e.g. NoLimit | Half = 0xA. Unknown = 0 means no bit is set.
    /// </summary>
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    [Flags]
    public enum GameLimitType {
        Unknown = 0,
        //default
        Limit = 0x1,
        NoLimit = 0x2,
        PotLimit = 0x4,
        Half = 0x8,
        Quarter = 0x10,
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public enum GameSpeed {
        Slow,
        Normal,
        Fast,
    }



    /// <summary>
    /// By order Holdem = 0 up to UnKnown = 5. A type inserted before UnKnown moves it to 6 for
    /// every peer; appending after it moves nothing.
    /// </summary>
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public enum GameType {
        Holdem = 0,
        Badugi,
        SevenOrdinary,
        Omaha,
        Irish,
        UnKnown,
        ShortDeck,
        BLITZ,
        OFC_NLH
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public enum HandIdGameType {
        Unknown = 0,
        Holdem = 1,
        Omaha = 2,
        OFCPineApple = 3
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public enum HandIdModeType {
        Unknown = 0,
        Normal = 1,
        AOF = 2,
        Jump = 3
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public enum HandIdPlayType {
        Unknown = 0,
        Cash = 1,
        Tournament = 2,
        SitAndGo = 3,
        Private = 4,
        Dump = 5,
    }


    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public enum NoticeType
    {
        Notice = 0,
        Reward = 1,
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public enum GamePlayerStatus
    {
        Observing,
        Waiting,
        SittingOut,
        Playing,
        LeftTable,//Reserved for leave seat tourney table
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public enum ActionType
    {
        Unknown,

        Check,
        Call,
        Bet,
        Raise,
        Fold,
        AllIn
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public enum AfterAction
    {
        Unknown,
        UncalledBet,
        Show,
        Collect,
        Fold
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public enum JumpPlayerState
    {
        None = 0,
        Waiting = 1,
        Playing = 2,
        Canceled = 3,
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public enum JumpMessagingType
    {
        None = 0,
        EnterTableFailed = 1
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public enum RakeType
    {
        Rake = 0,
        Fee = 1,
    }

    /// <summary>
    /// Only ByUser has a value; the rest count on from it: TimedOut = 2, DropOutFromTournament = 3,
    /// Immigration = 4, MoveNewRound = 5, Reservation = 6, ByOwner = 7. Inserting a member in the
    /// middle renumbers everything after it.
    /// </summary>
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public enum LeaveSeatReason
    {
        None,
        ByUser = 1,
        TimedOut,
        DropOutFromTournament,

        Immigration,

        MoveNewRound,
        Reservation,

        ByOwner
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public enum LeaveTableReason
    {
        None = 0,
        Normal = 1,
        BanPrivateTable = 2,
        CancelTourney = 3,
		DuplicatePlayer = 4,
        Disconnected = 5
    }

    /// <summary>
    /// Values follow declaration order, Ignorable = 0 through Fatal = 5, so any numeric comparison
    /// depends on this order.
    /// </summary>
    public enum LogSeverity
    {
        /// <summary>Just for information about client internal state.</summary>
        Ignorable,
        /// <summary>Client sync is broken, request sync to server immediately.</summary>
        OutOfSync,
        Low,
        /// <summary>
        /// Should examine exception callstack details in trace log.
        /// Be careful not to dump huge log data which is promising to become hang or exit node.
        /// </summary>
        Medium,
        /// <summary>Terminate server hosting exception framework immediately after dump is created.</summary>
        High,
        /// <summary>Terminate exception framework after process termination.</summary>
        Fatal
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public enum DealerState {
        Waiting,                //= 딜러 프로그램이 실행 되어 준비 중이거나 게임 종료.
        Ready,                  //= 다음 핸드가 시작 하기 전 대기 상태
        Dealing,                //= 본격적인 포커 진행중.

        /// <summary>
        /// AskBlindPost = 3, after the three states above. Moving it changes its number.
        /// </summary>
        AskBlindPost,
    }


    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public enum BetAmountShortcutOption
    {
        Disable,
        OfPot,
        AllIn,
        None
    }

    public enum MegaSpinTableTypes
    {
        Waiting = 0,
        Normal,
        LowPrize,
        HighPrize
    }

    public enum MegaSpinFeltTypes
    {
        Green = 0,
        Orange,
        Blue,
        Red,
        Purple
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public enum BubbleMessageType
    {
        Text,
        Emoticon
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public enum BuddyStatus
    {
        None = 0,
        Friends = 1,
        SentfriendWaiting = 2,
        WaitingYouFriend = 3,
        Deleted = 4,
        Blocked = 5,
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public enum PlatformGameType
    {
        None = 0,
        HOLDEM = 1,
        OMAHA = 2,
        AOF = 3,
        MEGASPIN = 4,
        TOURNAMENT = 5,
        DUMP = 6,
        PRIVATETOURNEY = 7,
    }

    /// <summary>
    /// Written in hex but not [Flags]. These are one-of codes 1–8, so 0x3 is ClientAbnormalKickOut,
    /// not TableKickOut | ClientKickOut.
    /// </summary>
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public enum RBCommandType
    {
        None = 0x0,
        TableKickOut = 0x1,
        ClientKickOut = 0x2,
        ClientAbnormalKickOut = 0x3,
        ResetPlayerImage = 0x4,
        ChangeUserFlags = 0x5,
        ModifyJackpotAmount = 0x6,
        UpdateIPBlackList = 0x7,
        ForceTourneyComplete = 0x8
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public enum NotifyRankInfoType
    {
        None,
        RewardGGPoint,
        RankUp,
        RankDown
    }

    /// <summary>
    /// Positions are bits, so one seat can hold several at once, e.g. Dealer | SmallBlind = 0x3.
    /// </summary>
    [Flags]
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public enum PlayerPositionType
    {
        None = 0x0,
        Dealer = 0x1,
        SmallBlind = 0x2,
        BigBlind = 0x4,
        Straddle = 0x8
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public enum PrivateRoomType
    {
        Cash,
        Tournament
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public enum PrivateRoomUpdateReason
    {
        None,
        Created,
        AcceptedMember,
        DeniedInviteMember,
        AddedMember,
        TourneyCreated,
        TourneyPayCompleted
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public enum PrivateRoomListSort
    {
        Sequence,
        MemberCount
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public enum BlindType
    {
        SmallBlind,
        BigBlind,
        Dead,
        Ante,
        Straddle,
        Fee
    }

    /// <summary>
    /// CashOutTagCount equals the number of tags before it (0–12). It must stay last and be raised
    /// with each new tag, or it stops matching the count.
    /// </summary>
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public enum CashOutTag {
        NONE = 0,
        LEAVETABLE = 1,
        REMOVECHIPS = 2,
        BUYINFAILED = 3,
        REFUND = 4,
        TOURNAMENTBOUNTY = 5,
        TOURNAMENTCANCELADDON = 6,
        TOURNAMENTREFUND = 7,
        TOURNAMENTPRIZE = 8,
        CLEARSTATICSTICSINFO = 9,
        CONFISCATE = 10,
        CONFISCATE_CLEARSTATICSTICSINFO = 11,
        RECONCILE = 12,
        CashOutTagCount = 13
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public enum ReTryType
    {
        Unknown = 0,
        CancelBuyIn = 1,
        CashOut = 2,
        Deduct = 3
    }
}
