using System.Collections.Generic;
using ProtoBuf;

namespace Norsatix.Services.Protocol.GameTable
{
    /// <summary>Session replies of the lobby's own requests: entering, its players, the cash table types, a table's players, quick join.</summary>
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class EnterLobbyResponse : Response { }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class GetLobbyPlayersResponse : Response
    {
        public List<LobbyPlayer> LobbyPlayers;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class GetTableTypesResponse : Response
    {
        public List<TableType> TableTypes;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class GetTablePlayersResponse : Response
    {
        public TablePlayers TablePlayers;
    }

    /// <summary>The table the server picked for a quick join.</summary>
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class JoinCashGameResponse : Response
    {
        public TableForLobby Table;
    }
}
