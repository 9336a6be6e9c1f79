/*
 * Declares the protobuf-net request, response and data classes for tournaments: blind-structure
 * and prize-pool templates, tournament creation and status, player registration, chip and place
 * updates, and the per-player and per-table state carried by MutableTourneyPlayer and
 * TournamentTable. Replies derive from Response, and requests with no members encode to an empty
 * message. With ImplicitFields.AllPublic, field tags follow the alphabetical order of member
 * names, so any rename that changes where a name sorts changes the wire format. Members marked
 * ProtoIgnore are left out of serialization entirely and keep their constructor defaults on any
 * deserialized copy.
 */
using Weltador.Common;
using Weltador.Common.Attributes;
using ProtoBuf;
using System;
using System.Collections.Generic;
using Norsatix.Services.Protocol.GameTable;
using Norsatix.Services.Protocol.Account;

namespace Norsatix.Services.Protocol
{
    [Preserve(AllMembers = true)]
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class GetTourneyBlindStructureTemplateRequest
    {
        /// <summary>
        /// Template ids are plain ints, matching BlindStructureTemplateId and PrizePoolTemplateId
        /// on CreateTourneyRequest and TourneyInfo.
        /// </summary>
        public int BlindStructureTemplateId;
    }

    [Preserve(AllMembers = true)]
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class GetTourneyBlindStructureTemplateReponse : Response
    {
        /// <summary>
        /// As the only member, BlindStrucutreInfo is tag 1 whatever it is called. A new field whose
        /// name sorts before it would move it to tag 2.
        /// </summary>
        public TourneyBlindStructureInformation BlindStrucutreInfo;
    }

    [Preserve(AllMembers = true)]
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class GetTourneyPrizePoolTemplateRequest
    {
        public int PrizePoolTemplateId;
    }

    [Preserve(AllMembers = true)]
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class GetTourneyPrizePoolTemplateResponse : Response
    {
        /// <summary>
        /// A nested message. When it is null, protobuf-net writes nothing, so a receiver sees null
        /// and has to check for it.
        /// </summary>
        public TourneyPrizePoolInformation PrizePoolTemplate;
    }

    [Preserve(AllMembers = true)]
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class GetTourneyPrizePoolAwardTemplatesRequest { }

    [Preserve(AllMembers = true)]
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class GetTourneyPrizePoolAwardTemplatesResponse : Response
    {
        /// <summary>
        /// The initializer keeps the list non-null even when the reply arrives with no entries.
        /// </summary>
        public List<TourneyPrizePoolAwardTemplate> PrizePoolAwardTemplates = new List<TourneyPrizePoolAwardTemplate>();
    }

    [Preserve(AllMembers = true)]
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class CreateTourneyRequest
    {
        public int TourneyId;
        /// <summary>
        /// 토너먼트 이름
        /// </summary>
        public string Name;
        /// <summary>
        /// 시작 시간
        /// </summary>
        public DateTime StartTime;
        /// <summary>
        /// 바이인
        /// </summary>
        public long BuyIn;
        /// <summary>
        /// 입장료
        /// </summary>
        public long EntranceFee;
        /// <summary>
        /// 최대 수익금
        /// </summary>
        public long Guaranteed;
        /// <summary>
        /// Prize Pool 정보
        /// </summary>
        /// 
        public int PrizePoolTemplateId;
        /// <summary>
        /// Blind Structure 정보
        /// </summary>
        public int BlindStructureTemplateId;
        /// <summary>
        /// 토너먼트 플레이 종류
        /// </summary>
        public int PlayType;
        /// <summary>
        /// 토너먼트 게임 종류
        /// </summary>
        public int GameType;
        /// <summary>
        /// 토너먼트 리미트 종류
        /// </summary>
        public int LimitType;
        /// <summary>
        /// 시작할 최소 인원
        /// </summary>
        public int MinPlayers;
        /// <summary>
        /// 최대 참가자
        /// </summary>
        public int MaxPlayers;

        /// <summary>
        /// The rebuy window can be given as a level count, as a TimeSpan, or both. Both are
        /// nullable, so a null is not written and arrives as null, which is distinct from 0 or
        /// TimeSpan.Zero.
        /// </summary>
        public int RebuyCount;
        public int RebuyType;
        public Nullable<int> RebuyPeriodLevel;
        public Nullable<TimeSpan> RebuyPeriod;
        public long RebuyAmount;
        public long RebuyFee;
        public long RebuyChips;

        /// <summary>
        /// The add-on trio mirrors the rebuy amount, fee and chips above. TourneyInfo keeps only
        /// AddOnFee and AddOnChips of these three.
        /// </summary>
        public long AddOnAmount;
        public long AddOnFee;
        public long AddOnChips;

        public long StartingChips;

        /// <summary>
        /// Private 일 경우에 TourneyType 필요함 등록시에만 사용됨 사용 후 어떻게 처리되는지 유의
        /// </summary>
        public Nullable<int> TourneyType;

		[UserIdProperty]
		public Guid OwnerId;
    }

    [Preserve(AllMembers = true)]
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class CreateTourneyResponse : Response { }

    [Preserve(AllMembers = true)]
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class UsePrivateTourneyRequest
    {
        /// <summary>
        /// TourneyId is a long here, unlike the int TourneyId in CreateTourneyRequest and the int
        /// Id in TourneyInfo. An int converts to it implicitly; the reverse needs an explicit cast.
        /// </summary>
        public long TourneyId;

		[UserIdProperty]
		public Guid OwnerId;
    }

    [Preserve(AllMembers = true)]
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class UsePrivateTourneyResponse : Response
    {
    }

    /// <summary>
    /// Covers much of what CreateTourneyRequest sets, but under other names and types: Guaranteed
    /// becomes GuaranteeAmount, BuyIn becomes BuyInAmount, LimitType becomes GameLimitType, and
    /// RebuyCount and RebuyType are long instead of int. Code that maps between the two has to pair
    /// them by hand.
    /// </summary>
    [Preserve(AllMembers = true)]
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class TourneyInfo
    {
        public int Id;
        public int BlindStructureTemplateId;
        public int PrizePoolTemplateId;
        /// <summary>
        /// Registering, Closing 등의 상태
        /// </summary>
        public TourneyEntryStatus Status;
        /// <summary>
        /// Tourney Title
        /// </summary>
        public string Title;
        /// <summary>
        /// Tourney Side 에서 사용하는 Game Type
        /// (Smmary 상에 등록되는 정보)
        /// </summary>
        public int GameType;
        /// <summary>
        /// Tourney Side 에서 사용하는 Game Limit Type
        /// (Smmary 상에 등록되는 정보)
        /// </summary>
        public int GameLimitType;
        public int MinPlayers;
        public int MaxPlayers;
        public long StartingChips;
        public String Description;


        public long GuaranteeAmount;
        public long BuyInAmount;
        public long EntranceFee;

        public long RebuyAmount;
        public long RebuyCount;
        public long RebuyType;
        /// <summary>
        /// RebuyPeriod and RebuyPeriodLevel are nullable, as in CreateTourneyRequest, so an unset
        /// window stays null after a round trip.
        /// </summary>
        public Nullable<TimeSpan> RebuyPeriod;
        public Nullable<int> RebuyPeriodLevel;
        public long RebuyChips;

        public long AddOnFee;
        public long AddOnChips;

        public string Name;
        /// <summary>
        /// 토너먼트 사전 안내 시작 시간
        /// </summary>
        public DateTime AnnouncementTime;
        /// <summary>
        /// 토너먼트 등록 절차 시작 시간
        /// </summary>
        public DateTime RegistrationTime;
        /// <summary>
        /// 토너먼트 시작 시간
        /// </summary>
        public DateTime StartTime;
        /// <summary>
        /// 토너먼트 시작 전 좌석을 배치하는데 걸리는 시간
        /// </summary>
        public TimeSpan SeatingDuration;
        /// <summary>
        /// LateRegistrationLevel is nullable, so an absent level stays null rather than 0. The
        /// RemainingDuration below is a stored TimeSpan that nothing in this class recomputes from
        /// StartTime.
        /// </summary>
        public Nullable<int> LateRegistrationLevel;
        /// <summary>
        /// 남은 시간 StartTime 까지
        /// </summary>
        public TimeSpan RemainingDuration;
    }
    
    /// <summary>
    /// Carries no members, so it serializes to zero bytes.
    /// </summary>
    [Preserve(AllMembers = true)]
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class CancelTourneyRequest { }

    [Preserve(AllMembers = true)]
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class CancelTourneyResponse : Response { }

    [Preserve(AllMembers = true)]
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class GetTourneyPrizePoolListRequest { }

    [Preserve(AllMembers = true)]
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class GetTourneyPrizePoolListResponse : Response
    {
        /// <summary>
        /// The initializer keeps List non-null when no entries are received.
        /// </summary>
        public List<TourneyPrizePoolInformation> List = new List<TourneyPrizePoolInformation>();
    }

    /// <summary>
    /// This request and its response both have no members of their own. The response therefore
    /// carries only what Response defines.
    /// </summary>
    [Preserve(AllMembers = true)]
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class GetTourneyPrizePoolRequest
    {
    }

    [Preserve(AllMembers = true)]
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class GetTourneyPrizePoolResponse : Response
    {
    }
    
    [Preserve(AllMembers = true)]
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class UpdateTourneyPrizePoolRequest
    {
        /// <summary>
        /// The tourney is identified by Guid here, while the template and creation messages use int
        /// ids.
        /// </summary>
        public Guid TourneyGuid;
        /// <summary>
        /// 순서 con 에서 Entry Mask 상에서 Prize Pool Entry 에서 사용되는 것과 같음
        /// 0 번째부터 시작
        /// </summary>
        public int PrizePoolEntryIndex;
        /// <summary>
        /// Entries are written in list order. An empty list writes nothing and comes back as the
        /// empty list from the initializer.
        /// </summary>
        public List<TourneyPrizePoolItem> PrizePools = new List<TourneyPrizePoolItem>();
    }

    [Preserve(AllMembers = true)]
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class UpdateTourneyPrizePoolResponse : Response { }

    // List 가져오기 
    [Preserve(AllMembers = true)]
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class GetTourneyBlindStructureListRequest { }

    [Preserve(AllMembers = true)]
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class GetTourneyBlindStructureListResponse : Response
    {
        public List<TourneyBlindStructureInformation> Items = new List<TourneyBlindStructureInformation>();
    }

    // Single Item 가져오기
    [Preserve(AllMembers = true)]
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class GetTourneyBlindStructureRequest
    {
        /// <summary>
        /// A single int Id, the same type as the template ids used by CreateTourneyRequest.
        /// </summary>
        public int Id;
    }

    // Single Item 가져오기
    [Preserve(AllMembers = true)]
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class GetTourneyBlindStructureResponse : Response
    {
        /// <summary>
        /// Item is omitted from the wire when it is null, so the receiver gets null rather than an
        /// empty structure.
        /// </summary>
        public TourneyBlindStructureInformation Item;
    }

    /// <summary>
    /// Item 업데이트 하기
    /// </summary>
    [Preserve(AllMembers = true)]
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class UpdateTourneyBlindStructureRequest
    {
    }

    /// <summary>
    /// Item 업데이트 하기 응답
    /// </summary>
    [Preserve(AllMembers = true)]
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class UpdateTourneyBlindStructureResponse : Response { }

    [Preserve(AllMembers = true)]
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class GetPlayerRegistrationInfoRequest
    {
        public Guid TourneyGuid;

        [UserIdProperty]
        public Guid UserId;
    }

    [Preserve(AllMembers = true)]
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class GetPlayerRegistrationInfoResponse : Response
    {
        /// <summary>
        /// RegistrationId has the same long type as the RegistrationId on
        /// UnregisterTourneyPlayerRequest. SpentTicketId is nullable and is not written when it is
        /// null.
        /// </summary>
        public long RegistrationId;
        public TourneyBuyInType BuyInType;
        public long SpentAmount;
        public Guid? SpentTicketId;
    }

    /// <summary>
    /// Player 등록하기
    /// </summary>
    [Preserve(AllMembers = true)]
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class RegisterTourneyPlayerRequest
    {
        /// <summary>
        /// Repeats the buy-in fields of GetPlayerRegistrationInfoResponse (BuyInType, SpentAmount,
        /// SpentTicketId) and adds TotalRebuyCount. It carries no RegistrationId.
        /// </summary>
        public Guid TourneyGuid;
        [UserIdProperty]
        public Guid UserId;
        public TourneyBuyInType BuyInType;
        public long SpentAmount;
        public Guid? SpentTicketId;
        public int TotalRebuyCount;
    }

    [Preserve(AllMembers = true)]
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class RegisterTourneyPlayerResponse : Response { }

    [Preserve(AllMembers = true)]
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class UnregisterTourneyPlayerRequest
    {
		/// <summary>
		/// Carries both RegistrationId and TourneyGuid. The message itself does nothing to ensure
		/// they refer to the same registration.
		/// </summary>
		public long RegistrationId;
        public Guid TourneyGuid;
		[UserIdProperty]
		public Guid UserId;
    }

    [Preserve(AllMembers = true)]
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class UnregisterTourneyPlayerResponse : Response { }

    [Preserve(AllMembers = true)]
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class UpdateTourneyPlayerChipsRequest
    {
        public Guid TourneyGuid;
		[UserIdProperty]
		public Guid UserId;
        public long Chips;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    [Preserve(AllMembers = true)]
    public class UpdateTourneyPlayerChipsResponse : Response { }

    //---------------------------------------------------------------------
    [Preserve(AllMembers = true)]
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class UpdateTourneyPlayerPlaceRequest
    {
        public Guid TourneyGuid;
		[UserIdProperty]
		public Guid UserId;
        /// <summary>
        /// Place is a long here, while MutableTourneyPlayer.Place is a nullable int. Prizes are
        /// split into regular, bounty and ticket amounts, and spending into buy-in, rebuy and
        /// add-on amounts, each with its own tag.
        /// </summary>
        public long Place;
        public int ScoreEarned;
        public long RegularPrize;
        public long BountyPrize;
        public long TicketPrize;
        public long BuyInAmount;
        public long RebuyAmount;
        public long AddOnAmount;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    [Preserve(AllMembers = true)]
    public class UpdateTourneyPlayerPlaceResponse : Response { }

    //---------------------------------------------------------------------
    [Preserve(AllMembers = true)]
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class UpdateTourneyStatusRequest
    {
        public Guid TourneyGuid;

        public TourneyEntryStatus Status;

        /// <summary>
        /// CompletedTime is nullable. When it is null it is not written, so a status change can be
        /// sent without a completion time and is received as null.
        /// </summary>
        public Nullable<DateTime> CompletedTime;
    }

    [Preserve(AllMembers = true)]
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class UpdateTourneyStatusResponse : Response { }

    [Preserve(AllMembers = true)]
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class TourneyAward
    {
        public TourneyAwardType Type;
        /// <summary>
        /// AwardedMoney is nullable while the ticket fields are plain values. A missing money award
        /// therefore reads as null, but an unset ticket template or value reads as 0.
        /// </summary>
        public Nullable<long> AwardedMoney;
        public int AwardedTicketTemplateId;
        public long AwardedTicketValue;
    }

    /// <summary>
    /// ButtonPosition and InitialBalance are serialized here. The similarly named
    /// ButtonRelativePosition and InitialBalance on MutableTourneyPlayer are ProtoIgnore and never
    /// go over the wire from that class.
    /// </summary>
    [Preserve(AllMembers = true)]
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class TryDropOutPlayer
    {
        [UserIdProperty]
        public Guid UserId;
        public int ButtonPosition;
        public long InitialBalance;
    }

    [Preserve(AllMembers = true)]
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class ImmigratedPlayer
    {
        [UserIdProperty]
        public Guid UserId;
        public long Balance;
        public bool SitOutAutoAction;
        /// <summary>
        /// TimeBankRemaining is a TimeSpan, which protobuf-net writes in its own TimeSpan encoding
        /// rather than as a bare number.
        /// </summary>
        public TimeSpan TimeBankRemaining;
        public SitOutState SitOutState;
        public bool IsInTheMoney;
        public int HandCount;
    }

    /// <summary>
    /// Only the members without ProtoIgnore are serialized: UserId through ImageUrl, plus
    /// TotalHandCount. Every ignored member on a deserialized copy holds its constructor default,
    /// for example IsOutdated is false and UpdatedAt is DateTime.MinValue.
    /// </summary>
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    [Preserve(AllMembers = true)]
    public class MutableTourneyPlayer
    {
        [UserIdProperty]
        public Guid UserId;
        public string NickName;
        /// <summary>
        /// Place, GameStartingChips, Chips, TableId and SeatIndex are nullable, so an unset value
        /// arrives as null, which is distinct from 0 or Guid.Empty.
        /// </summary>
        public Nullable<int> Place;
        public Nullable<long> GameStartingChips;
        public Nullable<long> Chips;
        public Nullable<Guid> TableId;        
        /// <summary>
        /// Award is a nested message and is omitted when it is null.
        /// </summary>
        public TourneyAward Award;
        public bool IsDroppedOut;
        public Nullable<int> SeatIndex;
        public int RebuyRemainingCount;
        public long AddOnAmount;
        public long AddOnFee;
        public string CountryCode;
        public long Bounty;
        public int KoPlayersCount;
        public int AvatarId;

        public TourneyBuyInType BuyinType;
        public string AvatarType;
        public string ImageUrl;

        [ProtoIgnore]
        public bool IsRegulate = false;
        /// <summary>
        /// TotalHandCount sits among the ignored fields but has no ProtoIgnore itself, so it is
        /// serialized along with the others.
        /// </summary>
        public int TotalHandCount;
        /// <summary>
        /// 시작전까지만 유지된다
        /// </summary>
        [ProtoIgnore]
        public long EntranceFeeAmount;
        /// <summary>
        /// BuyInAmount and BuyInGGPAmount are separate from BuyInCash, BuyInGGP and BuyInTicket
        /// further down. All of them are ignored by serialization, and none is computed from
        /// another in this class.
        /// </summary>
        [ProtoIgnore]
        public long BuyInAmount;
        [ProtoIgnore]
        public long BuyInGGPAmount;
        [ProtoIgnore]
        public long RebuyGGPAmount;
        [ProtoIgnore]
        public long AddOnGGPAmount;
        
        [ProtoIgnore]
        public bool IsAddOnProcessing;
        [ProtoIgnore]
        public long RebuyAmount;
        [ProtoIgnore]
        public long RebuyFee;
        [ProtoIgnore]
        public Nullable<long> InitialBalance;
        [ProtoIgnore]
        public DateTime UpdatedAt;
        /// <summary>
        /// The initializer sets 0, which is already the default for an int.
        /// </summary>
        [ProtoIgnore]
        public int ButtonRelativePosition = 0;
        [ProtoIgnore]
        public Nullable<Guid> AwardedTableId;
        [ProtoIgnore]
        public bool IsOutdated = false;
        [ProtoIgnore]
        public bool IsRemoved = false;
        [ProtoIgnore]
        public bool RegisterCompleted = false;
        [ProtoIgnore]
        public DateTime DroppedoutTime;
        [ProtoIgnore]
        public bool PurchaseBonusTicket = false;
        [ProtoIgnore]
        public bool IsSendWinLossInfo = false;
        [ProtoIgnore]
        public bool IsDropOutNominee = false;

        [ProtoIgnore]
        public long UserSessionId;
        [ProtoIgnore]
        public long BuyInCash;
        [ProtoIgnore]
        public long BuyInGGP;
        [ProtoIgnore]
        public long BuyInTicket;
		[ProtoIgnore]
		public long RebuyCash;
        [ProtoIgnore]
        public long RebuyGGP;
		[ProtoIgnore]
		public long AddOnCash;
        [ProtoIgnore]
        public long AddOnGGP;
        /// <summary>
        /// This StartingChips is ignored by serialization, while GameStartingChips above is sent.
        /// </summary>
        [ProtoIgnore]
        public long StartingChips;
    }

    /// <summary>
    /// Players holds MutableTourneyPlayer, which overrides neither Equals nor GetHashCode.
    /// Membership is therefore by reference: two instances with the same UserId can both sit in the
    /// set, and Remove needs the exact instance.
    /// </summary>
    [Preserve(AllMembers = true)]
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class TournamentTable
    {
        public TableStatus Status;
        public TablePauseState PauseStatus;        
        public GameTable.Table TableInfo;        
        public HashSet<MutableTourneyPlayer> Players;
        public Guid TourneyId;
        public Guid TableId;
        public DateTime DecayTime;
        /// <summary>
        /// In name order this member is tag 1 and TourneyId is tag 8, with TableId sorting before
        /// TableInfo.
        /// </summary>
        public int AvaliableRegistSeat;

		/// <summary>
		/// CreateTable 할 때 정보를 받기 위해서 사용함. 
		/// </summary>
        [ProtoIgnore]
        public int TableServiceId;

        /// <summary>
        /// The constructor creates the set, so Players is non-null on new instances. protobuf-net
        /// runs constructors by default, so a deserialized table also starts with an empty set
        /// before entries are added.
        /// </summary>
        public TournamentTable()
        {
            Players = new HashSet<MutableTourneyPlayer>();
        }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    [Preserve(AllMembers = true)]
    public class EnterTourneyLobbyRequest
    {
		[UserIdProperty]
		public Guid UserId;
		/// <summary>
		/// Player is a full MutableTourneyPlayer, so only its non-ignored members travel with this
		/// request.
		/// </summary>
		[SetByServer]
        public MutableTourneyPlayer Player;
    }

    [Preserve(AllMembers = true)]
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class PrizeSummary
    {
        public TourneyAwardType AwardType;
        public long TotalPrizeAmount;
        public long CashPrize;
        /// <summary>
        /// CashPrize and GauranteedTickets sit beside TotalPrizeAmount. Nothing in this class
        /// computes the total from the parts, and the empty initializer keeps the list non-null.
        /// </summary>
        public List<PrizeTicketSummary> GauranteedTickets = new List<PrizeTicketSummary> { };
    }

    [Preserve(AllMembers = true)]
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class PrizeTicketSummary
    {
        /// <summary>
        /// TicketTemplateId is a Guid here, while TourneyAward.AwardedTicketTemplateId is an int,
        /// so the two cannot be compared directly.
        /// </summary>
        public Guid TicketTemplateId;
        public long TicketValue;
    }

    [Preserve(AllMembers = true)]
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class PrivateTourneyTemplateInformation
    {
        public int TemplateId;
        public long BuyIn;
        public long EntranceFee;
        /// <summary>
        /// BuyIn, EntranceFee and Guaranteed use the names from CreateTourneyRequest rather than
        /// the BuyInAmount and GuaranteeAmount used in TourneyInfo. The nested PrizeSummary below
        /// is omitted when it is null.
        /// </summary>
        public long Guaranteed;
        /// <summary>
        /// 게임 종류
        /// </summary>
        public int GameType;
        /// <summary>
        /// 게임 플레이어 인원
        /// </summary>
        public int GamePlayerCount;
        /// <summary>
        /// 최소 인원
        /// </summary>
        public int MinPlayers;
        /// <summary>
        /// 최대 인원
        /// </summary>
        public int MaxPlayers;
        /// <summary>
        /// 초기 칩정보
        /// </summary>
        public long StartingChips;
        /// <summary>
        /// So / Rp / Ep
        /// </summary>
        public int PayOutType;
        /// <summary>
        /// 요약된 Prize 정보
        /// </summary>
        public PrizeSummary PrizeSummary;
    }
}
