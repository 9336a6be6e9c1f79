/*
 * Reply to a buddy request with the target user's Guid, nickname and avatar id, type and URL; it
 * has the same fields as AcceptAddBuddyResponse.
 */
using System;
using Weltador.Common;
using ProtoBuf;
using Weltador.Common.Attributes;

namespace Norsatix.Services.Protocol.Account
{
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    [Preserve(AllMembers = true)]
    public class RequestAddBuddyResponse : Response
    {
        [UserIdProperty]
        public Guid TargetUserId;
        public string TargetNickName;
        public int TargetAvatarId;
        public string TargetAvatarType;
        public string TargetAvatarUrl;
    }
}
