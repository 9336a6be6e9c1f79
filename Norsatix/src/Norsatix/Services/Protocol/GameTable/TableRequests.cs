/*
 * Declares the request and reply messages clients exchange with the table service. They cover
 * table login and entry, seat reservation and taking, sit in and out, buy-ins, hand actions,
 * run-it-twice decisions, chat and voice, and the private table owner's member, ban and chip
 * management. Requests derive from Request and replies from Response, all serialized by
 * protobuf-net with tags taken from the alphabetically sorted names of public fields, so
 * declaration order never decides the wire layout. Most requests carry a TableId and a UserId, and
 * the member management requests add a TargetUserId for the user being acted on.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;
using Weltador.Common;
using Weltador.Common.Attributes;

namespace Norsatix.Services.Protocol.GameTable
{
    /// <summary>Table service requests (WeltadorClientTableEnum 31xx/34xx) and their replies.</summary>
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class LoginTableRequest : Request
    {
        public string TokenId;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class LoginTableResponse : Response
    {
        /// <summary>
        /// Returns both a table id and a user id, the two values most requests below carry.
        /// </summary>
        public Guid TableId;
        [UserIdProperty] public Guid UserId;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class EnterTableRequest : Request
    {
        public Guid TableId;
        [UserIdProperty] public Guid UserId;
        public bool IsJoinBeforeTourneyStart;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class EnterTableResponse : Response
    {
        public Table Table;
        /// <summary>
        /// Sorted names tag RubyBackGauge 1 and Table 2, the reverse of their declaration order.
        /// </summary>
        public int RubyBackGauge;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class LeaveTableRequest : Request
    {
        public Guid TableId;
        [UserIdProperty] public Guid UserId;
        public bool IsSilently;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class ReserveSeatRequest : Request
    {
        public Guid TableId;
        [UserIdProperty] public Guid UserId;
        public int SeatIndex;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class ReserveSeatResponse : Response
    {
        public int SeatIndex;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class ReserveSeatCancelRequest : Request
    {
        public Guid TableId;
        [UserIdProperty] public Guid UserId;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class ReserveSeatCancelResponse : Response { }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class TakeSeatRequest : Request
    {
        public Guid TableId;
        [UserIdProperty] public Guid UserId;
        public int SeatIndex;
        /// <summary>
        /// BuyInAmount is tag 3 on the wire, after AutoActionFlags 1 and AutoRebuyAmount 2, with
        /// SeatIndex 4, TableId 5 and UserId 6, because tags follow sorted names.
        /// </summary>
        public long BuyInAmount;
        public AutoActionFlag AutoActionFlags;
        public long AutoRebuyAmount;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class TakeSeatResponse : Response { }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class LeaveSeatRequest : Request
    {
        public Guid TableId;
        [UserIdProperty] public Guid UserId;
        public bool FromClient;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class LeaveSeatResponse : Response { }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class SitInRequest2 : Request
    {
        public Guid TableId;
        [UserIdProperty] public Guid UserId;
        public AutoActionFlag AutoActionFlags;
        /// <summary>
        /// These limits are int, so they range only up to int.MaxValue, unlike the long amounts in
        /// TakeSeatRequest.
        /// </summary>
        public int AutoBuyLowerLimit;
        public int AutoBuyUpperLimit;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class SitInResponse2 : Response { }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class SitOutRequest2 : Request
    {
        public Guid TableId;
        [UserIdProperty] public Guid UserId;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class SitOutResponse2 : Response { }

    /// <summary>
    /// This request and the empty pairs after it declare no fields of their own, so they hold only
    /// what Request and Response define.
    /// </summary>
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class WaitingQueuePlaceRequest : Request { }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class WaitingQueuePlaceResponse : Response { }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class WaitingQueueCancelRequest : Request { }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class WaitingQueueCancelResponse : Response { }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class ReserveTimeBankRequest : Request { }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class ReserveTimeBankResponse : Response { }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class BuyInRequest : Request
    {
        public Guid TableId;
        [UserIdProperty] public Guid UserId;
        /// <summary>
        /// Amount is a long, and the type itself admits zero or negative values.
        /// </summary>
        public long Amount;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class BuyInResponse : Response { }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class AutoReBuyInRequest : Request { }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class AutoReBuyInResponse : Response { }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class NormalTerminationTableRequest : Request
    {
        public Guid TableId;
        [UserIdProperty] public Guid UserId;
        public TableTerminationType TerminationType;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class NormalTerminationTableResponse : Response { }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class BubbleMessageRequest : Request
    {
        public uint GameId;
        public Guid TableId;
        [UserIdProperty] public Guid UserId;
        public BubbleMessageType MessageType;
        /// <summary>
        /// Category and Index are the same int pair that NotifyBubbleMessageParameter sends.
        /// MessageType has no counterpart in that notification.
        /// </summary>
        public int Category;
        public int Index;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class BubbleMessageResponse : Response { }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class TourneyRebuyRequest : Request
    {
        /// <summary>
        /// protobuf-net omits fields that equal their default. An unset RebuyCount of 0 or a Cancel
        /// of false is not written and reads back as 0 or false, so the receiver cannot tell "not
        /// set" from "set to the default".
        /// </summary>
        public bool Cancel;
        public int RebuyCount;
        public TourneyBuyInType RebuyType;
        public Guid TableId;
        public Guid TourneyId;
        [UserIdProperty] public Guid UserId;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class TourneyRebuyResponse : Response { }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class TourneyAddOnRequest : Request
    {
        public TourneyBuyInType AddOnType;
        public Guid TableId;
        public Guid TourneyId;
        [UserIdProperty] public Guid UserId;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class TourneyAddOnResponse : Response { }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class ChangeSitOutStateRequest : Request { }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class ChangeSitOutStateResponse : Response { }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class CashOutRequest : Request { }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class CashOutResponse : Response { }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class SetMoveTableRequest : Request { }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class SetMoveTableResponse : Response { }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class DoActionRequest : Request
    {
        /// <summary>
        /// ActionId and GameId use the same names and uint types as NotifyTableAskActionParameter,
        /// from which a client can copy them.
        /// </summary>
        public uint ActionId;
        public ActionType ActionType;
        public uint GameId;
        public Guid TableId;
        [UserIdProperty] public Guid UserId;
        /// <summary>
        /// Declared last but tagged 3: sorted names give ActionId 1, ActionType 2, Amount 3, GameId
        /// 4, TableId 5 and UserId 6.
        /// </summary>
        public long Amount;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class DoActionResponse : Response { }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class SetPlayerAutoActionFlagsRequest : Request
    {
        public Guid TableId;
        [UserIdProperty] public Guid UserId;
        public AutoActionFlag ChangingFlag;
        public bool IsAdd;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class SetPlayerAutoActionFlagsResponse : Response { }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class ShowMuckRequest : Request
    {
        public uint GameId;
        public Guid TableId;
        [UserIdProperty] public Guid UserId;
        /// <summary>
        /// ShowCardsIndex has the same List&lt;int&gt; shape as the field of that name in
        /// NotifyTableShowSelectedCardsParameter. An empty list is not written and arrives as null.
        /// </summary>
        public List<int> ShowCardsIndex;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class ShowMuckResponse : Response { }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class DecideRITTRequest : Request
    {
        public uint GameId;
        public bool IsAgreed;
        public Guid TableId;
        [UserIdProperty] public Guid UserId;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class DecideRITTResponse : Response { }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class VoiceChatRequest : Request
    {
        public Guid TableId;
        [UserIdProperty] public Guid UserId;
        public VoicePacketState VoicePacketState;
        public List<VoiceChatPacket> CompressedVoiceDataList;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class TableChatRequest : Request
    {
        public Guid TableId;
        [UserIdProperty] public Guid UserId;
        public string Message;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class TableChatResponse : Response { }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class TableChatHistoryRequest : Request
    {
        public Guid TableId;
        [UserIdProperty] public Guid UserId;
        public int ChatSeq;
        /// <summary>
        /// Both are ints that the type leaves unchecked, so zero or negative values can be sent.
        /// </summary>
        public int Count;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class TableChatHistoryResponse : Response
    {
        /// <summary>
        /// The initializer means a reply with no history deserializes to an empty list, not null.
        /// </summary>
        public List<PrivateTableChatInfo> ChatHistory = new List<PrivateTableChatInfo>();
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class GetDailyWinLossRequest : Request
    {
        public Guid TableId;
        [UserIdProperty] public Guid UserId;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class GetDailyWinLossResponse : Response
    {
        public long MaxDailyLoss;
        public long DailyWinLoss;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class AddMemberChipsRequest : Request
    {
        public long Amount;
        public Guid TableId;
        /// <summary>
        /// Two Guids carry [UserIdProperty]. Sorted names tag them TargetUserId 3 and UserId 4,
        /// after Amount 1 and TableId 2.
        /// </summary>
        [UserIdProperty] public Guid TargetUserId;
        [UserIdProperty] public Guid UserId;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class AddMemberChipsResponse : Response { }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class RemoveMemberChipsRequest : Request
    {
        /// <summary>
        /// Same fields and therefore the same tags as AddMemberChipsRequest, so the two differ on
        /// the wire only by message type.
        /// </summary>
        public long Amount;
        public Guid TableId;
        [UserIdProperty] public Guid TargetUserId;
        [UserIdProperty] public Guid UserId;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class RemoveMemberChipsResponse : Response { }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class LeaveSeatPrivateMemberRequest : Request
    {
        public Guid TableId;
        [UserIdProperty] public Guid UserId;
        /// <summary>
        /// LeaveSeatUserId is a plain Guid without [UserIdProperty], unlike UserId here and the
        /// TargetUserId fields in the other member requests.
        /// </summary>
        public Guid LeaveSeatUserId;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class LeaveSeatPrivateMemberResponse : Response { }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class BanTableUserRequest : Request
    {
        public Guid TableId;
        [UserIdProperty] public Guid UserId;
        /// <summary>
        /// Several users can be banned in one request, and the reply's BannedUsers holds Account
        /// records rather than ids. The list type does not prevent duplicate Guids.
        /// </summary>
        public List<Guid> BanUserIds;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class BanTableUserResponse : Response
    {
        public List<Account.Account> BannedUsers;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class ReleaseBanTableUserRequest : Request
    {
        public Guid TableId;
        [UserIdProperty] public Guid UserId;
        /// <summary>
        /// A single user per request, and the reply returns a single ReleasedUserId.
        /// </summary>
        public Guid BannedUserId;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class ReleaseBanTableUserResponse : Response
    {
        public Guid ReleasedUserId;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class InviteTableMemberRequest : Request
    {
        public string Message;
        public Guid TableId;
        /// <summary>
        /// Several users can be invited at once. The reply's InviteResult is a separate list, so by
        /// type its entries need not match these one to one.
        /// </summary>
        public List<Guid> TargetUserIds;
        [UserIdProperty] public Guid UserId;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class InviteTableMemberResponse : Response
    {
        /// <summary>The users the invitation was sent to.</summary>
        public List<Guid> InviteResult;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class CancelInviteTableMemberRequest : Request
    {
        public Guid TableId;
        [UserIdProperty] public Guid TargetUserId;
        [UserIdProperty] public Guid UserId;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class CancelInviteTableMemberResponse : Response { }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class DecideJoinTableMemberRequest : Request
    {
        public bool Accept;
        public Guid TableId;
        [UserIdProperty] public Guid TargetUserId;
        [UserIdProperty] public Guid UserId;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class DecideJoinTableMemberResponse : Response { }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class UnregisterTableMemberRequest : Request
    {
        public Guid TableId;
        [UserIdProperty] public Guid UserId;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class UnregisterTableMemberResponse : Response { }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class ChangePrivateTableSettingsRequest : Request
    {
        public Guid TableId;
        [UserIdProperty] public Guid UserId;
        public int CoverImageId;
        public CustomImageFormat CustomCoverImageFormat;
        /// <summary>
        /// protobuf-net writes the byte array as-is, with CustomCoverImageFormat beside it, and a
        /// null array is not written at all. CoverImageId travels independently of the custom
        /// image.
        /// </summary>
        public byte[] CustomCoverImage;
        public string Topic;
        public bool IsAutoRegister;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class ChangePrivateTableSettingsResponse : Response { }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class ClearMemberChipsHistoryRequest : Request
    {
        public Guid TableId;
        [UserIdProperty] public Guid UserId;
        /// <summary>
        /// Declared last but tagged 2: the sorted order is TableId 1, TargetUserId 2, UserId 3.
        /// </summary>
        [UserIdProperty] public Guid TargetUserId;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class ClearMemberChipsHistoryResponse : Response { }
}
