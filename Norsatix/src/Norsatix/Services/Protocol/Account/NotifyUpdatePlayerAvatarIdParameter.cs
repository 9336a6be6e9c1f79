/*
 * Announces a user's new avatar id, type and image URL; the URL field is named ImageUrl here, not
 * AvatarUrl.
 */
using System;
using ProtoBuf;
using Weltador.Common.Attributes;

namespace Norsatix.Services.Protocol.Account
{
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    [Preserve(AllMembers = true)]
    public class NotifyUpdatePlayerAvatarIdParameter
    {
        [UserIdProperty]
        public Guid UserId;
        public int AvatarId;
        public string AvatarType;
        public string ImageUrl;
    }
}
