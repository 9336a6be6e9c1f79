/*
 * Response to accepting a buddy request, returning the target user's Guid plus the target's
 * nickname and avatar id, type and URL.
 */
using System;
using Weltador.Common;
using Weltador.Common.Attributes;
using ProtoBuf;

namespace Norsatix.Services.Protocol.Account
{
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    [Preserve(AllMembers = true)]
    public class AcceptAddBuddyResponse : Response
    {
        [UserIdProperty]
        public Guid TargetUserId;
        public string TargetNickName;
        public int TargetAvatarId;
        public string TargetAvatarType;
        public string TargetAvatarUrl;
    }
}
