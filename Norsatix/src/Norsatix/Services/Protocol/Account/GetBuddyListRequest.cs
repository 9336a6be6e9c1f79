/*
 * Asks for the buddy list of the single user identified by the UserId Guid.
 */
using System;
using Weltador.Common.Attributes;
using ProtoBuf;

namespace Norsatix.Services.Protocol.Account
{
    [Preserve(AllMembers = true)]
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class GetBuddyListRequest
    {
        [UserIdProperty]
        public Guid UserId;
    }
}
