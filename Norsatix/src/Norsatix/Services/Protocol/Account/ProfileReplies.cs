using System.Collections.Generic;
using ProtoBuf;

namespace Norsatix.Services.Protocol.Account
{
    /// <summary>The hero's tourney tickets (GetTickets); the profile and the tourney register list them.</summary>
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class GetTicketsResponse : Response
    {
        public List<Ticket> Tickets;
    }
}
