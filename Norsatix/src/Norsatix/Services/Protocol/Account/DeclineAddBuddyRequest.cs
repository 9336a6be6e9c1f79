/*
 * Rejects a pending buddy request; same shape as the cancel request, with RequestUserId, a
 * SetByServer nickname and TargetUserId.
 */
using System;
using ProtoBuf;
using Weltador.Common.Attributes;

namespace Norsatix.Services.Protocol.Account
{
    [Preserve(AllMembers = true)]
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class DeclineAddBuddyRequest
    {
        [UserIdProperty]
        public Guid RequestUserId;
        [SetByServer]
        public string RequestNickName;
        [UserIdProperty]
        public Guid TargetUserId;
    }
}
