/*
 * Defines the protobuf-net reply messages for lobby table lists, table search, a user's private
 * tables and the private and practice table actions, each deriving from Response except the nested
 * UserTable record. With ImplicitFields.AllPublic, protobuf-net numbers public fields by sorting
 * their names alphabetically rather than by declaration order. Renaming, adding or removing a
 * public field can therefore shift the tags of its neighbours and break exchange with peers built
 * from the earlier layout.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;
using Weltador.Common;

namespace Norsatix.Services.Protocol.GameTable
{
    /// <summary>Session replies of the lobby table lists and of the private and practice tables.</summary>
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class GetTablesResponse : Response
    {
        public TableInformationType Category;
        public int PageIndex;
        public int TotalPages;
        /// <summary>
        /// Sorted names give Category 1, PageIndex 2, Tables 3 and TotalPages 4, so Tables precedes
        /// TotalPages on the wire even though it is declared after it. The list has no initializer
        /// and protobuf-net writes nothing for an empty list, so a page with no tables reaches the
        /// reader as null.
        /// </summary>
        public List<TableForLobby> Tables;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class SearchTableResponse : Response
    {
        public List<TableForLobby> Tables;
    }

    /// <summary>A private table and the user's relation to it.</summary>
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class UserTable
    {
        public TableForLobby Table;
        public TableMemberState State;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class GetUserTablesResponse : Response
    {
        public List<UserTable> UserTables;
        public List<Guid> BanTableIds;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class GetPrivateTableTemplateResponse : Response
    {
        public PrivateTableConfig Config;
    }

    /// <summary>
    /// Carries nothing beyond what Response holds, so a first field added here would take tag 1.
    /// </summary>
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class CreatePrivateTableResponse : Response { }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class ClosePrivateTableResponse : Response
    {
        public Guid TableId;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class JoinTableMemberResponse : Response { }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class CancelJoinTableMemberResponse : Response { }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class DecideInviteTableMemberResponse : Response { }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class CreateDumpTableResponse : Response
    {
        public TableForLobby Table;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class DecideDumpTableInvitationResponse : Response
    {
        public bool IsAccept;
        public TableForLobby Table;
    }
}
