using System;
using System.Collections.Generic;
using ProtoBuf;
using Norsatix.Services.Protocol.Config;
using Norsatix.Services.Protocol.GameTable;
using Weltador.Common;
using Weltador.Common.Attributes;
using Weltador.Holdem.Elements.Cards;

namespace Norsatix.Services.Protocol
{
    /// <summary>Tourney and MegaSpin requests of the session service, the tourney pushes, and the data they carry. The lists
    /// the client walks start empty: protobuf sends no empty list, so one would arrive as null.</summary>
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class GetTourneyListRequest : Request
    {
        [UserIdProperty] public Guid UserId;
        public bool RequestCompleted;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class GetTourneyListResponse : Response
    {
        public List<BriefTourneyEntryInformation> List = new List<BriefTourneyEntryInformation>();
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class TourneyBrandListRequest : Request
    {
        public bool Deleted;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class TourneyBrandListResponse : Response
    {
        public List<TourneyBrand> TourneyBrands = new List<TourneyBrand>();
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class TourneyGetPlayersRequest : Request
    {
        public Guid TourneyId;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class TourneyGetPlayersResponse : Response
    {
        public Guid TourneyId;
        public List<MutableTourneyPlayer> Players = new List<MutableTourneyPlayer>();
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class TourneyGetTablePlayersRequest : Request
    {
        public Guid TourneyId;
        public Guid TableId;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class TourneyGetTablePlayersResponse : Response
    {
        public Guid TourneyId;
        public List<MutableTourneyPlayer> Players = new List<MutableTourneyPlayer>();
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class TourneyRegistrationRequest : Request
    {
        [UserIdProperty] public Guid UserId;
        public Guid TourneyId;
        public TourneyBuyInType BuyInType;
        public Guid? BuyInTicketId;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class TourneyRegistrationResponse : Response
    {
        public Guid TourneyId;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class TourneyUnregistrationRequest : Request
    {
        [UserIdProperty] public Guid UserId;
        public Guid TourneyId;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class TourneyUnregistrationResponse : Response
    {
        public Guid TourneyId;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class TourneySubscribeRequest : Request
    {
        public Guid TourneyId;
        [UserIdProperty] public Guid UserId;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class TourneySubscribeResponse : Response
    {
        public Guid TourneyId;
        public TourneyBlindStructureInformation BlindStructureInformation;
        public TourneyDetailedEntryInformation DetailedInformation;
        public DateTime? BreakStartTime;
        public TimeSpan? BreakDuration;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class TourneyUnsubscribeRequest : Request
    {
        public Guid TourneyId;
        [UserIdProperty] public Guid UserId;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class TourneyUnsubscribeResponse : Response
    {
        public Guid TourneyId;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class TourneyGetTablesRequest : Request
    {
        public Guid TourneyId;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class TourneyGetTablesResponse : Response
    {
        public Guid TourneyId;
        public List<Table> Tables = new List<Table>();
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class TourneyGetReconnectInformationRequest : Request
    {
        [UserIdProperty] public Guid UserId;
    }

    /// <summary>The tourneys the user is registered in, each with the place if already dropped out, and the tables the user plays at.</summary>
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class TourneyGetReconnectInformationResponse : Response
    {
        public List<Weltador.Holdem.Tuple<Guid, int?>> TourneyIdAndPlaces = new List<Weltador.Holdem.Tuple<Guid, int?>>();
        public List<Table> Tables = new List<Table>();
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class GetMegaSpinTypeListRequest : Request { }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class GetMegaSpinListRequest : Request { }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class MegaSpinRegistrationRequest : Request
    {
        [UserIdProperty] public Guid UserId;
        public TourneyBuyInType BuyInType;
        public int MegaSpinId;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class MegaSpinUnregistrationRequest : Request { }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class GetMegaSpinStoriesRequest : Request { }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class GetMegaSpinBestWinnersRequest : Request { }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class GetPaymentUsageRequest : Request
    {
        [UserIdProperty] public Guid UserId;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class GetPaymentUsageResponse : Response
    {
        public long MonthlyTotal;
        public long MonthlyUsage;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class PingResponse : Response { }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class NotifyTourneyCreated
    {
        public BriefTourneyEntryInformation Entry;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class NotifyTourneyRemoved
    {
        public Guid TourneyId;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class NotifyTourneyRegistration
    {
        public Guid TourneyId;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class NotifyTourneyStopRegistration
    {
        public Guid TourneyId;
        public long CurrentPrizePool;
        public PrizeSummary PrizeSummary;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class NotifyTourneyStartSeating
    {
        public Guid TourneyId;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class NotifyTourneyGameReady
    {
        public Guid TourneyId;
        /// <summary>Empty when the tourney starts; otherwise the table the player is moved from.</summary>
        public Guid FromTableId;
        public Table Table;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class NotifyTourneyNewHandStart
    {
        public Guid TourneyId;
        public Guid TableId;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class NotifyTourneyBreakTime
    {
        public Guid TourneyId;
        public DateTime? StartTime;
        public TimeSpan? Duration;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class NotifyTourneyBlindUpParameter
    {
        public Guid TourneyId;
        public TourneyBlindStructureItem CurrentBlindStructure;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class NotifyTourneyPlayersUpdated
    {
        public Guid TourneyId;
        public bool IsDeleted;
        public List<MutableTourneyPlayer> UpdatedPlayerInfoes;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class NotifyTourneyLobbyPlayerChanged
    {
        public Guid TourneyId;
        public int RegisteredPlayers;
        public int DroppedOutPlayers;
        public long CurrentPrizePool;
        public PrizeSummary PrizeSummary;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class NotifyTourneyDroppedOut
    {
        public Guid TourneyId;
        [UserIdProperty] public Guid UserId;
        public int Place;
        public long Bounty;
        public int KoPlayersCount;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class NotifyTourneyCompleted
    {
        public Guid TourneyId;
        public DateTime CompletedTime;
        public MutableTourneyPlayer Winner;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class NotifyTourneyListingChanged
    {
        public TourneyEntryInformation TourneyEntry;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class NotifyTourneyDetailChanged
    {
        public Guid TourneyId;
        public bool? IsInTheMoney;
        public List<TourneyPrizePoolItem> PrizePools;
        public int? CurrentBlindStructureId;
        /// <summary>Start of the current blind level.</summary>
        public DateTime StartTime;
        public List<Table> AddedTables;
        public List<Table> UpdatedTables;
        public List<Table> RemovedTables;
        public TourneyDetailedStatistics Statistics;
        public TourneyLifeCycleData LifeCycleData;
    }

    /// <summary>Announced: listed, registration not open yet; RegistrationStarted: open, before the start; Running: started (late registration while CanRegister); Completed: ended.</summary>
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public enum TourneyEntryStatus
    {
        Announced,
        RegistrationStarted,
        Running,
        Completed
    }

    /// <summary>A tourney as the lobby lists it.</summary>
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    [ProtoInclude(100, typeof(TourneyEntryInformation))]
    public class BriefTourneyEntryInformation
    {
        public Guid Id;
        public string Name;
        public List<LocaleNameInfo> Names;
        public int TourneyBrandId;
        public string BrandName;
        public int? TourneyType;
        public TourneyEntryStatus Status;
        public TourneyConfiguration Configuration;
        public TourneyLifeCycleData LifeCycleData;
        public TourneyBuyInType AllowBuyInTypes;
        public long BuyIn;
        public long EntranceFee;
        public List<int> TicketTemplateList;
        public bool CanRegister;
        public int RegisteredPlayers;
        public int DropOutPlayers;
        public PayOutType PayOutType;
        public List<TourneyPrizePoolAwardTemplate> AwardEntries;
        public long Guaranteed;
        public long CurrentTotalPrizePool;
        public PrizeSummary PrizeSummary;
        public int RebuyCount;
        public int? RebuyPeriodLevel;
        public long RebuyChips;
        public long? RebuyAmount;
        public long? RebuyFee;
        public long AddOnChips;
        public long? AddOnAmount;
        public long? AddOnFee;
        public MutableTourneyPlayer Winner;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class TourneyEntryInformation : BriefTourneyEntryInformation
    {
        public bool IsInTheMoney;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class TourneyConfiguration
    {
        public int GameType;
        public int GameLimitType;
        public long StartingChips;
        public int MinPlayers;
        public int MaxPlayers;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class TourneyLifeCycleData
    {
        public DateTime RegistrationTime;
        public DateTime StartTime;
        public DateTime EndTime;
        public TimeSpan SeatingDuration;
        public int? LateRegistrationLevel;
        /// <summary>Span from the start during which late registration stays open.</summary>
        public TimeSpan? LateRegistrationTime;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class TourneyDetailedEntryInformation
    {
        public List<TourneyPrizePoolItem> PrizePools;
        /// <summary>1-based index into the blind structure's items; 0 when unknown.</summary>
        public int CurrentBlindStructureItemId;
        public DateTime BlindStartedAt;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class TourneyDetailedStatistics
    {
        public int Entrants;
        public int Remaining;
        public long LargestStack;
        public long AverageStack;
        public long SmallestStack;
        public int RemainingTables;
        public int RemainLateRegistrationSeat;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class TourneyBlindStructureInformation
    {
        public List<TourneyBlindStructureItem> Items;
        public TourneyBreakInformation BreakInformation;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class TourneyBlindStructureItem
    {
        public int Level;
        public long SmallBlind;
        public long BigBlind;
        public long Ante;
        public TimeSpan Duration;
        public Stake ToStake() { return new Stake { SmallBlind = SmallBlind, BigBlind = BigBlind }; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class TourneyBreakInformation
    {
        public TourneyBreakType Type;
        public TimeSpan? Term;
        public int? Level;
        public TimeSpan Duration;
        public string Speed;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class TourneyPrizePoolInformation { }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class TourneyPrizePoolItem
    {
        public int PlaceBegin;
        public int PlaceEnd;
        public TourneyAwardType Type;
        /// <summary>The award as text (an amount for money awards).</summary>
        public string Award;
        public Guid? TicketTemplateGuid;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class TourneyPrizePoolAwardTemplate
    {
        public TourneyAwardType Type;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class TourneyBrand
    {
        public int TourneyBrandId;
        public TourneyJoinType JoinType;
        public string LobbyPcImageUrl;
        public string LobbyMobileImageUrl;
        public string TablePcImageUrl;
        public string TableMobileImageUrl;
        public List<TourneyBrandImage> Images;
    }

    /// <summary>A brand's images for one country; CountryCode is a language code.</summary>
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class TourneyBrandImage
    {
        public string CountryCode;
        public string LobbyPcImageUrl;
        public string LobbyMobileImageUrl;
        public string TablePcImageUrl;
        public string TableMobileImageUrl;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class LocaleNameInfo
    {
        public string CountryCode;
        public string Name;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class LobbyPlayer
    {
        [UserIdProperty] public Guid UserId;
        public string NickName;
        public int AvatarId;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class GpsInfo { }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class RankInformation { }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class JackpotRecipientInfo
    {
        [UserIdProperty] public Guid UserId;
        public long JackPotAmount;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class JackpotTicketRecipientInfo { }
}
