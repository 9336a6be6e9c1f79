/*
 * Response to declining a buddy request, returning the TargetUserId Guid on top of the Response
 * base.
 */
using System;
using Weltador.Common;
using Weltador.Common.Attributes;
using ProtoBuf;

namespace Norsatix.Services.Protocol.Account
{
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    [Preserve(AllMembers = true)]
    public class DeclineAddBuddyResponse : Response
    {
        [UserIdProperty]
        public Guid TargetUserId;
    }
}
