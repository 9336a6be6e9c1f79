/*
 * Describes a ticket: template id, value, name, a string parameter and expiration time, returned
 * on top of the Response base.
 */
using System;
using ProtoBuf;
using Weltador.Common;
using Weltador.Common.Attributes;

namespace Norsatix.Services.Protocol.Account
{
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    [Preserve(AllMembers = true)]
    public class GetTicketInfoResponse : Response
    {
        public int TicketTemplateId;
        public long TicketValue;
        public string TicketName;
        public string TicketParam;
        public DateTime ExpirationTime;
    }
}
