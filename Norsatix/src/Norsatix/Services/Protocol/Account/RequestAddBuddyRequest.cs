/*
 * Sends a buddy request from RequestUserId to TargetUserId; its fields match
 * AcceptAddBuddyRequest, with the requester's nickname and avatar fields marked SetByServer.
 */
using System;
using ProtoBuf;
using Weltador.Common.Attributes;

namespace Norsatix.Services.Protocol.Account
{
    [Preserve(AllMembers = true)]
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class RequestAddBuddyRequest
    {
        [UserIdProperty]
        public Guid RequestUserId;
        [SetByServer]
        public string RequestNickName;
        [SetByServer]
        public int RequestAvatarId;
        [SetByServer]
        public string RequestAvatarType;
        [SetByServer]
        public string RequestAvatarUrl;
        [UserIdProperty]
        public Guid TargetUserId;
    }
}
