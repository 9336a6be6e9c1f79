/*
 * Result of a jackpot prize calculation: total jackpot, ticket template and value, per-player
 * prize entries and the Guids of ticket recipients; both lists start empty rather than null.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;
using Weltador.Common;
using Weltador.Common.Attributes;

namespace Norsatix.Services.Protocol.Account
{
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    [Preserve(AllMembers = true)]
    public class GetJackpotPrizeResponse : Response
    {
        
        public long TotalJackpotAmount;
        public int TicketTemplateId;
        public long TicketValue;
        
        public List<JackpotPrizeInfo> JackpotPlayerLists = new List<JackpotPrizeInfo>();

        // Player Id (List of winner)
        [UserIdProperty]
        public List<Guid> TicketRecipientPlayerLists = new List<Guid>();  
      
    }
}
