using System;
using System.Collections.Generic;
using ProtoBuf;
using Norsatix.Services.Protocol.Config;
using Weltador.Common;
using Weltador.Common.Attributes;

namespace Norsatix.Services.Protocol.GameTable
{
    /// <summary>A table's name: Id is the name and Suffix the number that tells tables of one name apart.</summary>
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class TableName
    {
        public string Id;
        public int Suffix;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class TableUserId
    {
        public Guid TableId;
        [UserIdProperty] public Guid TargetUserId;
    }

    /// <summary>A running table as the table service describes it (tourney tables, EnterTable).</summary>
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class Table
    {
        public Guid Id;
        public TableName Name;
        public TableType TableType;
        public ServiceConnectInfo ServiceConnectInfo;
        public TableStat Stat;
        public Stake Stake;
        public int CurrentPlayers;
        public Guid TourneyId;
        public bool IsFinalTable;
        public int? Level;
        public int RemainingPrivateHands;
        public DateTime DecayTime;
        /// <summary>Built by the client from the fields above (GetTableForLobby); not sent.</summary>
        [ProtoIgnore] public TableForLobby TableForLobby;
    }

    /// <summary>A table as the lobby lists it.</summary>
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class TableForLobby
    {
        public Guid Id;
        public TableName Name;
        public TableType TableType;
        public ServiceConnectInfo ServiceConnectInfo;
        public TableStat Stat;
        public Stake Stake;
        public int CurrentPlayers;
        public DateTime Created;
        public DateTime LastGameTime;
        public bool IsTableActive;
        public int JoinedCount;
        public int MemberCount;
        public string Topic;
        public TableForPrivate TableForPrivate;
        public List<Guid> PlayerIds;
    }

    /// <summary>The private-table part of a lobby table.</summary>
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class TableForPrivate
    {
        public Account.Account Owner;
        public int CoverImageId;
        public string CustomCoverImageUrl;
        public bool IsAutoRegister;
        public int TimeBetting;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class TableType
    {
        public uint Id;
        public string Name;
        public GameType GameType;
        public GameBuyInType GameBuyInType;
        public uint MaxPlayers;
        public Stake Stake;
        public TableInformationType Category;
        public JoinGameType JoinType;
        public int StageId;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class TableStat
    {
        public long HandCount;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class ServiceConnectInfo
    {
        public string HostUrl;
        public int HostPort;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class TablePlayer
    {
        [UserIdProperty] public Guid UserId;
        public int SeatIndex;
        public string NickName;
        public long Balance;
        public int Rank;
        public GamePlayerStatus PlayerStatus;
        public SitOutState SitOutState;
        public DateTime KickOutEndTime;
        public bool IsWaitForJoin;
        public string CountryCode;
        public int AvatarId;
        public string AvatarType;
        public string ImageUrl;
        public int RemainingRebuyCount;
        public long AddonAmount;
        public bool IsTourneySitOut;
        public long Bounty;
        public bool IsInTheMoney;
        public PlayerPositionType PlayerPosition;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class ReservedPlayer
    {
        [UserIdProperty] public Guid UserId;
        public int SeatIndex;
    }

    /// <summary>The players and reservations of one table (GetMultiTablePlayers).</summary>
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class TablePlayers
    {
        public Guid TableId;
        public List<TablePlayer> Players;
        public List<ReservedPlayer> ReservedPlayers;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class UpdatedTableInfo
    {
        public Guid TableId;
        public int PlayerCount;
        public List<Guid> PlayerIds;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class TableMember
    {
        public Account.Account Account;
        public TableMemberStatus Status;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class TableMemberStatus
    {
        public TableMemberState State;
        public string JoinMessage;
        public long MemberChips;
        public long TotalGivenMemberChips;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class PrivateTableChatInfo
    {
        public Guid SenderUserId;
        public string SenderNickName;
        public string Message;
        public int ChatSeq;
    }

    /// <summary>The choices a private table is created from; each list item is picked by its Id.</summary>
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class PrivateTableConfig
    {
        public List<PrivateTableBlind> Blinds;
        public List<PrivateTableBuyIn> BuyIns;
        public List<PrivateTableFee> Fees;
        public List<PrivateTableMaxPlayer> MaxPlayers;
        public List<PrivateTableTimeBetting> TimeBetting;
        /// <summary>Minutes an idle private table lasts.</summary>
        public int DecayTime;
        public PrivateTableManagerInfo ManagerInfo;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class PrivateTableManagerInfo
    {
        public int MaxCreatePrivateTablePerUser;
        public int MaxPrivateTablePlayers;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class PrivateTableBlind
    {
        public int Id;
        public long SmallBlind;
        public long BigBlind;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class PrivateTableBuyIn
    {
        public int Id;
        public long Multiplier;
        public PrivateTableAvailableLabel Available;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class PrivateTableFee
    {
        public int Id;
        /// <summary>The fee in big blinds.</summary>
        public float Value;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class PrivateTableMaxPlayer
    {
        public int Id;
        public uint Value;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class PrivateTableTimeBetting
    {
        public int Id;
        public int Value;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class VoiceChatPacket { }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public enum VoicePacketState
    {
        First,
        Center,
        End
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public enum CustomImageFormat
    {
        JPEG,
        PNG
    }
}
