/*
 * Withdraws a buddy request from RequestUserId to TargetUserId; unlike the add and accept requests
 * it carries only the requester's nickname, not avatar data.
 */
using System;
using ProtoBuf;
using Weltador.Common.Attributes;

namespace Norsatix.Services.Protocol.Account
{
    [Preserve(AllMembers = true)]
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class CancelAddBuddyRequest
    {
        [UserIdProperty]
        public Guid RequestUserId;
        [SetByServer]
        public string RequestNickName;
        [UserIdProperty]
        public Guid TargetUserId;
    }
}
