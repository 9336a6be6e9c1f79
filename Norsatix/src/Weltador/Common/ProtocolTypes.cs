using System;
using ProtoBuf;

namespace Weltador.Common.ProtocolTypes
{
    /// <summary>A private room as the lobby lists it.</summary>
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class PrivateRoomForLobby { }

    /// <summary>One player's finish in a tourney, as the hand-history service stores it.</summary>
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class TourneyGameRecord { }
}
