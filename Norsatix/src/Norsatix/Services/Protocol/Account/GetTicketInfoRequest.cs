/*
 * Looks up one ticket by TicketId on behalf of UserId; only UserId is marked as a user id.
 */
using System;
using Weltador.Common.Attributes;
using ProtoBuf;

namespace Norsatix.Services.Protocol.Account
{
    [Preserve(AllMembers = true)]
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class GetTicketInfoRequest
    {
        [UserIdProperty]
        public Guid UserId;
        public Guid TicketId;
    }
}
