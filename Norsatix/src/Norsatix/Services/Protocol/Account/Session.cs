/*
 * protobuf-net message contracts for account-service calls. With ImplicitFields.AllPublic, every
 * public field is serialized, and tags are numbered from 1 in alphabetical order of the field
 * names. Adding, removing or renaming a field can therefore shift tags and break compatibility
 * with peers that use the old layout.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;
using Weltador.Common;
using Weltador.Common.Attributes;
using Weltador.Holdem.Elements.Cards;

namespace Norsatix.Services.Protocol.Account
{
    /// <summary>Session requests of the account service: profile, tickets, gifts, shop, whisper, ping.</summary>
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class SetNickNameRequest : Request
    {
        /// <summary>
        /// Tags here follow name order: AffiliationCode is 1, NickName is 2 and UserId is 3.
        /// </summary>
        [UserIdProperty] public Guid UserId;
        public string NickName;
        public string AffiliationCode;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class SetNickNameResponse : Response { }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class UploadPlayerImageRequest : Request
    {
        [UserIdProperty] public Guid UserId;
        public int AvatarId;
        public string AvatarType;
        public string StatusText;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class UploadPlayerImageResponse : Response { }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class GetTicketsRequest : Request
    {
        [UserIdProperty] public Guid UserId;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class PurchaseTourneyTicketRequest : Request { }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class GetDailyBonusRequest : Request
    {
        [UserIdProperty] public Guid UserId;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class GetGiftBoxItemListRequest : Request
    {
        [UserIdProperty] public Guid UserId;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class TakeGiftBoxItemRequest : Request
    {
        [UserIdProperty] public Guid UserId;
        /// <summary>
        /// protobuf-net writes nothing for an empty array, so the receiver gets null rather than an
        /// empty array.
        /// </summary>
        public long[] ItemIds;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class GetLeaderBoardRequest : Request { }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class GetLeaderBoardResponse : Response
    {
        /// <summary>
        /// Arrives as null when the list was empty or null on the sending side.
        /// </summary>
        public List<LeaderBoardUser> LeaderBoardUsers;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class ItemExchangeRequest : Request
    {
        [UserIdProperty] public Guid UserId;
        public int ItemId;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class ExceptZombieCheckRequest : Request
    {
        [UserIdProperty] public Guid UserId;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class SendWhisperRequest : Request
    {
        public WhisperEntity Sender;
        public Guid Receiver;
        public string Text;
    }

    /// <summary>
    /// Has no fields, so it serializes to an empty message.
    /// </summary>
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class WhisperEntity { }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class PingRequest : Request
    {
        [UserIdProperty] public Guid UserId;
        /// <summary>Milliseconds the previous ping took.</summary>
        public int LastPing;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class Ticket
    {
        public Guid Id;
        public int TicketTemplateId;
        /// <summary>
        /// Unlimited tickets show up here as dates far ahead, which IsUnlimitedTicketOrItem checks.
        /// </summary>
        public DateTime ExpirationTime;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class TicketTemplate
    {
        public int Id;
        public string Name;
        public List<LocaleNameInfo> Names;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class GiftBoxItem
    {
        public long ItemId;
        public PlatformGiftType GiftType;
        public PlatformItemType ItemType;
        public string ItemName;
        public long Amount;
        public string Sender;
        public string Message;
        public DateTime AcquisitionAt;
        public DateTime ExpiredDate;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class LeaderBoardUser
    {
        [UserIdProperty] public Guid UserId;
        public string NickName;
        public int AvatarId;
        public int Level;
        public long Balance;
        public long BiggestWon;
        /// <summary>
        /// Card comes from the holdem elements library. It must itself be serializable for this
        /// list to travel.
        /// </summary>
        public List<Card> BestHand;
        public string StatusText;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class NotifyTourneyInTheMoneyParameter : Norsatix.Services.Protocol.GameTable.NotifyTableParameter { }

    /// <summary>
    /// Enums go on the wire as their integer values: Chips is 0, Ruby is 1 and RECEIPT is 2.
    /// Inserting or reordering members changes what older peers read.
    /// </summary>
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public enum PlatformItemType
    {
        Chips,
        Ruby,
        RECEIPT
    }

    /// <summary>
    /// Donate is 0 and RubyBackEvent is 1.
    /// </summary>
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public enum PlatformGiftType
    {
        Donate,
        RubyBackEvent
    }
}
