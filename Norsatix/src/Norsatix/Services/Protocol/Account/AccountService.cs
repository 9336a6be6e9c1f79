/*
 * Defines the protobuf-net message contracts for the account protocol: login and logout, account
 * and table lookups, balances, buy-in, cash-out, deduction and GGP money transactions, ranks, user
 * options, chat storage and tokens. Every class uses ImplicitFields.AllPublic, so each public
 * field goes on the wire unless it is marked ProtoIgnore. protobuf-net numbers those implicit
 * fields in alphabetical order of their names, so adding, removing or renaming a field can shift
 * the tags of other fields and break compatibility with peers built against the old layout. Every
 * class whose name ends in Response derives from Response and so carries a ResultCode. Money
 * operations come in Prepare and Complete pairs: a Prepare response returns TransactionId and
 * PlatformResult fields, and the matching Complete request has fields of the same names.
 */
using System;
using System.Collections.Generic;
using Weltador.Common;
using Weltador.Holdem.Elements.Cards;
using Weltador.Common.Attributes;
using ProtoBuf;

namespace Norsatix.Services.Protocol.Account
{
    /// <summary>
    /// Account profile record nested in AccountInfo; it has no constructor logic, so reference
    /// fields such as NickName, CountryCode, AvatarType and ImageUrl stay null on a received copy
    /// when the sender left them unset.
    /// </summary>
    [Preserve(AllMembers = true)]
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class Account
    {
        /// <summary>
        /// The UserIdProperty marker is applied to single Guid fields and also, in
        /// RemoveAccountTableRequest, to a List&lt;Guid&gt;, so its targets are not all of one
        /// type.
        /// </summary>
        [UserIdProperty]
        public Guid UserId;
        public string NickName;
        public bool IsNickNameExists;
        public bool IsSuperUser;
        public int AvatarId;
        public string CountryCode;
        public int BrandId;
        public bool IsAccountLocked;
        public bool IsImageLocked;
        public bool IsRegulate;
        public string AvatarType;
        public string ImageUrl;
        public int SecurityBlockState;

        /// <summary>
        /// Builds the id, a colon, then the nickname. For example, a UserId of
        /// 00000000-0000-0000-0000-000000000001 with NickName "P1" gives
        /// "00000000-0000-0000-0000-000000000001:P1". A null NickName formats as empty text, which
        /// leaves the id followed by a bare colon.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0}:{1}", this.UserId, this.NickName);
        }
    }
    /// <summary>
    /// Pairs the Account record with the user's option flags; LoginResponse and GetAccountResponse
    /// both return this wrapper, and Account is null on a received copy if the sender never set it.
    /// </summary>
    [Preserve(AllMembers = true)]
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class AccountInfo
    {
        public Account Account;
        public UserOptionFlag UserOptionFlag;
    }
    [Preserve(AllMembers = true)]
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class AccountTable
    {
        /// <summary>
        /// TableStates starts as an empty dictionary and protobuf-net fills an existing collection
        /// while deserializing, so a received AccountTable with no entries still holds an empty,
        /// non-null map.
        /// </summary>
        public Dictionary<Guid, TableMemberState> TableStates = new Dictionary<Guid,TableMemberState>();

        /// <summary>
        /// Returns true for one or more entries and false for zero; it reads TableStates directly,
        /// so it throws if code has assigned null to that field.
        /// </summary>
        public bool HasTable() { return this.TableStates.Count > 0;}
    }

}

namespace Norsatix.Services.Protocol
{
    using Norsatix.Services.Protocol.Account;
    using Norsatix.Services.Protocol.GameTable;
    using System.Collections.Generic;
    using Norsatix.Services.Protocol.HandHistory;

    /// <summary>
    /// Request base; in this file, LoginRequest is the only class that derives from it.
    /// </summary>
    [Preserve(AllMembers = true)]
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class Request
    {
        /// <summary>
        /// ProtoIgnore keeps Param out of serialization, so the object it holds exists only in the
        /// local process and is null on the receiving side unless something sets it there.
        /// </summary>
        [IgnoreDispatchLoggingProperty]
        [ProtoIgnore]
        public Object Param;
    }

    /// <summary>
    /// Result is the one field every response type in this file inherits.
    /// </summary>
    [Preserve(AllMembers = true)]
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class Response
    {
        public ResultCode Result;
    }
}

namespace Norsatix.Services.Protocol.Account
{
    using Norsatix.Services.Protocol.GameTable;
    using Norsatix.Services.Protocol.HandHistory;

    /// <summary>
    /// Login input; as the only Request subclass here, it also inherits Param, which does not
    /// travel over the wire.
    /// </summary>
    [Preserve(AllMembers = true)]
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class LoginRequest : Request
    {
        public string Token;
        public Guid RecoverToken;
        public string ProtocolVersion;
        public string HardwareSerialNumber;
        public string MacAddress;
        public DeviceType UserDeviceType;
        public OSType UserOsType;
        public GpsInfo GpsInfo;

        /// <summary>
        /// SetByServer is only a marker: with ImplicitFields.AllPublic, CountryCode, ClientAddress
        /// and GuestId are still serialized like any other public field, and only ProtoIgnore
        /// removes a field from the wire.
        /// </summary>
        [SetByServer]
        public string CountryCode;

        [SetByServer]
        public string ClientAddress;

        [SetByServer]
        public Guid GuestId;
    }

    [Preserve(AllMembers = true)]
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class LoginResponse : Response
    {
        public AccountInfo AccountInfo;
        public Guid RecoverToken;
        public DateTime CurrentServerTime;
        public long Balance;
        public long Ruby;
        public int CurrentLevel;
        public int MaxLevel;
        public int RemainPromotionCount;
        public bool PartnerLevel;
    }

    /// <summary>
    /// Unlike LoginRequest, this request does not derive from Request and so has no Param; its
    /// three server-marked fields are still part of the serialized message.
    /// </summary>
    [Preserve(AllMembers = true)]
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class LogoutRequest
    {
        [UserIdProperty]
        public Guid UserId;

        [SetByServer]
        public Guid RecoverToken;

        [SetByServer]
        public bool ByClient;

        [SetByServer]
        public string IpAddress;
    }

    [Preserve(AllMembers = true)]
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class LogoutResponse : Response{}



    [Preserve(AllMembers = true)]
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class GetAccountRequest
    {
        [UserIdProperty]
        public Guid UserId;

        public string NickName;
    }

    [Preserve(AllMembers = true)]
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class GetAccountResponse : Response
    {
        public AccountInfo AccountInfo;
    }

    [Preserve(AllMembers = true)]
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class GetAccountTableRequest
    {
        [UserIdProperty]
        public Guid UserId;
    }

    [Preserve(AllMembers = true)]
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class GetAccountTableResponse : Response
    {
        public AccountTable AccountTable;
    }

    /// <summary>
    /// Carries one TableId and TableMemberState pair, which are the same types used as key and
    /// value in AccountTable.TableStates.
    /// </summary>
    [Preserve(AllMembers = true)]
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class UpdateAccountTableRequest
    {
        [UserIdProperty]
        public Guid UserId;
        public Guid TableId;
        public TableMemberState TableMemberState;
    }

    [Preserve(AllMembers = true)]
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class RemoveAccountTableRequest
    {
        public Guid TableId;
        /// <summary>
        /// This list has no initializer, so it is null on a received copy when the sender sent no
        /// members; one message names one TableId with any number of member Guids.
        /// </summary>
        [UserIdProperty]
        public List<Guid> TableMembers;
    }

    /// <summary>
    /// Carries no fields; SendSecurityFormResponse below is also empty, so the inherited Result is
    /// its only content.
    /// </summary>
    [Preserve(AllMembers = true)]
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class SendSecurityFormRequest
    {
    }

    [Preserve(AllMembers = true)]
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class SendSecurityFormResponse : Response
    {
    }

    [Preserve(AllMembers = true)]
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class GetUserExtraInfoRequest
    {
        [UserIdProperty]
        public Guid UserId;
        /// <summary>
        /// Both Guids carry UserIdProperty and are separate fields, so the requesting user and the
        /// user being looked up can differ.
        /// </summary>
        [UserIdProperty]
        public Guid TargetUserId;
    }

    [Preserve(AllMembers = true)]
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class GetUserExtraInfoResponse : Response
    {
        [UserIdProperty]
        public Guid UserId;
        public int AvatarId;
        public long Balance;
        public long AvailableBalance;
        public long Ruby;
        public int Level;
        public long BiggestWon;
        /// <summary>
        /// BestHand starts as an empty list, so it is non-null on a received copy even when no
        /// cards were sent.
        /// </summary>
        public List<Card> BestHand = new List<Card>();
        public string StatusText;
    }

    [Preserve(AllMembers = true)]
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class GetBalanceRequest
    {
        [UserIdProperty]
        public Guid UserId;
        public bool UsePlatform;
    }

    [Preserve(AllMembers = true)]
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class GetBalanceResponse : Response
    {
        public long Balance;
        public string Currency;
        public double CurrencyAmount;
        public double ExchangeRate;
        /// <summary>
        /// Because this field is ProtoIgnore and initialized to DateTime.UtcNow, it is not sent.
        /// Each instance holds the UTC time at which it was constructed locally, not the time the
        /// sender computed Balance.
        /// </summary>
        [ProtoIgnore]
        public DateTime BalanceRefreshTime = DateTime.UtcNow;
    }

    [Preserve(AllMembers = true)]
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class SetAccountRakebackPercentRequest
    {
        [UserIdProperty]
        public Guid UserId;
        /// <summary>
        /// RakebackPercent is a plain int, and the contract itself puts no range on it.
        /// </summary>
        public int RakebackPercent;
    }

    [Preserve(AllMembers = true)]
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class SetAccountRakebackPercentResponse : Response
    {
    }

    /// <summary>
    /// Prepare step of a buy-in. PrepareBuyInResponse returns a TransactionId, and
    /// CompleteBuyInRequest carries a field of that name together with its own RequestId.
    /// </summary>
    [Preserve(AllMembers = true)]
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class PrepareBuyInRequest
    {
        [UserIdProperty]
        public Guid UserId;
        public Guid TableId;
        public long RequestId;
        public long TablePlayerId;
        public string TransactionTag;
        public long Amount;
        public long Value;
        public string TicketId;
        public string GameType;
        public string GameName;
        public string UserIp;
    }

    /// <summary>
    /// GGP debit uses the same prepare and complete shape as a buy-in, but it is keyed by
    /// TournamentId and GGPAmount instead of a table and Amount.
    /// </summary>
    [Preserve(AllMembers = true)]
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class PrepareDebitGGPRequest
    {
        [UserIdProperty]
        public Guid UserId;
        public Guid TournamentId;
        public long RequestId;
        public long GGPAmount;
    }


    [Preserve(AllMembers = true)]
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class GetJackpotHandHistoryRequest
    {
        [UserIdProperty]
        public Guid UserId;
        /// <summary>
        /// Identifies a single hand by a long id; the response wraps the result as one
        /// HandHistoryInformation, which is null if unset.
        /// </summary>
        public long JackpotHandId;
    }

    [Preserve(AllMembers = true)]
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class GetJackpotHandHistoryResponse : Response
    {
        public HandHistoryInformation HandHistory;
    }

    [Preserve(AllMembers = true)]
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class GetAvailableAvatarListRequest
    {
        [UserIdProperty]
        public Guid UserId;
    }

    [Preserve(AllMembers = true)]
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class GetAvailableAvatarListResponse : Response
    {
        /// <summary>
        /// Avatars starts empty, so a response with no avatars arrives as an empty list.
        /// AvatarItem.AvatarId is a long while Account.AvatarId is an int, so moving a value
        /// between them needs an explicit cast.
        /// </summary>
        public List<AvatarItem> Avatars = new List<AvatarItem>();
    }

    [Preserve(AllMembers = true)]
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class AvatarItem
    {
        public long AvatarId;
        public DateTime ExpiredAt;
    }

    /// <summary>
    /// Prepare result: TransactionId names the pending transaction, and PlatformResult is the
    /// string that CompleteBuyInRequest carries in its field of the same name.
    /// </summary>
    [Preserve(AllMembers = true)]
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class PrepareBuyInResponse : Response
    {
        public long TransactionId;
        public string PlatformResult;
    }

    [Preserve(AllMembers = true)]
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class PrepareDebitGGPResponse : Response
    {
        public long TransactionId;
        public string PlatformResult;
    }

    /// <summary>
    /// Has no UserId or TableId; it refers to the transaction through TransactionId, alongside
    /// UserSessionId and RequestId.
    /// </summary>
    [Preserve(AllMembers = true)]
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class CompleteBuyInRequest
    {
        public long TransactionId;
        public string PlatformResult;
        public long UserSessionId;
        public long RequestId;
    }

    [Preserve(AllMembers = true)]
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class CompleteDebitGGPRequest
    {
        public long TransactionId;
        public string PlatformResult;
        public long RequestId;
    }

    [Preserve(AllMembers = true)]
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class CompleteBuyInResponse : Response
    {
        public string PreviousPlatformResult;
        /// <summary>
        /// Nullable, so the date can be absent: protobuf-net writes nothing for null, and the
        /// receiver sees null instead of a default time.
        /// </summary>
        public DateTime? PreviousPlatformResultDate;
    }

    [Preserve(AllMembers = true)]
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class CompleteDebitGGPResponse : Response
    {
        public string PreviousPlatformResult;
        public DateTime? PreviousPlatformResultDate;
    }

    [Preserve(AllMembers = true)]
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class RequestNotifyRecentHandHistoriesRequest
    {
        [UserIdProperty]
        public Guid UserId;
        public Guid TableId;
        /// <summary>
        /// Holds HandHistoryInformation items, a different type from the HandHistory items in
        /// RecentHandHistoryResponse; it starts empty, so it is non-null after construction.
        /// </summary>
        public List<HandHistoryInformation> Histories = new List<HandHistoryInformation>();
    }

    [Preserve(AllMembers = true)]
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class RecentHandHistoryResponse : Response
    {
        /// <summary>
        /// The element type is written with its full namespace because the imported HandHistory
        /// namespace shares its name with the HandHistory type, and the full path removes any doubt
        /// about which one is meant.
        /// </summary>
        public List<Norsatix.Services.Protocol.HandHistory.HandHistory> HandHistories = new List<Norsatix.Services.Protocol.HandHistory.HandHistory>();
    }

    /// <summary>
    /// Cash-out prepare carries more accounting fields than buy-in: RakeOrFee, RakedHands,
    /// TournamentOverlay and Winloss are longs next to Amount and Value, and the contract sets no
    /// relation among them.
    /// </summary>
    [Preserve(AllMembers = true)]
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class PrepareCashOutRequest
    {
        [UserIdProperty]
        public Guid UserId;
        public Guid TableId;
        public long RequestId;
        public long UserSessionId;
        public long Amount;
        public long RakeOrFee;
        public long RakedHands;
        public long Value;
        public string TransactionTag;
        public string GameType;
        public string GameName;
        public string TicketId;
        public long TournamentOverlay;
        public string UserIp;
        public long Winloss;
    }

    [Preserve(AllMembers = true)]
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class PrepareCreditGGPRequest
    {
        [UserIdProperty]
        public Guid UserId;
        public Guid TournamentId;
        public long RequestId;
        public long GGPAmount;
    }

    /// <summary>
    /// Deduction prepare has no TransactionTag or game fields; it carries one DeductionAmount plus
    /// the UserSessionId that CompleteDeductionRequest also sends.
    /// </summary>
    [Preserve(AllMembers = true)]
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class PrepareDeductionRequest
    {
        [UserIdProperty]
        public Guid UserId;
        public Guid TableId;
        public long RequestId;
        public long UserSessionId;
        public long DeductionAmount;
    }

    [Preserve(AllMembers = true)]
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class PrepareDeductionResponse : Response
    {
        public long TransactionId;
        public string PlatformResult;
    }

    [Preserve(AllMembers = true)]
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class PrepareCashOutResponse : Response
    {
        public long TransactionId;
        public string PlatformResult;
    }

    [Preserve(AllMembers = true)]
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class PrepareCreditGGPResponse : Response
    {
        public long TransactionId;
        public string PlatformResult;
    }

    /// <summary>
    /// Unlike CompleteBuyInRequest, this request has no RequestId, so it links back only through
    /// TransactionId and UserSessionId.
    /// </summary>
    [Preserve(AllMembers = true)]
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class CompleteCashOutRequest
    {
        public long TransactionId;
        public string PlatformResult;
        public long UserSessionId;
    }

    /// <summary>
    /// Carries only the transaction reference and platform result; CompleteDebitGGPRequest, by
    /// contrast, also has a RequestId.
    /// </summary>
    [Preserve(AllMembers = true)]
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class CompleteCreditGGPRequest
    {
        public long TransactionId;
        public string PlatformResult;
    }

    [Preserve(AllMembers = true)]
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class CompleteCashOutResponse : Response
    {
        public string PreviousPlatformResult;
        public DateTime? PreviousPlatformResultDate;
    }

    [Preserve(AllMembers = true)]
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class CompleteCreditGGPResponse : Response
    {
        public string PreviousPlatformResult;
        public DateTime? PreviousPlatformResultDate;
    }

    [Preserve(AllMembers = true)]
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class CompleteDeductionRequest
    {
        public long TransactionId;
        public string PlatformResult;
        public long UserSessionId;
    }

    [Preserve(AllMembers = true)]
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class CompleteDeductionResponse : Response
    {
        public string PreviousPlatformResult;
        public DateTime? PreviousPlatformResultDate;
    }

    [Preserve(AllMembers = true)]
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class GetIncompleteBalanceTransactionsRequest
    {
        [UserIdProperty]
        public Guid UserId;
        /// <summary>
        /// The query carries one point in time and no end of range.
        /// </summary>
        public DateTime Time;
    }

    [Preserve(AllMembers = true)]
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class GetIncompleteBalanceTransactionsResponse : Response
    {
        /// <summary>
        /// Starts empty, so a response reporting no incomplete transactions arrives as an empty
        /// list instead of null.
        /// </summary>
        public List<IncompleteBalanceTransaction> IncompleteBalanceTransactions = new List<IncompleteBalanceTransaction>();
    }

    /// <summary>
    /// Each entry describes one unfinished transaction by TransactionType, a long Amount and a
    /// Currency string; OutstandingTableBalance below has a ReservedRequestId where this type has
    /// TransactionId and TransactionType.
    /// </summary>
    [Preserve(AllMembers = true)]
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class IncompleteBalanceTransaction
    {
        [UserIdProperty]
        public Guid UserId;
        public string UserName;
        public long TransactionId;
        public TransactionType TransactionType;
        public Guid TableId;
        public long TablePlayerId;
        public long RequestId;
        public long Amount;
        public string Currency;
    }

    [Preserve(AllMembers = true)]
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class GetOutstandingTableBalancesRequest
    {
        [UserIdProperty]
        public Guid UserId;
        public DateTime Time;
    }

    [Preserve(AllMembers = true)]
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class GetOutstandingTableBalancesResponse : Response
    {
        public List<OutstandingTableBalance> OutstandingTableBalances = new List<OutstandingTableBalance>();
    }

    [Preserve(AllMembers = true)]
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class OutstandingTableBalance
    {
        [UserIdProperty]
        public Guid UserId;
        public string UserName;
        public Guid TableId;
        public long TablePlayerId;
        public long ReservedRequestId;
        public long Amount;
        public string Currency;
    }
}


namespace Norsatix.Services.Protocol.GameTable
{
    /// <summary>
    /// Gives table notifications a long Sequence and an int Trial; the contract only carries these
    /// numbers and does no ordering or de-duplication itself.
    /// </summary>
    [Preserve(AllMembers = true)]
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class OrderedMessage
    {
        public long Sequence;
        public int Trial;
    }

    /// <summary>
    /// Adds TableUserId to the ordering fields; NotifyRelevantRankParameter extends it again,
    /// forming the chain OrderedMessage, NotifyTableParameter, NotifyRelevantRankParameter.
    /// </summary>
    [Preserve(AllMembers = true)]
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class NotifyTableParameter : OrderedMessage
    {
        public TableUserId TableUserId;
    }
}

namespace Norsatix.Services.Protocol.Account
{
    using Norsatix.Services.Protocol.GameTable;
    using Norsatix.Services.Protocol.HandHistory;

    [Preserve(AllMembers = true)]
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class NotifyRelevantRankParameter : NotifyTableParameter
    {
        /// <summary>
        /// Holds its own UserId alongside the inherited TableUserId, with the kind of notice in
        /// NotifyType, Rank as an int and RewardBalance as a long.
        /// </summary>
        [UserIdProperty]
        public Guid UserId;
        public NotifyRankInfoType NotifyType;
        public int Rank;
        public long RewardBalance;
    }

    [Preserve(AllMembers = true)]
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class GetRankInfoRequest
    {
        [UserIdProperty]
        public Guid UserId;
    }

    [Preserve(AllMembers = true)]
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class GetRankInfoResponse : Response
    {
        /// <summary>
        /// Starts empty, so a response without rank entries still has a non-null list.
        /// </summary>
        public List<RankInformation> RankInformations = new List<RankInformation>();
    }

    [Preserve(AllMembers = true)]
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class GetUserOptionRequest
    {
        [UserIdProperty]
        public Guid UserId;
    }

    [Preserve(AllMembers = true)]
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class GetUserOptionResponse : Response
    {
        public UserOptionFlag UserOptionFlag;
    }

    [Preserve(AllMembers = true)]
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class UpdateUserOptionRequest
    {
        [UserIdProperty]
        public Guid UserId;
        public UserOptionFlag UserOptionFlag;
    }

    [Preserve(AllMembers = true)]
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class UpdateUserOptionResponse : Response
    {
    }


    /// <summary>
    /// Sender and Receiver are both tagged UserIdProperty and travel with their nicknames as
    /// separate strings; the response returns a long WhisperId and SentUtcTime.
    /// </summary>
    [Preserve(AllMembers = true)]
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class SaveWhisperRequest
    {
        [UserIdProperty]
        public Guid Sender;
        public string SenderNickName;
        [UserIdProperty]
        public Guid Receiver;
        public string ReceiverNickName;
        public string Message;
    }

    [Preserve(AllMembers = true)]
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class SaveWhisperResponse : Response
    {
        public long WhisperId;
        public DateTime SentUtcTime;
    }

    [Preserve(AllMembers = true)]
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class SaveTableChatRequest
    {
        public Guid TableId;
        public Guid TourneyId;
        public string TableName;
        [UserIdProperty]
        public Guid Speaker;
        public string NickName;
        public string Message;
        /// <summary>
        /// Starts empty, so it is non-null when there are no listeners; listeners are named only by
        /// nickname, while Speaker is a Guid.
        /// </summary>
        public List<String> ListenerNickNames = new List<string>();
    }

    [Preserve(AllMembers = true)]
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class SaveTableChatResponse : Response
    {
        public long MessageId;
        public DateTime SentUtcTime;
    }

    /// <summary>
    /// Stores a token under TokenId together with the owning UserId, a ContentId, GPS info and
    /// device type.
    /// </summary>
    [Preserve(AllMembers = true)]
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class StoreTokenRequest
    {
        public Guid TokenId;
        [UserIdProperty]
        public Guid UserId;
        public Guid ContentId;
        public GpsInfo GpsInfo;
        public DeviceType DeviceType;
    }

    [Preserve(AllMembers = true)]
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class StoreTokenResponse : Response
    {
    }

    [Preserve(AllMembers = true)]
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class ConsumeTokenRequest
    {
        /// <summary>
        /// Only the token Guid is sent, with no UserId field, so TokenId alone identifies what is
        /// consumed.
        /// </summary>
        public Guid TokenId;
    }
}
