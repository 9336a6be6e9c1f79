/*
 * protobuf-net contracts for lobby calls. Under ImplicitFields.AllPublic, their tags follow the
 * alphabetical order of the field names, so renaming, adding or removing a field shifts the tags
 * of fields sorted after it.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;
using Weltador.Common;
using Weltador.Common.Attributes;

namespace Norsatix.Services.Protocol.GameTable
{
    /// <summary>Session requests of the lobby: tables, private and practice tables, tokens, password.</summary>
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class EnterLobbyRequest : Request
    {
        [UserIdProperty] public Guid UserId;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class GetLobbyPlayersRequest : Request { }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class CreateTokenRequest : Request
    {
        public Guid TableId;
    }

    /// <summary>
    /// Echoes TableId alongside Token so the reply identifies which table the token is for.
    /// </summary>
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class CreateTokenResponse : Response
    {
        public string Token;
        public Guid TableId;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class ChangePasswordRequest : Request
    {
        [UserIdProperty] public Guid UserId;
        public string CurrentPassword;
        public string NewPassword;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class ChangePasswordResponse : Response { }

    /// <summary>
    /// The nullable GameType and PageSize are written only when set; a null value sends nothing for
    /// that field.
    /// </summary>
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class GetTablesRequest : Request
    {
        public DeviceType UserDeviceType;
        public DateTime LastRequestedUtcTime;
        public TableInformationType Category;
        public GameType? GameType;
        public int PageIndex;
        public int? PageSize;
        public bool Descending;
        public TableListSort Sort;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class GetTableTypesRequest : Request
    {
        public DeviceType UserDeviceType;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class GetTablePlayersRequest : Request
    {
        public Guid TableId;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class GetMultiTablePlayersRequest : Request
    {
        /// <summary>
        /// Holds several table ids despite the singular name, and GetMultiTablePlayersResponse
        /// answers with a list.
        /// </summary>
        public List<Guid> TableId;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class GetMultiTablePlayersResponse : Response
    {
        public List<TablePlayers> TablePlayers;
    }

    /// <summary>
    /// AutoActionFlag sorts before BuyInAmount, which gives tags 1 and 2. The rest follow by name,
    /// up to UserId.
    /// </summary>
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class JoinCashGameRequest : Request
    {
        [UserIdProperty] public Guid UserId;
        public uint TableTypeId;
        public int EntryCount;
        public long BuyInAmount;
        public JoinGameType JoinGameType;
        public Guid TableId;
        public AutoActionFlag AutoActionFlag;
        public long AutoRebuyAmount;
    }

    /// <summary>
    /// The *Id fields are ints, not amounts.
    /// </summary>
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class CreatePrivateTableRequest : Request
    {
        public int BlindId;
        public int FeeId;
        public int MaxBuyInId;
        public int MinBuyInId;
        public TableName TableName;
        public string TableTopic;
        public bool IsAutoRegister;
        public GameType GameType;
        public int CoverImageId;
        public CustomImageFormat CustomCoverImageFormat;
        /// <summary>
        /// Raw image bytes; CustomCoverImageFormat describes how to read them. An empty array
        /// arrives as null.
        /// </summary>
        public byte[] CustomCoverImage;
        public int MaxPlayersId;
        public int TimeBettingId;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class ClosePrivateTableRequest : Request
    {
        public Guid TableId;
        [UserIdProperty] public Guid UserId;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class GetUserTablesRequest : Request
    {
        [UserIdProperty] public Guid UserId;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class SearchTableRequest : Request
    {
        public TableInformationType Category;
        public GameType? GameType;
        /// <summary>
        /// The only lower-case field name here; its tag still comes from its place in the name
        /// order.
        /// </summary>
        public string keyword;
        public DeviceType UserDeviceType;
        [UserIdProperty] public Guid UserId;
    }

    /// <summary>
    /// Uses Accept, while DecideDumpTableInvitationRequest uses IsAccept and also carries UserId.
    /// </summary>
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class DecideInviteTableMemberRequest : Request
    {
        public bool Accept;
        public Guid TableId;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class JoinTableMemberRequest : Request
    {
        public Guid TableId;
        public string Message;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class CancelJoinTableMemberRequest : Request
    {
        public Guid TableId;
        [UserIdProperty] public Guid UserId;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class GetPrivateTableTemplateRequest : Request { }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class GetPrivateTableInfoRequest : Request
    {
        public Guid TableId;
    }

    /// <summary>
    /// Carries only the cover and activity details of a private table, keyed by the request's
    /// TableId.
    /// </summary>
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class GetPrivateTableInfoResponse : Response
    {
        public int CoverImageId;
        public string CustomCoverImageUrl;
        public int JoinedCount;
        public DateTime LastGameTime;
        public string Topic;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class CreateDumpTableRequest : Request
    {
        [UserIdProperty] public Guid UserId;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class DecideDumpTableInvitationRequest : Request
    {
        public bool IsAccept;
        public Guid TableId;
        [UserIdProperty] public Guid UserId;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class GetTicketTemplatesRequest : Request { }
}
