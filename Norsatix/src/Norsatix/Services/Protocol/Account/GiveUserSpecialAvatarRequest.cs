/*
 * Grants the avatar with the given AvatarId to the user identified by the UserId Guid.
 */
using System;
using ProtoBuf;
using Weltador.Common.Attributes;

namespace Norsatix.Services.Protocol.Account
{
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    [Preserve(AllMembers = true)]
    public class GiveUserSpecialAvatarRequest
    {
        [UserIdProperty]
        public Guid UserId;
        public int AvatarId;
    }
}
