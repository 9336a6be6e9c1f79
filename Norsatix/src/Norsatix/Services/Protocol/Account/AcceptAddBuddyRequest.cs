/*
 * Protobuf message accepting a buddy request that RequestUserId sent to TargetUserId. Public
 * fields get implicit tags ordered by name, so renaming or adding one can shift the wire layout.
 */
using System;
using ProtoBuf;
using Weltador.Common.Attributes;

namespace Norsatix.Services.Protocol.Account
{
    [Preserve(AllMembers = true)]
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class AcceptAddBuddyRequest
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
