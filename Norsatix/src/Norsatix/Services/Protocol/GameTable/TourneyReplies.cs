using System.Collections.Generic;
using Norsatix.Services.Protocol.Account;
using ProtoBuf;

namespace Norsatix.Services.Protocol.GameTable
{
    /// <summary>The ticket templates (GetTicketTemplates); the tourney views name tickets by them.</summary>
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class GetTicketTemplatesResponse : Response
    {
        public List<TicketTemplate> TicketTemplates;
    }
}
