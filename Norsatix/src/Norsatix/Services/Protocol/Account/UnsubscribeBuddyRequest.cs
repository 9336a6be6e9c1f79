/*
 * Asks to remove TargetUserId from the buddies of RequestUserId; both are Guids marked
 * UserIdProperty.
 */
using System;
using ProtoBuf;
using Weltador.Common.Attributes;

namespace Norsatix.Services.Protocol.Account
{
    [Preserve(AllMembers = true)]
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class UnsubscribeBuddyRequest
    {
        [UserIdProperty]
        public Guid RequestUserId;
        [UserIdProperty]
        public Guid TargetUserId;
    }
}
